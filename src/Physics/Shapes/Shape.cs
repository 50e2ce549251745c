/*
 * Base data for every physics shape: its kind, position, orientation, collision switch, owning
 * entity and group, all held in public fields that owners set directly.
 */
using GE.World.Entities;
using Microsoft.Xna.Framework;

namespace GE.Physics.Shapes
{
    abstract class Shape
    {
        protected int _iId;

        public int Id
        {
            get { return _iId; }
        }

        public eTypeShape _typeOfShape;
        public Vector2 _v2position;
        public float _fOrientation;
        public bool _bCollisionEnable;
        public WorldEntity _refToOwner;
        public int _iGroup;

        protected Shape()
        {

        }
    }
}
