using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Diagnostics;

namespace GE.Visualisation
{
    /// <summary>
    /// extension of texture. Add the sprite management in the texture.
    /// </summary>
    class TextureEx: Texture
    {

        /// <summary>
        /// Is the sprite sheet is a full sheet?
        /// </summary>
        private bool m_simpleSprite;
        /// <summary>
        /// Array of sprite in the texture
        /// </summary>
        private List<Rectangle> m_arraySprite;
        /// <summary>
        /// Sprite names, matched by index: the position of a name in this list is the id
        /// getSpriteId returns.
        /// </summary>
        private List<string> m_arrayName;
        /// <summary>
        /// Width of each Sprite
        /// </summary>
        private int m_spriteWidth;
        /// <summary>
        /// Height of each Sprite
        /// </summary>
        private int m_spriteHeight;
        /// <summary>
        /// Nb of sprite per row
        /// </summary>
        private int m_nbOfSpritePerRow;
        /// <summary>
        /// total number of sprite
        /// </summary>
        private int m_totalNbOfSprite;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextureEx"/> class.
        /// </summary>
        public TextureEx()
        {
            m_arraySprite = new List<Rectangle>();
            m_arrayName = new List<string>();
        }

        /// <summary>
        /// Loads the texture in case of simple sheet.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <param name="assetName">Name of the asset.</param>
        /// <param name="spriteWidth">Width of the sprite.</param>
        /// <param name="spriteHeight">Height of the sprite.</param>
        /// <param name="nbOfSpritePerRow">The nb of sprite per row.</param>
        /// <param name="totalNbOfSprite">The total nb of sprite.</param>
        /// <returns><c>true</c> if the loading was sucessfull</returns>
        public bool loadTexture(ContentManager content, string assetName, 
            int spriteWidth, int spriteHeight, 
            int nbOfSpritePerRow, int totalNbOfSprite,String[] arrayOfName)
        {
            // Set before the base load so the mode holds even when loading fails; addSprite then
            // refuses rectangles for this sheet.
            m_simpleSprite = true;

            if (!loadTexture(content, assetName))
                return false;

            m_spriteWidth = spriteWidth;
            m_spriteHeight = spriteHeight;
            m_nbOfSpritePerRow = nbOfSpritePerRow;
            m_totalNbOfSprite = totalNbOfSprite;

            // A null name list leaves lookup by name empty, so getSpriteId returns -1 for every
            // name.
            if (arrayOfName == null)
                return true;
            foreach (string name in arrayOfName)
                m_arrayName.Add(name);

            return true;
        }

        /// <summary>
        /// Loads the texture in case of multiple sprite per texture.
        /// </summary>
        /// <param name="content">Content manager</param>
        /// <param name="assetName">name of the asset.</param>
        /// <returns><c>true</c> if the loading was sucessfull</returns>
        public bool loadTextureEx(ContentManager content, string assetName)
        {
            // Sprites must then be added with addSprite; until then any display call fails the
            // bound assert, since the list is empty.
            m_simpleSprite = false;
            
            if (!loadTexture(content, assetName))
                return false;


            return true;
        }

        /// <summary>
        /// Adds a sprite to the sprite sheet.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <returns>the id of the added sprite in the sprite sheet</returns>
        public int addSprite(Rectangle sprite, string name)
        {
            // A uniform grid sheet computes its rectangles, so explicit ones are refused with -1.
            if (m_simpleSprite)
                return -1;

            m_arraySprite.Add(sprite);

            // A null name adds no entry, so later names shift to lower indices and no longer match
            // sprite ids.
            if (name != null)
                m_arrayName.Add(name);

            // Ids are list indices starting at 0, for example the third added sprite gets id 2.
            return m_arraySprite.Count - 1;
        }

        /// <summary>
        /// Appends without a rectangle; the name only maps to a sprite by its position in the list.
        /// </summary>
        public void addSpriteName(string spriteName)
        {
            m_arrayName.Add(spriteName);
        }

        /// <summary>
        /// Displays the sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="idSprite">The id sprite.</param>
        /// <param name="position">The position.</param>
        public void displaySprite(SpriteBatch sprite, int idSprite, Vector2 position)
        {
            Debug.Assert(idSprite >= 0);

            Rectangle source;
            Rectangle dest;
            if (m_simpleSprite)
            {
                Debug.Assert(idSprite < m_totalNbOfSprite);
                // Grid cell from the id, for example id 7 with 3 per row of 32x32 sprites gives
                // column 1, row 2, so the source starts at (32, 64).
                source = new Rectangle(
                        (idSprite % m_nbOfSpritePerRow) * m_spriteWidth, 
                        (idSprite / m_nbOfSpritePerRow) * m_spriteHeight, 
                        m_spriteWidth,  
                        m_spriteHeight);

                // The destination keeps the sprite size, so nothing is scaled; the position is
                // truncated to whole pixels.
                dest = new Rectangle((int)position.X, (int)position.Y,
                    m_spriteWidth, m_spriteHeight);
            }
            else
            {
                Debug.Assert(idSprite < m_arraySprite.Count);

                source = m_arraySprite[idSprite];
                dest = new Rectangle((int)position.X, (int)position.Y, source.Width, source.Height);

            }

            // Draws at the default depth with no tint, rotation or flip.
            sprite.Draw(m_texture, dest, source, Color.White, 0f, Vector2.Zero, SpriteEffects.None, m_defaultDepth);
        }

