/*
 * Turns device input into game messages, as one shared instance. init stores the player count,
 * builds a Gamepad and a KeyBoard from the control file, and maps each InputMode to the
 * MessageReceiver that gets its messages. Once per frame, update returns early during a pause
 * window and otherwise polls the devices in the way the current Mode calls for. sendInputAction
 * pushes an Input message to the receiver for the current mode. init must run before
 * sendInputAction, because the receiver map only exists after init.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GE.Message;
using GE.Tools;
using GE.Visualisation;
using GE.TimeClock;
using Microsoft.Xna.Framework;

namespace GE.Input
{
    /*
     * Classes pour la gestion des entrées (managers, traitements, config)
     */
    class Input
    {
        // Singleton --------------------------------------------
        private static Input m_instance = new Input();
        public static Input Instance
        {
            get
            {
                return m_instance;
            }
        }
        // -------------------------------------------------------

        private int m_players;
        /// <summary>
        /// Until Mode is set, this holds the zero value of InputMode.
        /// </summary>
        private InputMode m_mode;
        /// <summary>
        /// This map is created in init. A sendInputAction call made before init therefore has no
        /// map to look up.
        /// </summary>
        Dictionary<InputMode, MessageReceiver> m_receivers;

        // ----- Mapping -----
        private Device _device360Pad;
        private Device _deviceKeyboard;
        // To pause the handling of inputs
        private int m_pauseEnd;

        private Input()
        {
            m_pauseEnd = 0;
            m_players = 0;
        }
        public void init(string filename, int players)
        {
            m_players = players;
            loadFromXml(filename);
            m_receivers = new Dictionary<InputMode, MessageReceiver>();
            m_receivers[InputMode.Game] = MessageReceiver.World;
            m_receivers[InputMode.Gui] = MessageReceiver.Gui;
        }

        private void loadFromXml(string filename)
        {
            XmlDocument inputXml = new XmlDocument();
            // With a null resolver, Load does not fetch external resources such as DTDs or
            // external entities that the control file refers to.
            inputXml.XmlResolver = null;
            try
            {
                inputXml.Load(filename);
            }
            catch (System.IO.FileNotFoundException e)
            {
                // Only a missing file is caught; the game then exits with no devices to read.
                Logger.Instance.error(this, e, "Control file not found.");
                return;
            }
            XmlElement rootNode = inputXml.DocumentElement;
            XmlNodeList deviceNodes = rootNode.ChildNodes;
            foreach (XmlNode deviceNode in deviceNodes)
            {
                // Only direct children of the root element named "device" are read. Text and
                // comment nodes are skipped.
                if (deviceNode.Name.CompareTo("device") == 0)
                {
                    // The type attribute picks the device class, and any other type is ignored. If
                    // two devices share a type, the later one replaces the earlier.
                    if (deviceNode.Attributes["type"].Value.CompareTo("Gamepad") == 0) _device360Pad = new Gamepad(deviceNode);
                    else if (deviceNode.Attributes["type"].Value.CompareTo("Keyboard") == 0) _deviceKeyboard = new KeyBoard(deviceNode);
                }

            }
        }

        public void update()
        {
            // m_pauseEnd is an absolute clock time and starts at 0, so there is no pause at first.
            // Example: pause(500) at 10,000 ms skips updates until millisecs reaches 10,500.
            if (m_pauseEnd > Clock.instance.millisecs)
                return;
            // No control file was found: there is no device to read while the game exits.
            if (_device360Pad == null && _deviceKeyboard == null)
                return;

            switch (Mode)
            {
                case InputMode.Game:
                    updateModeGame();
                    break;
                case InputMode.Gui:
                    updateModeGui();
                    break;
            }
        }

        private void updateModeGame()
        {
            // Game mode passes true and Gui mode passes false; the Device decides what the flag
            // means. The keyboard is polled only when the pad reports itself disconnected, so a
            // connected pad takes precedence.
            _device360Pad.update(true);
            if (!_device360Pad.IsConnected)
                _deviceKeyboard.update(true);
        }

        private void updateModeGui()
        {
            _device360Pad.update(false);
            if (!_device360Pad.IsConnected)
                _deviceKeyboard.update(false);
        }

        public void sendInputAction(GameAction action, PlayerIndex player)
        {
            // The short overload sends 0.0f for both float arguments. Action and player travel as
            // ints, and the receiver depends on the mode at the moment of the call.
            MessageSystem.Instance.pushMessage(MessageType.Input,
                m_receivers[m_mode], (int)action, (int)player, 0.0f, 0.0f);
        }
        public void sendInputAction(GameAction action, PlayerIndex player, float a, float b)
        {
            MessageSystem.Instance.pushMessage(MessageType.Input,
                m_receivers[m_mode], (int)action, (int)player, a, b);
        }
        public InputMode Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }
        public void pause(int ms)
        {
            // This sets the absolute end time. A later call replaces it, so it can also shorten a
            // pause already running.
            m_pauseEnd = Clock.instance.millisecs + ms;
        }
    }
}
