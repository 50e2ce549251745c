/*
 * A GUI widget that draws one string in a chosen font and color; render hands the drawing to
 * FontManager.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GE.Manager;

namespace GE.Gui
{
    /// <summary>
    /// Texte widget
    /// </summary>
    class WText : Widget
    {
        private FontType m_font;
        private string m_text;
        private Vector2 m_position;
        private Color m_color;

        public FontType Font { set { m_font = value; } }
        public string Text { get { return m_text; } set { m_text = value; } }
        public Vector2 Position { set { m_position = value; } }
        public Color Color { set { m_color = value; } }

        public WText(FontType font, string text, Vector2 position)
        {
            m_font = font;
            m_text = text;
            m_position = position;
            // The three-argument constructor defaults the text color to white.
            m_color = new Color(1f, 1f, 1f);
        }
        public WText(FontType font, string text, Vector2 position, Color color)
        {
            m_font = font;
            m_text = text;
            m_position = position;
            m_color = color;
        }

        public override void render(Vector2 offset)
        {
            base.render(offset);

            // The position is relative to the parent offset. For example, offset (100,50) plus
            // position (10,5) draws the text at (110,55).
            FontManager.Instance.displayText(m_font, m_text, offset+m_position, m_color);
        }
    }
}
