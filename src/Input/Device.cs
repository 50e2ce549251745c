using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using System;
using System.Collections.Generic;
using System.Xml;
using GE.Tools;

namespace GE.Input
{
    /// <summary>
    /// Base for input devices, configured from an XML node. A device reports connected unless a
    /// subclass overrides IsConnected.
    /// </summary>
    abstract class Device
    {
        virtual public bool IsConnected
        {
            get
            {
                return true;
            }
        }

        abstract public void loadDevice(XmlNode device);
        abstract public void update(bool bSendRelease);

        /// <summary>
        /// Reads the map children of the device's node: each ties an input name (attribute input,
        /// a value of T) to a GameAction name (attribute action).
        /// </summary>
        protected static void loadMapping<T>(XmlNode device, Dictionary<T, GameAction> mapping) where T : struct
        {
            foreach (XmlNode node in device.ChildNodes)
            {
                if (node.Name.CompareTo("map") == 0)
                    mapping[Enum.Parse<T>(XmlHelper.getStringFromAttribute(node.Attributes["input"]))] =
                        Enum.Parse<GameAction>(XmlHelper.getStringFromAttribute(node.Attributes["action"]));
            }
        }
    }
}
