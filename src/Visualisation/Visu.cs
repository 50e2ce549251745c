/*
 * Keeps every loaded tileset and animation and draws them through one sprite batch. init must run
 * first: it creates the batch and the pixel texture, then reads the animations file, which loads
 * each tileset it names. Tilesets and animations are addressed by their index in a list, with
 * dictionaries from file or animation name to that index. Drawing calls go between preRender and
 * postRender, which begin and end the batch. Animation timing keeps no state here: the caller's
 * frame and time counters are passed by ref and advanced.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GE.TimeClock;
using GE.Tools;

namespace GE.Visualisation
{
    /// <summary>
    /// Draws the tilesets' sprites and animations with the one sprite batch of the frame.
    /// Tilesets and the animations file are read from the Tileset folder.
    /// </summary>
    class Visu
    {
        private const string DATA_FOLDER = "Tileset/";
        private const string ANIMATION_FILE = "animations.xml";

        private static Visu m_instance = new Visu();
        public static Visu Instance
        {
            get { return m_instance; }
        }

        private GraphicsDevice m_device;
        private ContentManager m_content;
        private SpriteBatch m_spriteBatch;
        private Texture2D m_pixel;

        /// <summary>
        /// Tilesets by id: an id is the index in this list, and entries are only appended, so ids
        /// stay valid.
        /// </summary>
        private List<TextureEx> m_listTexture;
        private Dictionary<string, int> m_dicTileset;
        /// <summary>
        /// Animations in the order of the animations file; m_dicAnimation maps each name to its
        /// index, and a later duplicate name takes the later index.
        /// </summary>
        private List<Animation> m_listAnimation;
        private Dictionary<string, int> m_dicAnimation;

        private Visu()
        {
            m_listTexture = new List<TextureEx>();
            m_dicTileset = new Dictionary<string, int>();
            m_listAnimation = new List<Animation>();
            m_dicAnimation = new Dictionary<string, int>();
        }

        public ContentManager Content { get { return m_content; } }
        public SpriteBatch SpriteBatch { get { return m_spriteBatch; } }
        /// <summary>
        /// A white pixel, stretched to draw lines and bars.
        /// </summary>
        public Texture2D Pixel { get { return m_pixel; } }
        /// <summary>
        /// Read from the device on each call, so these follow the current back buffer size; they
        /// work only after init.
        /// </summary>
        public int ScreenWidth { get { return m_device.PresentationParameters.BackBufferWidth; } }
        public int ScreenHeight { get { return m_device.PresentationParameters.BackBufferHeight; } }

        public void init(GraphicsDevice device, ContentManager content)
        {
            m_device = device;
            m_content = content;
            m_spriteBatch = new SpriteBatch(device);
            m_pixel = new Texture2D(device, 1, 1);
            // A 1x1 white texture, so the colour passed to Draw becomes the colour drawn.
            m_pixel.SetData(new Color[] { Color.White });
            // This runs last because the animations call loadTilset, which needs m_content.
            loadAnimations(DATA_FOLDER + ANIMATION_FILE);
        }

        public void preRender()
        {
            // Deferred sorting draws in call order, so later calls paint over earlier ones;
            // PointClamp keeps scaled pixel art sharp.
            m_spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null);
        }

        public void postRender()
        {
            m_spriteBatch.End();
        }

        /// <summary>
        /// Reads a tileset file: the texture asset and its named sprite rectangles. A file already
        /// loaded gives the same id again.
        /// </summary>
        public int loadTilset(string fileName)
        {
            int id;
            // The file name is the key, so a file loaded by several entities is parsed once and
            // they share one texture.
            if (m_dicTileset.TryGetValue(fileName, out id))
                return id;

            XmlDocument doc = new XmlDocument();
            doc.Load(DATA_FOLDER + fileName);
            XmlElement root = doc.DocumentElement;

            TextureEx texture = new TextureEx();
            // A missing texture is only logged; the tileset is still registered along with its
            // sprites.
            if (!texture.loadTextureEx(m_content, XmlHelper.getStringFromAttribute(root.Attributes["texture"])))
                Logger.Instance.error(this, "Texture of " + fileName + " not found.");

            foreach (XmlNode node in root.SelectNodes("Sprite"))
            {
                string[] words = XmlHelper.getWordsFromNode(node);
                // Each Sprite node holds x, y, width and height in the texture; for example, "0 16
                // 16 16" is a 16 by 16 sprite at x 0, y 16.
                Rectangle rect = new Rectangle(int.Parse(words[0]), int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]));
                texture.addSprite(rect, XmlHelper.getStringFromAttribute(node.Attributes["name"]));
            }

            m_listTexture.Add(texture);
            // The id is the index of the new entry, the list count minus one, so the first file
            // loaded gets 0.
            id = m_listTexture.Count - 1;
            m_dicTileset[fileName] = id;
            return id;
        }

        private void loadAnimations(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("Animation"))
            {
                int idTexture = loadTilset(XmlHelper.getStringFromAttribute(node.Attributes["tileset"]));
                Animation animation = new Animation(idTexture, XmlHelper.getIntFromAttribute(node.Attributes["time"]));
                foreach (XmlNode frame in node.SelectNodes("Frame"))
                {
                    Vector2 offset = Vector2.Zero;
                    // A frame with no offset attribute is drawn at the given position itself.
                    if (frame.Attributes["offset"] != null)
                        offset = XmlHelper.getVector2FromAttribute(frame.Attributes["offset"]);
                    animation.addFrame(getSpriteId(idTexture, XmlHelper.getStringFromAttribute(frame.Attributes["sprite"])), offset);
                }
                m_listAnimation.Add(animation);
                m_dicAnimation[XmlHelper.getStringFromAttribute(node.Attributes["name"])] = m_listAnimation.Count - 1;
            }
        }

        public int getSpriteId(int idTexture, string spriteName)
        {
            return m_listTexture[idTexture].getSpriteId(spriteName);
        }

        public int getSpriteWidth(int idTexture, int idSprite)
        {
            return m_listTexture[idTexture].SpriteWidth(idSprite);
        }

        public int getSpriteHeight(int idTexture, int idSprite)
        {
            return m_listTexture[idTexture].SpriteHeight(idSprite);
        }

        public int getAnimationID(string name)
        {
            int id;
            if (m_dicAnimation.TryGetValue(name, out id))
                return id;
            // An unknown name gives -1; callers check for it before passing the id on, because the
            // list indexer rejects -1.
            return -1;
        }

        public Animation getAnimation(int id)
        {
            return m_listAnimation[id];
        }

        public void displaySprite(int idTexture, int idSprite, Vector2 position)
        {
            m_listTexture[idTexture].displaySprite(m_spriteBatch, idSprite, position);
        }

        public void displaySprite(int idTexture, int idSprite, Vector2 position, SpriteEffects flip)
        {
            m_listTexture[idTexture].displaySprite(m_spriteBatch, idSprite, position, flip);
        }

        public void displaySprite(int idTexture, int idSprite, Vector2 position, SpriteEffects flip, Color tint)
        {
            m_listTexture[idTexture].displaySprite(m_spriteBatch, idSprite, position, flip, tint);
        }

        public bool displayAnimation(int id, Vector2 position, ref int frame, ref int time)
        {
            return displayAnimation(id, position, ref frame, ref time, SpriteEffects.None, Color.White);
        }

        public bool displayAnimation(int id, Vector2 position, ref int frame, ref int time, SpriteEffects flip)
        {
            return displayAnimation(id, position, ref frame, ref time, flip, Color.White);
        }

        /// <summary>
        /// Draws the current frame at position plus its offset. A frame or time of -1 starts the
        /// animation now at its first frame; the frame advances once offsetTime ms have passed.
        /// Returns true when the last frame has had its time, and the animation starts over.
        /// </summary>
        public bool displayAnimation(int id, Vector2 position, ref int frame, ref int time, SpriteEffects flip, Color tint)
        {
            Animation animation = m_listAnimation[id];
            bool bOver = advanceFrame(animation, ref frame, ref time, 1);
            drawFrame(animation, frame, position, flip, tint);
            return bOver;
        }

        /// <summary>
        /// As displayAnimation, from the last frame to the first.
        /// </summary>
        public bool displayReverseAnimation(int id, Vector2 position, ref int frame, ref int time, SpriteEffects flip)
        {
            Animation animation = m_listAnimation[id];
            bool bOver = advanceFrame(animation, ref frame, ref time, -1);
            drawFrame(animation, frame, position, flip, Color.White);
            return bOver;
        }

        private bool advanceFrame(Animation animation, ref int frame, ref int time, int step)
        {
            // Going forward, the first frame is 0; going backward, it is the last, FrameCount - 1.
            int iFirstFrame = step > 0 ? 0 : animation.FrameCount - 1;
            int iNow = Clock.instance.millisecs;
            // Either counter at -1 means not yet started: the animation begins at its first frame
            // with the current clock time and is not over.
            if (frame == -1 || time == -1)
            {
                frame = iFirstFrame;
                time = iNow;
                return false;
            }
            // The frame is still within its time. With offsetTime 100 and time 1000, the frame
            // stays until the clock reaches 1100.
            if (iNow - time < animation.offsetTime)
                return false;

            // time is set to the current clock rather than to time + offsetTime, so a late call
            // starts the next frame's full period from now.
            time = iNow;
            frame += step;
            // With 3 frames going forward, the frame runs 0, 1, 2; from 2 it becomes 3, which is
            // out of range, so it wraps to 0 and true reports the loop.
            if (frame >= 0 && frame < animation.FrameCount)
                return false;
            frame = iFirstFrame;
            return true;
        }

        private void drawFrame(Animation animation, int frame, Vector2 position, SpriteEffects flip, Color tint)
        {
            // The position is used as given, without the camera, so callers pass screen
            // coordinates.
            m_listTexture[animation.indexTexture].displaySprite(m_spriteBatch, animation.getIndexSprite(frame), position + animation.getOffset(frame), flip, tint);
        }

        /// <summary>
        /// The closed outline through the points.
        /// </summary>
        public void displayPolygon(Vector2[] points)
        {
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 start = points[i];
                // The modulo joins the last point back to the first, which closes the outline.
                Vector2 edge = points[(i + 1) % points.Length] - start;
                float fAngle = (float)Math.Atan2(edge.Y, edge.X);
                // The pixel is stretched along X to the edge's length and rotated by its angle
                // about its top-left corner, giving a one-pixel line from start to the next point.
                m_spriteBatch.Draw(m_pixel, start, null, Color.Lime, fAngle, Vector2.Zero, new Vector2(edge.Length(), 1), SpriteEffects.None, 0);
            }
        }
    }
}
