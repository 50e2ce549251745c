/*
 * Holds one animation's frames as two parallel lists, sprite ids and draw offsets, which addFrame
 * keeps at the same length. Visu reads them by frame index while it times and draws the animation
 * from the caller's own frame and time counters.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GE.Visualisation
{
    /// <summary>
    /// Frames of one tileset, each a sprite and an offset, shown offsetTime ms each.
    /// </summary>
    class Animation
    {
        public int indexTexture;
        public int idFirstSprite;
        public int offsetTime;

        private List<int> m_listSprite;
        private List<Vector2> m_listOffset;

        public Animation(int idTexture, int frameTime)
        {
            indexTexture = idTexture;
            offsetTime = frameTime;
            m_listSprite = new List<int>();
            m_listOffset = new List<Vector2>();
        }

        public int FrameCount
        {
            get { return m_listSprite.Count; }
        }

        public void addFrame(int idSprite, Vector2 offset)
        {
            // Only the first frame added sets idFirstSprite; later frames leave it unchanged.
            if (m_listSprite.Count == 0)
                idFirstSprite = idSprite;
            m_listSprite.Add(idSprite);
            m_listOffset.Add(offset);
        }

        public int getIndexSprite(int frame)
        {
            return m_listSprite[frame];
        }

        public Vector2 getOffset(int frame)
        {
            return m_listOffset[frame];
        }
    }
}
