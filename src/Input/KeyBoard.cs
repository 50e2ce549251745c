using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GE.Input
{
    /// <summary>
    /// Keyboard device: each <c>map</c> child of its config node ties a key (a Keys name, attribute
    /// <c>input</c>) to a GameAction name (attribute <c>action</c>).
    /// </summary>
    class KeyBoard : Device
    {
        private Dictionary<Keys, GameAction> m_mapping;
        private KeyboardState m_previousState;

        public KeyBoard(XmlNode device)
        {
            m_mapping = new Dictionary<Keys, GameAction>();
            m_previousState = new KeyboardState();
            loadDevice(device);
        }

        public override void loadDevice(XmlNode device)
        {
            loadMapping(device, m_mapping);
        }

        public override void update(bool bSendRelease)
        {
            update(Keyboard.GetState(), bSendRelease);
        }

        /// <summary>
        /// Sends a press for each mapped key that went down since the last state, and a release
        /// for each one that went up when bSendRelease is true.
        /// </summary>
        internal void update(KeyboardState state, bool bSendRelease)
        {
            foreach (KeyValuePair<Keys, GameAction> pair in m_mapping)
            {
                bool bDown = state.IsKeyDown(pair.Key);
                bool bWasDown = m_previousState.IsKeyDown(pair.Key);
                if (bDown && !bWasDown)
                    Input.Instance.sendInputAction(pair.Value, PlayerIndex.One, 1.0f, 0.0f);
                else if (!bDown && bWasDown && bSendRelease)
                    Input.Instance.sendInputAction(pair.Value, PlayerIndex.One);
            }
            m_previousState = state;
        }
    }
}
