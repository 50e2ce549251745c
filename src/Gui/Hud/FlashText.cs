/*
 * Holds one piece of HUD text as public fields: the string, its font, color, position and a Ttl
 * count, all filled in by the constructor.
 */
using Microsoft.Xna.Framework;

using GE.Manager;

namespace GE.Gui.Hud
{
    class FlashText
    {
        public string Text;
        public FontType Font;

        public Color Color;
        public Vector2 Position;

        public int Ttl;

        public FlashText(string text, FontType font, Color color, Vector2 position, int ttl)
        {
            Text = text;
            Font = font;
            Color = color;

            Position = position;

            Ttl = ttl;
        }
    }
}
