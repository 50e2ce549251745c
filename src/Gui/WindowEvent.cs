/*
 * Navigation and confirmation events that a GUI window can receive, starting at zero with
 * Validate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GE.Manager;

namespace GE.Gui
{
    enum WindowEvent
    {
        Validate = 0,
        Cancel,
        Left,
        Right,
        Up,
        Down,
    }
}
