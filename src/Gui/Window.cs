using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GE.Gui
{
    /// <summary>
    /// A menu screen: widgets drawn in the order they were added, and buttons linked for
    /// navigation, one of them selected.
    /// </summary>
    class Window
    {
        private List<Widget> m_widgets;
        private Dictionary<WButton, ButtonNode> m_nodes;
        private WButton m_selected;

        /// <summary>
        /// The selected button, null until a button is registered.
        /// </summary>
        public WButton SelectedButton { get { return m_selected; } }

        public Window()
        {
            m_widgets = new List<Widget>();
            m_nodes = new Dictionary<WButton, ButtonNode>();
            m_selected = null;
        }

        public void addWidget(Widget widget)
        {
            m_widgets.Add(widget);
        }

        /// <summary>
        /// Links a button to its neighbours (null where there is none). The first registered
        /// button starts selected.
        /// </summary>
        public void registerButton(WButton button, WButton left, WButton right, WButton top, WButton bottom)
        {
            m_nodes[button] = new ButtonNode(button, left, right, top, bottom);
            if (m_selected == null)
                m_selected = button;
        }

        public void show()
        {
            Gui.Instance.showWindow(this);
        }

        /// <summary>
        /// Closes the window by default; override it to keep a window open.
        /// </summary>
        public virtual void onClose()
        {
            Gui.Instance.closeWindow(this);
        }

        public void onEvent(WindowEvent e)
        {
            ButtonNode node = m_nodes[m_selected];
            WButton next = null;
            switch (e)
            {
                case WindowEvent.Validate:
                    m_selected.OnClick.Invoke(this, null);
                    return;
                case WindowEvent.Cancel:
                    onClose();
                    return;
                case WindowEvent.Left: next = node.Left; break;
                case WindowEvent.Right: next = node.Right; break;
                case WindowEvent.Up: next = node.Top; break;
                case WindowEvent.Down: next = node.Bottom; break;
            }
            if (next != null)
                m_selected = next;
        }

        public void render()
        {
            foreach (Widget widget in m_widgets)
                widget.render(Vector2.Zero);
        }
    }
}
