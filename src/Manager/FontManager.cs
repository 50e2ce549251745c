using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GE.Visualisation;

namespace GE.Manager
{
    /// <summary>
    /// Holds one sprite font per FontType, loaded from the asset "Font\\" plus the type's name.
    /// </summary>
    class FontManager
    {
        private static FontManager m_instance = new FontManager();
        public static FontManager Instance { get { return m_instance; } }

        private Dictionary<FontType, SpriteFont> m_fonts;

        private FontManager()
        {
            m_fonts = new Dictionary<FontType, SpriteFont>();
        }

        public void init(ContentManager content)
        {
            foreach (FontType font in Enum.GetValues(typeof(FontType)))
                m_fonts[font] = content.Load<SpriteFont>("Font\\" + font.ToString());
        }

        /// <summary>
        /// Draws with Visu's sprite batch, so it must be called between its Begin and End.
        /// </summary>
        public void displayText(FontType font, string text, Vector2 position, Color color)
        {
            Visu.Instance.SpriteBatch.DrawString(m_fonts[font], text, position, color);
        }
    }
}
