/*
 * Gives a level rectangle its physics shape and its tiled drawing. The Rectangle setter, used
 * while the level is read, stores the rectangle and takes its top-left corner as the position.
 * init then loads the level tileset and makes a static shape from that size and position in the
 * given group, so the rectangle must be set before init. LadderEntity reuses initTiles with its
 * own sprite and group.
 */
using Microsoft.Xna.Framework;
using GE.Physics.Shapes;
using GE.Visualisation;

namespace GE.World.Entities
{
    /// <summary>
    /// A block of ground or wall: a static shape in the platform group, drawn with tiles.
    /// </summary>
    class PlatformEntity : WorldEntity
    {
        protected Rectangle _rectangle;
        protected StaticShapeRectangle _shape;
        protected int _iIdTexture;
        protected int _iIdSprite;
        protected Color _tint;

        public Rectangle Rectangle
        {
            set
            {
                _rectangle = value;
                _v2Position = new Vector2(value.X, value.Y);
            }
        }

        public PlatformEntity()
        {
            _entityType = eEntityType.eEntityPlatform;
            _side = eSide.eSideNeutral;
            _tint = Color.White;
        }

        public override void init()
        {
            initTiles("platform", ePhysicGroup.ePhysicPlatform);
        }

        protected void initTiles(string spriteName, ePhysicGroup group)
        {
            _iIdTexture = Visu.Instance.loadTilset("levelsheet.xml");
            _iIdSprite = Visu.Instance.getSpriteId(_iIdTexture, spriteName);
            // The shape takes the rectangle's size and top-left position, with orientation 0.
            _shape = Physics.Physics.Instance.createStaticRectangle(_rectangle.Width, _rectangle.Height, Vector2.Zero, _v2Position, 0, this);
            _shape._iGroup = (int)group;
        }

        /// <summary>
        /// Tiles the rectangle with the sprite; the levels give sizes in whole tiles.
        /// </summary>
        public override void render()
        {
            renderTiles(_iIdTexture, _iIdSprite, _rectangle, _tint);
        }

        public static void renderTiles(int idTexture, int idSprite, Rectangle rectangle, Color tint)
        {
            int iWidth = Visu.Instance.getSpriteWidth(idTexture, idSprite);
            int iHeight = Visu.Instance.getSpriteHeight(idTexture, idSprite);
            Vector2 camera = World.Instance.CameraPosition;
            // Tiles are laid from the top-left corner in sprite-sized steps, minus the camera to
            // get screen positions; a width of 40 with 16-pixel tiles draws at 0, 16 and 32, so
            // the last tile reaches past the edge.
            for (int y = rectangle.Top; y < rectangle.Bottom; y += iHeight)
                for (int x = rectangle.Left; x < rectangle.Right; x += iWidth)
                    Visu.Instance.displaySprite(idTexture, idSprite, new Vector2(x, y) - camera, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, tint);
        }
    }
}
