using Microsoft.Xna.Framework;

namespace GE.SceneGraph
{
    /// <summary>
    /// Base of the modifiers that move something over time: update() computes the position and
    /// orientation, which the moved object reads back.
    /// </summary>
    abstract class Modifier
    {
        protected Vector2 _v2Position;
        protected float _fOrientation;
        protected bool _isOver;

        public abstract void update();

        public Vector2 Position { get { return _v2Position; } }

        /// <summary>
        /// Angle in radians from the X axis, between 0 and 2pi.
        /// </summary>
        public float Orientation { get { return _fOrientation; } }
    }
}
