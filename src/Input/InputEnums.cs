/*
 * Names the game-level actions, the raw gamepad inputs, and whether input goes to the GUI or the
 * game.
 */
using Microsoft.Xna.Framework.Input;


namespace GE.Input
{
    enum GameAction
    {
        Null=0,
        Jump,
        Dash,
        Left,
        Right,
        Up,
        Down,
        Attack,
        Validate,
        Cancel,
        Shoot,
        Pause,
        /// <summary>
        /// GameActionCount follows Pause (11), so its value is 12. That is the number of entries
        /// including Null, and it can serve as an array size.
        /// </summary>
        GameActionCount,
    }

    enum InputAction
    {
        A,
        B,
        X,
        Y,
        ThumbStickLeft_Left,
        ThumbStickLeft_Right,
        ThumbStickLeft_Up,
        ThumbStickLeft_Down,
        Start_Pressed,
        LeftTrigger,
        RightTrigger_Pressed,
        JoystickRight_Right,
        JoystickRight_Left,
        LeftJoystick_XY,
        RightJoystick_XY
    }

    enum InputMode
    {
        Gui,
        Game
    }

}
