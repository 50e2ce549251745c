/*
 * Keeps a fixed pool of explosion slots. init fills it and activate takes the first idle slot.
 * render both draws and advances each active animation, freeing the slot when displayAnimation
 * returns true. There is no separate update step, so explosions only progress while render is
 * called.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GE.Visualisation;

namespace GE.Manager
{
    /// <summary>
    /// Pool of explosions: each plays its animation once where it was set off.
    /// </summary>
    class ExplosionManager
    {
        private class Explosion
        {
            public bool m_bActive;
            public int m_iIdAnimation;
            public Vector2 m_v2Position;
            /// <summary>
            /// Frame and time are passed by ref to displayAnimation on each render, so their values
            /// carry from one frame to the next.
            /// </summary>
            public int m_iFrame;
            public int m_iTime;
        }

        private static ExplosionManager m_instance = new ExplosionManager();
        public static ExplosionManager Instance
        {
            get { return m_instance; }
        }

        private List<Explosion> m_listExplosion;

        private ExplosionManager()
        {
            m_listExplosion = new List<Explosion>();
        }

        public void init(int count)
        {
            for (int i = 0; i < count; i++)
                m_listExplosion.Add(new Explosion());
        }

        public void clear()
        {
            m_listExplosion.Clear();
        }

        /// <summary>
        /// Plays the animation at a world position in a free slot; none plays when all are busy.
        /// </summary>
        public void activate(int idAnimation, Vector2 position)
        {
            Explosion explosion = m_listExplosion.Find(e => !e.m_bActive);
            if (explosion == null)
                return;

            explosion.m_bActive = true;
            explosion.m_iIdAnimation = idAnimation;
            explosion.m_v2Position = position;
            // Both are reset to -1 so a reused slot does not pass the previous explosion's frame
            // and time to displayAnimation.
            explosion.m_iFrame = -1;
            explosion.m_iTime = -1;
        }

        public void render()
        {
            foreach (Explosion explosion in m_listExplosion)
            {
                // The position is in world space; subtracting the camera position gives the screen
                // spot.
                if (explosion.m_bActive && Visu.Instance.displayAnimation(explosion.m_iIdAnimation, explosion.m_v2Position - World.World.Instance.CameraPosition, ref explosion.m_iFrame, ref explosion.m_iTime))
                    explosion.m_bActive = false;
            }
        }
    }
}
