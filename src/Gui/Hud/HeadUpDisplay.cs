using System;
using Microsoft.Xna.Framework;
using GE.Visualisation;

namespace GE.Gui.Hud
{
    /// <summary>
    /// What the game draws over the level: the boss's life bar.
    /// </summary>
    class HeadUpDisplay
    {
        private static HeadUpDisplay m_instance = new HeadUpDisplay();
        public static HeadUpDisplay Instance
        {
            get { return m_instance; }
        }

        private Rectangle m_lifeBar = new Rectangle(760, 100, 16, 200);

        private HeadUpDisplay()
        {
        }

        /// <summary>
        /// A vertical bar at the right of the screen, filled from the bottom by current out of total.
        /// </summary>
        public void renderBossLifeBar(int total, int current)
        {
            int iFilled = m_lifeBar.Height * Math.Max(current, 0) / total;
            Visu.Instance.SpriteBatch.Draw(Visu.Instance.Pixel, m_lifeBar, Color.DarkSlateGray);
            Visu.Instance.SpriteBatch.Draw(Visu.Instance.Pixel, new Rectangle(m_lifeBar.X, m_lifeBar.Bottom - iFilled, m_lifeBar.Width, iFilled), Color.Gold);
        }
    }
}
