using System;
using GE.World.Entities;
using Microsoft.Xna.Framework;

namespace GE.Physics.Shapes
{
    /// <summary>
    /// Rectangle moved by its owner through _v2position and _fOrientation. The corners are taken
    /// from the current values at each call, in the order top-left, top-right, bottom-right,
    /// bottom-left.
    /// </summary>
    class DynamicShapeRectangle : ShapeRectangle
    {
        /// <summary>
        /// Corners relative to the position, before rotation: the local corners less Center.
        /// </summary>
        private Vector2[] _v2LocalCorners;

        public DynamicShapeRectangle(int id, int width, int height, Vector2 rotationCenter, WorldEntity owner)
            : base(width, height, rotationCenter, owner)
        {
            _iId = id;
            computeBoundingBox();
        }

        public void computeBoundingBox()
        {
            _v2LocalCorners = localCorners(_iWidth, _iHeight, _v2RotationCenter);
        }

        public override Vector2[] getOrientedBoundingBox()
        {
            return orientCorners(_v2LocalCorners, _v2position, _fOrientation);
        }

        public override void resize(int w, int h)
        {
            _iWidth = w;
            _iHeight = h;
            computeBoundingBox();
        }

        /// <summary>
        /// The corners (0,0), (w,0), (w,h), (0,h) less the rotation center.
        /// </summary>
        public static Vector2[] localCorners(int width, int height, Vector2 rotationCenter)
        {
            return new Vector2[] { -rotationCenter, new Vector2(width, 0) - rotationCenter,
                new Vector2(width, height) - rotationCenter, new Vector2(0, height) - rotationCenter };
        }

        /// <summary>
        /// Turns the local corners by orientation and places them at position, in a new array.
        /// </summary>
        public static Vector2[] orientCorners(Vector2[] localCorners, Vector2 position, float orientation)
        {
            float fCos = (float)Math.Cos(orientation);
            float fSin = (float)Math.Sin(orientation);
            Vector2[] corners = new Vector2[4];
            for (int i = 0; i < 4; i++)
            {
                Vector2 v = localCorners[i];
                corners[i] = position + new Vector2(v.X * fCos - v.Y * fSin, v.X * fSin + v.Y * fCos);
            }
            return corners;
        }
    }
}
