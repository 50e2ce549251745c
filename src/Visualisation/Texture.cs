/*
 * Wraps a loaded Texture2D and draws it through a SpriteBatch, at layer depth 0.5 unless a depth
 * is given. A successful loadTexture must come before any display, Width or Height call, since
 * they all read the texture. Rectangle overloads draw at native size at a whole-pixel position;
 * the others pass origin, rotation and scale through to SpriteBatch.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace GE.Visualisation
{
    class Texture
    {
        protected const float m_defaultDepth = 0.5f;

        protected Texture2D m_texture;
        protected string m_name;

        public Texture()
        {
        }

        /// <summary>
        /// Any exception from the content manager is caught and reported as false. After a failure
        /// the previous texture and name stay in place.
        /// </summary>
        public bool loadTexture(ContentManager content, string assetName)
        {
            try
            {
                m_texture = content.Load<Texture2D>(assetName);
                m_name = assetName;
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void display(SpriteBatch sprite, Vector2 position)
        {
            // The position is truncated to whole pixels and the texture is drawn at its own width
            // and height.
            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, m_texture.Width, m_texture.Height);
            sprite.Draw(m_texture, rect, null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, m_defaultDepth);
        }

        public void display(SpriteBatch sprite, Vector2 position, int alpha)
        {
            Rectangle rect = new Rectangle((int)position.X, (int)position.Y, m_texture.Width, m_texture.Height);
            // alpha becomes the fourth channel of a Color built from ints, so it is read on a
            // 0..255 scale.
            sprite.Draw(m_texture, rect, null, new Color(255, 255, 255, alpha), 0.0f, Vector2.Zero, SpriteEffects.None, m_defaultDepth);
        }

        public void display(SpriteBatch sprite, float[] xy, int[] ttl)
        {
            // xy holds four floats per record, and the first two of each are the position. ttl
            // holds one entry per record, and only records with a positive ttl are drawn. For
            // example, xy of length 8 with ttl {5, 0} draws one copy, at (xy[0], xy[1]).
            for (int i = 0; i < xy.Length; i += 4)
            {
                if (ttl[i / 4] > 0)
                {
                    Rectangle rect = new Rectangle((int)xy[i], (int)xy[i + 1], m_texture.Width, m_texture.Height);
                    sprite.Draw(m_texture, rect, null, Color.White, 0.0f, Vector2.Zero, SpriteEffects.None, m_defaultDepth);
                }
            }
        }

        public void display(SpriteBatch sprite, Vector2 position, Vector2 rotationCenter, float orientation, Vector2 scale)
        {
            // rotationCenter is the origin in texture pixels, and orientation is a rotation in
            // radians about that origin.
            sprite.Draw(m_texture, position, null, Color.White, orientation, rotationCenter, scale, SpriteEffects.None, m_defaultDepth);
        }

        public void display(SpriteBatch sprite, Vector2 position, Vector2 rotationCenter, float orientation, Vector2 scale, int alpha)
        {
            // Casting alpha to byte truncates values outside 0..255; for example, 256 becomes 0.
            sprite.Draw(m_texture, position, null, new Color((byte)255, (byte)255, (byte)255, (byte)alpha), orientation, rotationCenter, scale, SpriteEffects.None, m_defaultDepth);
        }

        public void display(SpriteBatch sprite, Vector2 position, Vector2 rotationCenter, float orientation, Vector2 scale, float depth)
        {
            sprite.Draw(m_texture, position, null, Color.White, orientation, rotationCenter, scale, SpriteEffects.None, depth);
        }

        public string Name
        {
            get { return m_name; }
        }

        public int Width
        {
            get { return m_texture.Width; }
        }

        public int Height
        {
            get { return m_texture.Height; }
        }
    }
}
