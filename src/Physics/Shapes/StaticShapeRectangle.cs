using GE.World.Entities;
using Microsoft.Xna.Framework;

namespace GE.Physics.Shapes
{
    /// <summary>
    /// Rectangle placed once: its corners are computed when it is made.
    /// </summary>
    class StaticShapeRectangle : ShapeRectangle
    {
        private Vector2[] _v2Corners;

        public StaticShapeRectangle(int id, int width, int height, Vector2 rotationCenter, Vector2 position, float orientation, WorldEntity owner)
            : base(width, height, rotationCenter, position, orientation, owner)
        {
            _iId = id;
            _v2Corners = DynamicShapeRectangle.orientCorners(DynamicShapeRectangle.localCorners(width, height, rotationCenter), position, orientation);
        }

        /// <summary>
        /// A shape outside the physics list: its id -1 matches no registered shape, so the
        /// registered tests never skip one for it.
        /// </summary>
        public StaticShapeRectangle(int width, int height, Vector2 rotationCenter, Vector2 position, float orientation, WorldEntity owner)
            : this(-1, width, height, rotationCenter, position, orientation, owner)
        {
        }

        /// <summary>
        /// A copy each call: callers move the returned corners in place.
        /// </summary>
        public override Vector2[] getOrientedBoundingBox()
        {
            return (Vector2[])_v2Corners.Clone();
        }
    }
}
