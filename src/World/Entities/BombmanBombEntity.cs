/*
 * Moves a bomb along an arc from its start point toward a horizontal target, then drops it
 * straight down until it touches the player or a platform, where it explodes. init loads the
 * sprite and explosion animation and creates a collision rectangle with collisions off. Target and
 * the position must be set before activate, which records start time, start position and
 * horizontal distance and enables the shape. Each update advances the current state, keeps the
 * shape on the bomb's position and then checks for a hit; die disables the shape, deactivates the
 * entity and starts the explosion.
 */
using System;

namespace GE.World.Entities
{
    class BombmanBombEntity : WorldEntity
    {
        #region Enum
        private enum eState
        {
            eStateThrown,
            eStateFall,
            eStateCount

        }
        #endregion

        #region Constant
        /// <summary>
        /// Peak height of the arc; it is subtracted from the start Y, so the highest point is 100
        /// units above the start line, halfway through the throw.
        /// </summary>
        private const float MAX_HEIGHT = 100.0f;
        /// <summary>
        /// Length in milliseconds of the thrown phase; the whole horizontal travel to the target is
        /// spread over this time.
        /// </summary>
        private const int LIFETIME_X_DISPLACEMENT = 500;
        #endregion

        #region Attributes

        private eState _innerState;

        private int _iIdTexture;
        private int _iIdSprite;

        private GE.Physics.Shapes.DynamicShapeRectangle _shape;

        //	Position
        private Microsoft.Xna.Framework.Vector2 _v2Target;
        //	method thow
        private int _iBirthTime;
        private Microsoft.Xna.Framework.Vector2 _v2StartPosition;
        /// <summary>
        /// Only the horizontal distance is kept; the target's Y is not used, so the bomb ends up
        /// wherever falling brings it into contact with something.
        /// </summary>
        private float _fDistanceOfTarget;

        private int _iIdAnimationExplosion;

        /// <summary>
        /// Write-only, and it must be set before activate, which reads it to compute the horizontal
        /// distance.
        /// </summary>
        public Microsoft.Xna.Framework.Vector2 Target
        {
            set { _v2Target = value; }
        }
        #endregion

        #region Properties

        #endregion

        #region Constructor

        public BombmanBombEntity()
        {
            _iIdTexture = -1;
            _iIdSprite = -1;
        }
        #endregion

        #region Methods

        public override void init()
        {
            _iIdTexture = GE.Visualisation.Visu.Instance.loadTilset("bombmansheet.xml");
            _iIdSprite = GE.Visualisation.Visu.Instance.getSpriteId(_iIdTexture, "bomb");

            _iIdAnimationExplosion = GE.Visualisation.Visu.Instance.getAnimationID("Big_Explosion");

            int iWidth = GE.Visualisation.Visu.Instance.getSpriteWidth(_iIdTexture, _iIdSprite);
            int iHeight = GE.Visualisation.Visu.Instance.getSpriteHeight(_iIdTexture, _iIdSprite);

            _shape = GE.Physics.Physics.Instance.createDynamicRectangle(iWidth,
                                                                        iHeight,
                                                                        Microsoft.Xna.Framework.Vector2.Zero,
                                                                        this);
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            // The shape starts disabled; activate enables it and die disables it again.
            _shape._bCollisionEnable = false;
        }

        public override void activate()
        {
            _shape._bCollisionEnable = true;
            // The spawn position becomes both the shape's position and the start of the arc.
            _shape._v2position = Position;

            _innerState = eState.eStateThrown;

            _iBirthTime = TimeClock.Clock.instance.millisecs;
            _v2StartPosition = _v2Position;
            // Example: start X 200 and target X 450 give 250, so the bomb moves 250 units right
            // during the throw; a target to the left gives a negative distance.
            _fDistanceOfTarget = _v2Target.X - _v2Position.X;

            base.activate();
        }

        public override void update()
        {
            switch (_innerState)
            {
                case eState.eStateThrown:
                    updateStateThrown();
                    break;
                case eState.eStateFall:
                    updateStateFall();
                    break;
            }

            // Runs after the move on every update, in either state.
            updateCollision();
        }

        private void updateStateThrown()
        {
            float fTimePast = TimeClock.Clock.instance.millisecs - _iBirthTime;
            // The switch takes effect next update, and this update still computes the position
            // with a coefficient just above 1, so X passes the target slightly and the sine term
            // turns negative, placing Y a little below the start line.
            if (fTimePast > LIFETIME_X_DISPLACEMENT)
            {
                _innerState = eState.eStateFall;
            }

            // Example: at 250 ms the coefficient is 0.5 and the angle is pi/2, so Y is start Y
            // minus 100 (the peak) and X is halfway to the target; at 0 and 500 ms the sine is 0
            // and Y equals start Y.
            float fCoeff = fTimePast / LIFETIME_X_DISPLACEMENT;
            float fAngle = (float)Math.PI * fCoeff;

            _v2Position.Y = _v2StartPosition.Y - (float)Math.Sin(fAngle) * MAX_HEIGHT;
            _v2Position.X = _v2StartPosition.X + _fDistanceOfTarget * fCoeff;

            _shape._v2position = _v2Position;
        }

        private void updateStateFall()
        {
            // Falls at a constant 10 units per update with no sideways movement, until
            // updateCollision finds a hit.
            _v2Position.Y += 10;
            _shape._v2position = _v2Position;
        }

        private void updateCollision()
        {
            // The two group flags are ORed so one query finds either a player or a platform.
            GE.Physics.CollisionResult result = GE.Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape,
                                                                                                             (int)ePhysicGroup.ePhysicPlayer | (int)ePhysicGroup.ePhysicPlatform);
            if (result == null)
                return;

            die();

            // Any collision with the player or a platform destroys the bomb, but damage applies
            // only when the hit entity is on the player's side.
            if(result.Entity.Side == eSide.eSidePlayer)
                World.Instance.PlayerEntity.hurt(Damages);
        }

        public override void render()
        {
            GE.Visualisation.Visu.Instance.displaySprite(_iIdTexture,
                                                         _iIdSprite,
                                                         ScreenPosition);
        }

        public override void die()
        {
            _shape._bCollisionEnable = false;
            _bActive = false;

            // The explosion is placed at the bomb's current Position, with no offset.
            Manager.ExplosionManager.Instance.activate(_iIdAnimationExplosion,
                                                       Position);
        }
        #endregion

    }

}
