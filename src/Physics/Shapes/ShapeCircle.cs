/*
 * A circle shape that starts with radius 1 at the origin, orientation zero, collision on and no
 * owner; the constructor fills the inherited Shape fields.
 */
using Microsoft.Xna.Framework;

namespace GE.Physics.Shapes
{
    class ShapeCircle : Shape
    {
        public int m_radius;

        public ShapeCircle(int id)
        {
            _iId = id;
            m_radius = 1;
            _typeOfShape = eTypeShape.eCircleShape;
            _v2position = new Vector2(0.0f, 0.0f);
            _fOrientation = 0.0f;
            _bCollisionEnable = true;
            _refToOwner = null;
        }
    }
}
