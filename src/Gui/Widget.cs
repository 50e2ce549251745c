using Microsoft.Xna.Framework;

namespace GE.Gui
{
    /// <summary>
    /// Base of the window parts. A bare widget draws nothing; each kind overrides render and
    /// draws itself at offset plus its own position.
    /// </summary>
    class Widget
    {
        public virtual void render(Vector2 offset)
        {
        }
    }
}
