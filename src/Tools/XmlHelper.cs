/*
 * Static helpers that parse the text of XML nodes and attributes into numbers, strings, booleans,
 * vectors and word arrays. Vector components are separated by spaces, so "3.5 -2" gives
 * Vector2(3.5, -2). Parsing uses the current culture and throws on malformed text or when
 * components are missing.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml;

namespace GE.Tools
{
    static class XmlHelper
    {
        public static float getFloatFromNode(XmlNode node)
        {
            // The text is parsed as a double and then narrowed to float, while
            // getFloatFromAttribute parses a float directly.
            return (float)double.Parse(node.InnerText);
        }

        public static int getIntFromNode(XmlNode node)
        {
            return int.Parse(node.InnerText);
        }

        public static string getStringFromNode(XmlNode node)
        {
            return node.InnerText;
        }

        public static Vector2 getVector2FromNode(XmlNode node)
        {
            // Components must be separated by exactly one space, because a double space produces
            // an empty token that float.Parse rejects. Any tokens after the second are ignored.
            string[] tokens = node.InnerText.Split(' ');
            return new Vector2(float.Parse( tokens[0] ), float.Parse( tokens[1] ));
        }

        public static Vector2 getVector2FromAttribute(XmlAttribute a)
        {
            string[] tokens = a.InnerText.Split(' ');
            return new Vector2(float.Parse(tokens[0]), float.Parse(tokens[1]));
        }

        public static Vector3 getVector3FromNode(XmlNode node)
        {
            string[] tokens = node.InnerText.Split(' ');
            return new Vector3(float.Parse(tokens[0]), float.Parse(tokens[1]), float.Parse(tokens[2]));
        }

        public static float getFloatFromAttribute(XmlAttribute a)
        {
            return float.Parse(a.InnerText);
        }

        public static int getIntFromAttribute(XmlAttribute a)
        {
            return int.Parse(a.InnerText);
        }

        public static string getStringFromAttribute(XmlAttribute a)
        {
            return a.InnerText;
        }

        public static bool getBoolFromAttribute(XmlAttribute a)
        {
            // Only "true" and "True" count as true. Any other text, including "TRUE" or "1", gives
            // false.
            if (a.InnerText == "true" || a.InnerText == "True")
                return true;
            return false;
        }

        public static string[] getWordsFromNode(XmlNode node)
        {
            return node.InnerText.Split(' ');
        }
    }
}
