/*
 * Drives a hopping enemy through a three-state loop: fall until it lands on a platform, rest on
 * the ground for one second, jump toward the player for one second, then fall again. Each update
 * runs the handler for the current state and then checks for contact with the player to deal
 * damage. The handlers share _bPreState: whichever code switches state sets it true, so the next
 * handler's first call records its start time and starting values and then clears it. init must
 * run before the first jump, since it creates the random generator and sizes the collision box.
 */
using GE.Physics.Shapes;
using GE.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GE.Visualisation;
using GE.Manager;
using GE.TimeClock;

namespace GE.World.Entities
{
    internal class BigPogobotEntity : EnemyEntity
    {
        #region types
        private enum eStatePogobot
        {
            eStateJump,
            eStateFall,
            eStateGround,
            eStateCount
        }
        # endregion

        #region consts

        private const int SIDE_SPEED = 1;
        private const int UP_AND_DOWN_SPEED = 4;
        private const int ACCELERATION_TIME = 1000;

        #endregion

        #region members
        private eStatePogobot _eState;

        private int _iIdTextureGround;
        private int _iIdSpriteGround;

        private int _iIdTextureJump;
        private int _iIdSpriteJump;
        /// <summary>
        /// True when the current state has just been entered; each state handler uses it to run its
        /// setup once.
        /// </summary>
        private bool _bPreState;
        private Vector2 _v2StartPositionJump;
        private Vector2 _v2StartPositionFall;
        private int _iStartTimeGround;
        private int _iCurrentAccelerationTime;
        private int _iAccelerationStartTime;

        private int _iDirection;
        private int _iCurrentSideSpeed;
        private int _iTarget;

        private int _iAnimationExplosionID;
        private Vector2 _v2ExplosionOffset;

        private System.Random _rGen;
        #endregion

        #region methods

        #region construction /destruction
        public BigPogobotEntity()
        {
            _iIdTextureGround = -1;
            _iIdSpriteGround = -1;

            _iIdTextureJump = -1;
            _iIdSpriteJump = -1;
            
            // Created with size zero and collision off; init resizes it to the ground sprite and
            // activate turns collision on.
            _shape = Physics.Physics.Instance.createDynamicRectangle(0, 0, Vector2.Zero, this);
            _shape._bCollisionEnable = false;
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;
            _bPreState = true;

            _side = eSide.eSideEnemy;


            // The generator is created in init, so updateStateJump needs init to have run first.
            _rGen = null; 
        }
        #endregion

        #region init

        public override void init()
        {
            _iAnimationExplosionID = Visu.Instance.getAnimationID("Little_Explosion");

            _iIdTextureGround = Visu.Instance.loadTilset("enemysheet.xml");
            _iIdTextureJump = _iIdTextureGround;
            _iIdSpriteGround = Visu.Instance.getSpriteId(_iIdTextureGround, "bigPogobot_1");
            _iIdSpriteJump = Visu.Instance.getSpriteId(_iIdTextureJump, "bigPogobot_2");

            int iSizeX = Visu.Instance.getSpriteWidth(_iIdTextureGround, _iIdSpriteGround);
            int iSizeY = Visu.Instance.getSpriteHeight(_iIdTextureGround, _iIdSpriteGround);

            // Half the ground sprite's size, added to the position in die so the explosion appears
            // at the sprite's centre.
            _v2ExplosionOffset = new Vector2(iSizeX / 2, iSizeY / 2);

            _shape.resize(Visu.Instance.getSpriteWidth(_iIdTextureGround, _iIdSpriteGround), Visu.Instance.getSpriteHeight(_iIdTextureGround, _iIdSpriteGround));
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            _entityType = eEntityType.eEntityEnemy;

            // Seeded with the clock milliseconds at the time init runs.
            _rGen = new System.Random(Clock.instance.millisecs);

            base.init();
        }

        public override void activate()
        {
            // Every activation begins airborne, and the fall state drops it until a platform
            // pushes it up.
            _eState = eStatePogobot.eStateFall;
            _shape._bCollisionEnable = true;

            _shape._v2position = Position;


            base.activate();
        }
        #endregion

        #region update
        public override void update()
        {
            switch (_eState)
            {
                case eStatePogobot.eStateGround:
                    updateStateGround();
                    break;
                case eStatePogobot.eStateFall:
                    updateStateFall();
                    break;
                case eStatePogobot.eStateJump:
                    updateStateJump();
                    break;
            }

            // hurt player
            CollisionResult result = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlayer);

            // Damage is applied on every frame the shapes overlap, not once per contact.
            if (result != null)
            {
                World.Instance.PlayerEntity.hurt(_iDamages);
            }
        }

        public void updateStateGround()
        {
            if (_bPreState)
            {
                // Start time of the rest; the jump begins once ACCELERATION_TIME (1000 ms) has
                // passed.
                _iStartTimeGround = Clock.instance.millisecs;
                _bPreState = false;
            }

            // wait time to go into jump state
            if (Clock.instance.millisecs >= _iStartTimeGround + ACCELERATION_TIME)
            {
                _eState = eStatePogobot.eStateJump;
                // Setting the flag makes updateStateJump run its setup on the next frame.
                _bPreState = true;
            }
        }

