/*
 * A singleton that reports errors in a message box with a single Exit button. When the box is
 * closed, it invokes the stored exit method on the stored game object. init must run before an
 * error box is dismissed, because exit calls those stored values.
 */
using System;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;

namespace GE.Tools
{
    class Logger
    {
        object m_game;
        MethodInfo m_exit;

        private Logger(){} //On enleve le constructeur public

        static Logger m_instance = new Logger();

        public static Logger Instance { get { return m_instance; } } //On autorise l'accès a notre instance

        public void init(object game, MethodInfo exit)
        {
            m_game = game;
            m_exit = exit;
        }

        public void error(object emitter, string message) 
        {
            error(emitter, null, message); 
        }

        public void error(object emitter, Exception exception, string message) 
        {
            // The message begins with the emitter's runtime type name, and the exception message
            // follows in parentheses when one is given.
            string text = emitter.GetType().Name + ": " + message;
            if (exception != null)
                text += " (" + exception.Message + ")";
            Guide.BeginShowMessageBox("Error", text, new string[] { "Exit" }, 0, MessageBoxIcon.Error, errorCallback, null);
        }

        public void errorCallback(IAsyncResult result)
        {
            // EndShowMessageBox completes the asynchronous box before the game exit method is
            // invoked.
            Guide.EndShowMessageBox(result);
            exit();
        }

        void exit()
        {
            m_exit.Invoke(m_game, null);
        }
    }
}
