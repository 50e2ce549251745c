using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using System.Xml;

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
    }
}
