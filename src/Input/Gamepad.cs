using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GE.Input
{
    /// <summary>
    /// Pad of player one: each <c>map</c> child of its config node ties an InputAction name
    /// (attribute <c>input</c>) to a GameAction name (attribute <c>action</c>).
    /// </summary>
    class Gamepad : Device
    {
        /// <summary>
        /// How far a stick or trigger must go before it counts as pressed.
        /// </summary>
        private const float THRESHOLD = 0.5f;

        private Dictionary<InputAction, GameAction> m_mapping;
        private GamePadState m_previousState;

        public Gamepad(XmlNode device)
        {
            m_mapping = new Dictionary<InputAction, GameAction>();
            m_previousState = new GamePadState();
            loadDevice(device);
        }

        public override bool IsConnected
        {
            get
            {
                return GamePad.GetState(PlayerIndex.One).IsConnected;
            }
        }

        public override void loadDevice(XmlNode device)
        {
            loadMapping(device, m_mapping);
        }

        public override void update(bool bSendRelease)
        {
            update(GamePad.GetState(PlayerIndex.One), bSendRelease);
        }

        /// <summary>
        /// Buttons, triggers and stick directions send a press when they go down and a release
        /// when they go up (only with bSendRelease). The _XY values send the stick's x and y each
        /// time they change; back at rest they send a release (only with bSendRelease).
        /// </summary>
        internal void update(GamePadState state, bool bSendRelease)
        {
            foreach (KeyValuePair<InputAction, GameAction> pair in m_mapping)
            {
                if (pair.Key == InputAction.LeftJoystick_XY || pair.Key == InputAction.RightJoystick_XY)
                {
                    Vector2 v2Stick = readStick(state, pair.Key);
                    if (v2Stick == readStick(m_previousState, pair.Key))
                        continue;
                    if (v2Stick != Vector2.Zero)
                        Input.Instance.sendInputAction(pair.Value, PlayerIndex.One, v2Stick.X, v2Stick.Y);
                    else if (bSendRelease)
                        Input.Instance.sendInputAction(pair.Value, PlayerIndex.One);
                }
                else
                {
                    bool bDown = isDown(state, pair.Key);
                    bool bWasDown = isDown(m_previousState, pair.Key);
                    if (bDown && !bWasDown)
                        Input.Instance.sendInputAction(pair.Value, PlayerIndex.One, 1.0f, 0.0f);
                    else if (!bDown && bWasDown && bSendRelease)
                        Input.Instance.sendInputAction(pair.Value, PlayerIndex.One);
                }
            }
            m_previousState = state;
        }

        private Vector2 readStick(GamePadState state, InputAction input)
        {
            if (input == InputAction.LeftJoystick_XY)
                return state.ThumbSticks.Left;
            return state.ThumbSticks.Right;
        }

        /// <summary>
        /// Reads every InputAction but the _XY values, which readStick reads.
        /// </summary>
        private bool isDown(GamePadState state, InputAction input)
        {
            switch (input)
            {
                case InputAction.A:
                    return state.Buttons.A == ButtonState.Pressed;
                case InputAction.B:
                    return state.Buttons.B == ButtonState.Pressed;
                case InputAction.X:
                    return state.Buttons.X == ButtonState.Pressed;
                case InputAction.Y:
                    return state.Buttons.Y == ButtonState.Pressed;
                case InputAction.Start_Pressed:
                    return state.Buttons.Start == ButtonState.Pressed;
                case InputAction.ThumbStickLeft_Left:
                    return state.ThumbSticks.Left.X < -THRESHOLD;
                case InputAction.ThumbStickLeft_Right:
                    return state.ThumbSticks.Left.X > THRESHOLD;
                case InputAction.ThumbStickLeft_Up:
                    return state.ThumbSticks.Left.Y > THRESHOLD;
                case InputAction.ThumbStickLeft_Down:
                    return state.ThumbSticks.Left.Y < -THRESHOLD;
                case InputAction.LeftTrigger:
                    return state.Triggers.Left > THRESHOLD;
                case InputAction.RightTrigger_Pressed:
                    return state.Triggers.Right > THRESHOLD;
                case InputAction.JoystickRight_Right:
                    return state.ThumbSticks.Right.X > THRESHOLD;
                case InputAction.JoystickRight_Left:
                    return state.ThumbSticks.Right.X < -THRESHOLD;
            }
            return false;
        }
    }
}
