/*
 * Rectangle shapes with a size and a rotation centre. Subclasses must provide the oriented
 * bounding box and may override resize, which does nothing here. Each constructor sets the shape
 * type, enables collision and puts the shape in group -1. Owners such as WallShooter then
 * overwrite the group.
 */
using GE.World.Entities;
using Microsoft.Xna.Framework;

namespace GE.Physics.Shapes
{
    abstract class ShapeRectangle : Shape
    {
        protected int _iWidth;
        protected int _iHeight;
        protected Vector2 _v2RotationCenter;
        public int Width
        {
            get { return _iWidth; }
        }
        public Vector2 Center
        {
            get { return _v2RotationCenter; }
        }

        public ShapeRectangle()
        {
            _typeOfShape = eTypeShape.eRectangleShape;
            _iWidth = 0;
            _iHeight = 0;
            _v2RotationCenter = Vector2.Zero;
            _bCollisionEnable = true;
            _iGroup = -1;
        }
        public ShapeRectangle(int width, int height, Vector2 rotationCenter, WorldEntity owner)
        {
            _typeOfShape = eTypeShape.eRectangleShape;
            _iWidth = width;
            _iHeight = height;
            _v2RotationCenter = rotationCenter;
            _refToOwner = owner;
            _bCollisionEnable = true;
            _iGroup = -1;
        }
		/// <summary>
		/// Chains to the owner constructor, then adds the position and orientation, which the other
		/// constructors leave at their defaults.
		/// </summary>
		public ShapeRectangle(int width, int height, Vector2 rotationCenter, Vector2 position, float orientation, WorldEntity owner) : 
            this(width, height, rotationCenter, owner)
		{
			_v2position = position;
			_fOrientation = orientation;
		}

        /// <summary>
        /// Each subclass returns the rectangle's corners after rotation, with the point count and
        /// order it defines.
        /// </summary>
        public abstract Vector2[] getOrientedBoundingBox();
        public virtual void resize(int w, int h)
        {
        }
    }
}
