/*
 * Moves one napalm fragment in a straight line and ends it on contact. init creates the sprite and
 * a dynamic shape once, with collision off. activate places the piece, gives it a velocity in
 * pixels per update and turns collision on. update moves the entity and its shape together, then
 * tests the player group before the platform group and the screen bounds. die turns collision off
 * again, so an inactive piece no longer collides.
 */
using Microsoft.Xna.Framework;
using GE.Physics;
using GE.Physics.Shapes;
using GE.Visualisation;

namespace GE.World.Entities
{
    /// <summary>
    /// A piece of a burst napalm: it flies by its velocity each frame until it touches the hero
    /// (and hurts it), a platform, or leaves the screen.
    /// </summary>
    class ShrapnelEntity : WorldEntity
    {
        private DynamicShapeRectangle _shape;
        private Vector2 _v2Velocity;
        private int _iIdTexture;
        private int _iIdSprite;

        public ShrapnelEntity()
        {
            _side = eSide.eSideEnemy;
            _entityType = eEntityType.eEntityEnemy;
        }

        public override void init()
        {
            _iIdTexture = Visu.Instance.loadTilset("enemysheet.xml");
            _iIdSprite = Visu.Instance.getSpriteId(_iIdTexture, "napalm_shrapnel");
            _shape = Physics.Physics.Instance.createDynamicRectangle(Visu.Instance.getSpriteWidth(_iIdTexture, _iIdSprite),
                Visu.Instance.getSpriteHeight(_iIdTexture, _iIdSprite), Vector2.Zero, this);
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;
            _shape._bCollisionEnable = false;
        }

        public void activate(Vector2 position, Vector2 velocity)
        {
            _v2Position = position;
            _v2Velocity = velocity;
            _shape._v2position = position;
            _shape._bCollisionEnable = true;
            _bActive = true;
        }

        public override void update()
        {
            _v2Position += _v2Velocity;
            // The shape is moved before the tests, so they check where the piece is now.
            _shape._v2position = _v2Position;

            CollisionResult result = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlayer);
            if (result != null)
            {
                result.Entity.hurt(_iDamages);
                die();
                // The piece is already dead, so it returns at once and is not tested against
                // platforms.
                return;
            }

            Vector2 screen = ScreenPosition;
            // The bounds are inclusive: a piece exactly at the screen width or height stays alive.
            if (Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform) != null
                || screen.X < 0 || screen.Y < 0 || screen.X > Visu.Instance.ScreenWidth || screen.Y > Visu.Instance.ScreenHeight)
                die();
        }

        public override void render()
        {
            Visu.Instance.displaySprite(_iIdTexture, _iIdSprite, ScreenPosition);
        }

        public override void die()
        {
            _shape._bCollisionEnable = false;
            base.die();
        }
    }
}
