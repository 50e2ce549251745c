// Stand-in for the XNA GamerServices guide. The guide is part of a sign-in service, which is not
// rebuilt here, and MonoGame has no Microsoft.Xna.Framework.GamerServices. Only the message box
// is provided: it writes its title and text to standard error and completes at once, as if the
// focused button had been chosen.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert,
    }

    static class Guide
    {
        /// <summary>
        /// Completed before it returns: the callback has already run with the focused button chosen.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.Error.WriteLine(title + ": " + text);

            MessageBoxResult result = new MessageBoxResult(focusButton, state);
            callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        class MessageBoxResult : IAsyncResult
        {
            private int m_button;
            private object m_state;
            private WaitHandle m_waitHandle;

            public MessageBoxResult(int button, object state)
            {
                m_button = button;
                m_state = state;
                m_waitHandle = new ManualResetEvent(true);
            }

            public int Button { get { return m_button; } }
            public object AsyncState { get { return m_state; } }
            public WaitHandle AsyncWaitHandle { get { return m_waitHandle; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
