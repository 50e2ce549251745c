/*
 * An abstract base for world entities. It holds position, previous position, health, damage, side
 * and type, along with virtual lifecycle hooks that either do nothing or only switch the active
 * flag. hurt lowers health and calls the overridable die once health reaches zero or below.
 */
using Microsoft.Xna.Framework;
using GE.Physics.Shapes;
using GE.Physics;
using GE.World;

namespace GE.World.Entities
{
    abstract class WorldEntity
    {
        protected Vector2 _v2Position;
        public Vector2 PreviousPosition
        {
            get { return _v2PreviousPosition; }
        }

        protected Vector2 _v2PreviousPosition;
        
        protected bool _bActive;
        public virtual bool Active
        {
            get { return _bActive; }
            set { _bActive = value; }
        }

        protected int _iDamages;
        protected int _iHealthPoint;
        protected eSide _side;
        protected eEntityType _entityType;

        public eSide Side { get { return _side; } }
        public int Damages { get { return _iDamages; } set { _iDamages = value; } }
        public int HP { get { return _iHealthPoint; } set { _iHealthPoint = value; } }
        public Vector2 Position { get { return _v2Position; } set { _v2Position = value; } }
        public eEntityType EntityType { get { return _entityType; } }
        /// <summary>
        /// Subtracts the world camera position. For example, an entity at (300,200) with the camera
        /// at (100,0) is drawn at (200,200).
        /// </summary>
        public Vector2 ScreenPosition { get { return Position - World.Instance.CameraPosition; } }

        public virtual void update()
        {
        }

        public virtual void render()
        {
        }

        public virtual void activate()
        {
            _bActive = true;
        }

        public virtual void init()
        { 
        }

        public virtual void die()
        {
            _bActive = false;
        }

        /// <summary>
        /// A negative damage raises health. die runs on every hurt call for as long as health stays
        /// at or below zero.
        /// </summary>
        public virtual void hurt(int damages)
        {
            _iHealthPoint -= damages;
            if (_iHealthPoint <= 0)
                die();
        }
    }
}
