/*
 * Holds one button together with the buttons linked to its left, right, top and bottom. The
 * constructor stores all five exactly as given, and each property reads or replaces one of those
 * links, so a set of nodes can describe which button is reached from which in each direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GE.Gui
{
    class ButtonNode
    {

        private WButton m_button;
        public WButton Button
        {
            get { return m_button; }
            set { m_button = value; }
        }

        private WButton m_left;
        public WButton Left
        {
            get { return m_left; }
            set { m_left = value; }
        }

        private WButton m_right;
        public WButton Right
        {
            get { return m_right; }
            set { m_right = value; }
        }

        private WButton m_top;
        public WButton Top
        {
            get { return m_top; }
            set { m_top = value; }
        }

        private WButton m_bottom;
        public WButton Bottom
        {
            get { return m_bottom; }
            set { m_bottom = value; }
        }

        /// <summary>
        /// No argument is checked, so a null neighbour is stored as is and whoever follows a link
        /// has to handle it.
        /// </summary>
        public ButtonNode(WButton button, WButton left, WButton right, WButton top, WButton bottom)
        {
            m_button = button;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;

        }
    }
}