        public void updateStateJump()
        {
            if (_bPreState)
            {
                _iAccelerationStartTime = Clock.instance.millisecs;
                _v2StartPositionJump = _v2Position;
                _bPreState = false;

                Vector2 position = World.Instance.PlayerPosition - Position;

                // Faces right (+1) when the player is to the right, otherwise left (-1), including
                // when both share the same X.
                _iDirection = position.X > 0 ? 1 : -1;


                _iCurrentSideSpeed = _iDirection;

                _iTarget = (int)World.Instance.PlayerPosition.X;

                double dRandSpeed = _rGen.NextDouble();

                // Adds 0 to 3 extra pixels in the facing direction: NextDouble is below 1, so
                // dRandSpeed*4 is below 4 and the int cast truncates toward zero. Example: facing
                // left with 0.6 gives (int)(-2.4) = -2, so the side speed becomes -3 px per frame.
                _iCurrentSideSpeed += (int)(dRandSpeed * _iDirection * 4);

            }

            // Milliseconds since the jump began; the vertical speed comes from this, while the
            // side speed stays constant for the whole jump.
            _iCurrentAccelerationTime = Clock.instance.millisecs - _iAccelerationStartTime;

            // compute acceleration
            float fRemainingTime = ACCELERATION_TIME - _iCurrentAccelerationTime; 
            // Upward speed shrinks linearly from 4 px per frame to 0 over the rise. At 250 ms it
            // is -3.
            float accelerationProgression = fRemainingTime / ACCELERATION_TIME;
            float accelerationSpeed = -UP_AND_DOWN_SPEED * accelerationProgression;

            // stop acceleration 'animation'
            if (_iCurrentAccelerationTime > ACCELERATION_TIME)
            {
                // Past one second the upward speed would turn downward, so control passes to the
                // fall state, which keeps the same side speed.
                _eState = eStatePogobot.eStateFall;
                _bPreState = true;
            }
            else
            {
                Vector2 step = new Vector2(_iCurrentSideSpeed, accelerationSpeed);

                _v2Position += step;
                _shape._v2position = _v2Position;

                // Platform overlap is resolved by moving the entity by the returned Overlap; the
                // shape is repositioned from _v2Position at the next step.
                CollisionResult result = Physics.Physics.Instance.checkAllRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);

                if (result != null)
                    _v2Position += result.Overlap;
            }
        }
        public void updateStateFall()
        {
            if (_bPreState)
            {
                // Fall time restarts at zero on entry, so the descent begins slowly whether it
                // follows a jump or an activation.
                _iAccelerationStartTime = Clock.instance.millisecs;
                _v2StartPositionFall = Position;
                _bPreState = false;
            }

            _iCurrentAccelerationTime = Clock.instance.millisecs - _iAccelerationStartTime;

            // compute acceleration
            float time = _iCurrentAccelerationTime / 1000.0f;
            // Downward speed grows by 4 px per frame for every elapsed second with no cap: at 500
            // ms it is 2 px per frame, at 1500 ms it is 6.
            float accelarationSpeed = UP_AND_DOWN_SPEED * time;

            // Side speed carries over from the last jump; on the first fall after construction it
            // is still 0, so the enemy drops straight down.
            Vector2 step = new Vector2(_iCurrentSideSpeed, accelarationSpeed);

            _v2Position += step;
            _shape._v2position = _v2Position;

            CollisionResult overlap = Physics.Physics.Instance.checkAllRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);

            if (overlap == null)
                return;

            _v2Position  += overlap.Overlap;

            // stop acceleration 'animation'
            if (overlap.Overlap.Y < 0)
            {
                // Only an upward push (negative Y overlap) counts as landing on top of a platform;
                // a sideways push leaves it falling.
                _eState = eStatePogobot.eStateGround;
                _bPreState = true;
            }
        }
        #endregion

        #region render
        public override void render()
        {
            SpriteEffects flip = SpriteEffects.None;

            // Flipped when facing right (+1); the direction is the one chosen at the last jump.
            if (_iDirection == 1)
                flip = SpriteEffects.FlipHorizontally;

            switch(_eState)
            {
                case eStatePogobot.eStateGround:
                    Visu.Instance.displaySprite(_iIdTextureGround, _iIdSpriteGround, ScreenPosition, flip);
                    break;
                case eStatePogobot.eStateFall:
                    Visu.Instance.displaySprite(_iIdTextureJump, _iIdSpriteJump, ScreenPosition, flip);
                    break;
                case eStatePogobot.eStateJump:
                    Visu.Instance.displaySprite(_iIdTextureJump, _iIdSpriteJump, ScreenPosition, flip);
                    break;
            }
            
            // collision
            Vector2[] collisionRect = _shape.getOrientedBoundingBox();

            // Draws the collision box outline: each of the four corners is shifted from world to
            // screen space by subtracting the camera position.
            for (int i = 0; i < 4; ++i)
            {
                collisionRect[i] -= World.Instance.CameraPosition;
            }

            Visu.Instance.displayPolygon(collisionRect);
        }
        #endregion

        public override void die()
        {
           _shape._bCollisionEnable = false;
           _bActive = false;

           // Collision is disabled and the entity deactivated before the explosion starts at the
           // sprite centre; no base die is called here.
           ExplosionManager.Instance.activate(_iAnimationExplosionID, _v2Position + _v2ExplosionOffset);
        }
        #endregion
    }
}