        /// <summary>
        /// Displays the sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="idSprite">The id sprite.</param>
        /// <param name="position">The position.</param>
        /// <param name="flip">The flip</param>
        /// <param name="tint">The color</param> 
        public void displaySprite(SpriteBatch sprite, int idSprite, Vector2 position, SpriteEffects flip, Color tint)
        {
            Debug.Assert(idSprite >= 0);

            Rectangle source;
            Rectangle dest;
            if (m_simpleSprite)
            {
                Debug.Assert(idSprite < m_totalNbOfSprite);
                source = new Rectangle(
                        (idSprite % m_nbOfSpritePerRow) * m_spriteWidth,
                        (idSprite / m_nbOfSpritePerRow) * m_spriteHeight,
                        m_spriteWidth,
                        m_spriteHeight);

                dest = new Rectangle((int)position.X, (int)position.Y,
                    m_spriteWidth, m_spriteHeight);
            }
            else
            {
                Debug.Assert(idSprite < m_arraySprite.Count);

                source = m_arraySprite[idSprite];
                dest = new Rectangle((int)position.X, (int)position.Y, source.Width, source.Height);
            }

            sprite.Draw(m_texture, dest, source, tint, 0f, Vector2.Zero, flip, m_defaultDepth);
        }


        /// <summary>
        /// Displays the sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="idSprite">The id sprite.</param>
        /// <param name="position">The position.</param>
        /// <param name="flip">The flip</param>
        public void displaySprite(SpriteBatch sprite, int idSprite, Vector2 position, SpriteEffects flip)
        {
            Debug.Assert(idSprite >= 0);

            Rectangle source;
            Rectangle dest;
            if (m_simpleSprite)
            {
                Debug.Assert(idSprite < m_totalNbOfSprite);
                source = new Rectangle(
                        (idSprite % m_nbOfSpritePerRow) * m_spriteWidth,
                        (idSprite / m_nbOfSpritePerRow) * m_spriteHeight,
                        m_spriteWidth,
                        m_spriteHeight);

                dest = new Rectangle((int)position.X, (int)position.Y,
                    m_spriteWidth, m_spriteHeight);
            }
            else
            {
                Debug.Assert(idSprite < m_arraySprite.Count);

                source = m_arraySprite[idSprite];
                dest = new Rectangle((int)position.X, (int)position.Y, source.Width, source.Height);

            }

            sprite.Draw(m_texture, dest, source, Color.White, 0f, Vector2.Zero, flip, m_defaultDepth);
        }

        /// <summary>
        /// Displays the sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="idSprite">The id sprite.</param>
        /// <param name="position">The position.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="scale">The distance of the scale.</param>
        public void displaySprite(SpriteBatch sprite, int idSprite, Vector2 position, Vector2 rotationCenter, float orientation, Vector2 scale)
        {
            Debug.Assert(idSprite >= 0);

            Rectangle source;
            if (m_simpleSprite)
            {
                Debug.Assert(idSprite < m_totalNbOfSprite);
                source = new Rectangle(
                        (idSprite % m_nbOfSpritePerRow) * m_spriteWidth,
                        (idSprite / m_nbOfSpritePerRow) * m_spriteHeight,
                        m_spriteWidth,
                        m_spriteHeight);

            }
            else
            {
                Debug.Assert(idSprite < m_arraySprite.Count);

                source = m_arraySprite[idSprite];
            }

            // Position and scale are given as vectors here, so the rotation center is in source
            // pixels and scaling applies around it.
            sprite.Draw(m_texture, position, source, Color.White, orientation, rotationCenter, scale, SpriteEffects.None, m_defaultDepth);
        }

        /// <summary>
        /// Displays the sprite.
        /// </summary>
        /// <param name="sprite">The sprite.</param>
        /// <param name="idSprite">The id sprite.</param>
        /// <param name="position">The position.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        /// <param name="orientation">The orientation.</param>
        /// <param name="scale">The distance of the scale.</param>
        /// <param name="depth">The depth between 0 (front) and 1 (background)</param>
        public void displaySprite(SpriteBatch sprite, int idSprite, Vector2 position, Vector2 rotationCenter, float orientation, Vector2 scale, float depth)
        {
            Debug.Assert(idSprite >= 0);

            Rectangle source;
            if (m_simpleSprite)
            {
                Debug.Assert(idSprite < m_totalNbOfSprite);
                source = new Rectangle(
                        (idSprite % m_nbOfSpritePerRow) * m_spriteWidth,
                        (idSprite / m_nbOfSpritePerRow) * m_spriteHeight,
                        m_spriteWidth,
                        m_spriteHeight);

            }
            else
            {
                Debug.Assert(idSprite < m_arraySprite.Count);

                source = m_arraySprite[idSprite];
            }

            // Depth only orders sprites when the SpriteBatch was begun with a depth-sorting mode.
            sprite.Draw(m_texture, position, source, Color.White, orientation, rotationCenter, scale, SpriteEffects.None, depth);
            
        }

        /// <summary>
        /// Width of the sprite (of the current frame)
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public int SpriteWidth(int id)
        {
            if (m_simpleSprite)
                return m_spriteWidth;

               // On a rectangle sheet an id out of range throws, since no assert guards it here.
               return m_arraySprite[id].Width;
        }
        public int SpriteHeight(int id)
        {
            if (m_simpleSprite)
                return m_spriteHeight;

            return m_arraySprite[id].Height;
        }


        /// <summary>
        /// Linear search with ordinal string equality; the first match wins when names repeat.
        /// </summary>
        public int getSpriteId(string spriteName)
        {
            for (int i = 0; i < m_arrayName.Count; ++i)
                if (m_arrayName[i] == spriteName)
                    return i;

            return -1;
        }
    }
}
