using System.Collections.Generic;
using GE.Input;
using GE.Message;

namespace GE.Gui
{
    /// <summary>
    /// Keeps the shown windows, bottom first: the window shown last is on top and gets the events.
    /// </summary>
    class Gui
    {
        private static Gui m_instance = new Gui();
        public static Gui Instance { get { return m_instance; } }

        private List<Window> m_windows;

        private Gui()
        {
            m_windows = new List<Window>();
        }

        /// <summary>
        /// The window that gets the events, null when none is shown.
        /// </summary>
        public Window TopWindow
        {
            get { return m_windows.Count == 0 ? null : m_windows[m_windows.Count - 1]; }
        }

        /// <summary>
        /// Puts the window on top; a window already shown moves to the top.
        /// </summary>
        public void showWindow(Window window)
        {
            m_windows.Remove(window);
            m_windows.Add(window);
        }

        /// <summary>
        /// Removes the window, so the one under it is on top again.
        /// </summary>
        public void closeWindow(Window window)
        {
            m_windows.Remove(window);
        }

        public void hideAllWindows()
        {
            m_windows.Clear();
        }

        /// <summary>
        /// Pops every Gui message. A press of a menu action goes to the window on top at that
        /// moment, so a window opened or closed by a handler gets the next events.
        /// </summary>
        public void update()
        {
            foreach (Message.Message msg in MessageSystem.Instance.getList(MessageReceiver.Gui))
            {
                MessageSystem.Instance.popMessage(msg.Index);
                if (msg.Type != MessageType.Input || msg.C == 0.0f || TopWindow == null)
                    continue;

                WindowEvent e;
                switch ((GameAction)msg.A)
                {
                    case GameAction.Validate: e = WindowEvent.Validate; break;
                    case GameAction.Cancel: e = WindowEvent.Cancel; break;
                    case GameAction.Left: e = WindowEvent.Left; break;
                    case GameAction.Right: e = WindowEvent.Right; break;
                    case GameAction.Up: e = WindowEvent.Up; break;
                    case GameAction.Down: e = WindowEvent.Down; break;
                    default: continue;
                }
                TopWindow.onEvent(e);
            }
        }

        /// <summary>
        /// Draws the shown windows, the top one last.
        /// </summary>
        public void render()
        {
            foreach (Window window in m_windows)
                window.render();
        }
    }
}
