using System.Reflection;
using Microsoft.Xna.Framework;
using GE.Manager;

namespace GE.Gui
{
    /// <summary>
    /// Text button. OnClick is a method of the parent window, invoked on it by Validate.
    /// </summary>
    class WButton : Widget
    {
        private Window m_parent;
        private string m_text;
        private Color m_color;
        private Vector2 m_position;
        private MethodInfo m_onClick;

        public MethodInfo OnClick
        {
            get { return m_onClick; }
            set { m_onClick = value; }
        }

        public WButton(Window parent, string text, Color color, Vector2 position)
        {
            m_parent = parent;
            m_text = text;
            m_color = color;
            m_position = position;
        }

        /// <summary>
        /// The selected button of the parent is drawn in gold behind a "> " marker.
        /// </summary>
        public override void render(Vector2 offset)
        {
            base.render(offset);

            if (m_parent.SelectedButton == this)
                FontManager.Instance.displayText(FontType.MenuButton, "> " + m_text, offset + m_position, Color.Gold);
            else
                FontManager.Instance.displayText(FontType.MenuButton, m_text, offset + m_position, m_color);
        }
    }
}
