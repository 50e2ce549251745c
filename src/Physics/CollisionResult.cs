/*
 * Carries one collision outcome: the entity that was hit, the overlap vector and the side of
 * contact. The physics query returns it to callers such as WallShooter.update, which hurts Entity.
 */
using GE.World.Entities;
using Microsoft.Xna.Framework;

namespace GE.Physics
{
    class CollisionResult
    {
        private WorldEntity _w;
        private Vector2 _overlap;
        private eCollisionSide _side;

        public CollisionResult(WorldEntity w, Vector2 overlap, eCollisionSide side)
        {
            _w = w;
            _overlap = overlap;
            _side = side;
        }

        public WorldEntity Entity
        {
            get { return _w; }
            set { _w = value; }
        }

        public Vector2 Overlap
        {
            get { return _overlap; }
            set { _overlap = value; }
        }

        public eCollisionSide Side
        {
            get { return _side; }
            set { _side = value; }
        }
    }
}
