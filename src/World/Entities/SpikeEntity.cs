/*
 * A static hazard. On each update it tests its rectangle against the player physics group and
 * calls die on the first entity hit.
 */
using GE.World;
using GE.TimeClock;
using GE.Physics;
using GE.Physics.Shapes;
using Microsoft.Xna.Framework;
namespace GE.World.Entities
{
    class SpikeEntity : WorldEntity
    {
        private StaticShapeRectangle _shape;

        public SpikeEntity()
        {

        }

        public void activate(Rectangle rec)
        {
            _bActive = true;

            // The shape is sized and placed from the rectangle. activate must run before update,
            // because update reads _shape. The spike group assigned next is what other collision
            // checks match against.
            _shape = Physics.Physics.Instance.createStaticRectangle(rec.Width, rec.Height, Vector2.Zero, new Vector2(rec.X, rec.Y), 0, this);
            _shape._iGroup = (int)ePhysicGroup.ePhysicSpike;
            _shape._bCollisionEnable = true;
        }

        public override void update()
        {
            CollisionResult r = GE.Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlayer);

            if (r != null)
            {
                r.Entity.die();
            }
        }

    }
}
