/*
 * Drives an enemy that hops toward the player in a loop of fall, ground and jump states. activate
 * places it and always starts it falling; each update runs the current state's method and then
 * hurts the player on any contact with the player group. _bPreState marks the first update after a
 * state change, when the state records its start time and starting values. Falling speeds up until
 * a platform pushes it toward negative Y, which lands it; it waits ACCELERATION_TIME on the
 * ground, then rises for the same time with a randomised side speed toward the player before
 * falling again. die disables the shape and starts an explosion offset by half the ground sprite's
 * size.
 */
using System;

namespace GE.World.Entities
{
    class PogobotEntity : EnemyEntity
    {
        private enum eStatePogobot
        {
            eStateJump,
            eStateFall,
            eStateGround,
            eStateCount
        }

        #region constant

        private const int SIDE_SPEED = 1;
        /// <summary>
        /// Top vertical speed in units per update: a jump starts rising at 4, and the fall speed
        /// reaches 4 after one second.
        /// </summary>
        private const int UP_AND_DOWN_SPEED = 4;
        /// <summary>
        /// Milliseconds spent waiting on the ground and also the length of the rise.
        /// </summary>
        private const int ACCELERATION_TIME = 1000;

        #endregion

        #region Attributes

        private eStatePogobot _eState;

        //	Visual
        private int _iIdTextureGround;
        private int _iIdSpriteGround;
        private int _iIdTextureJump;
        private int _iIdSpriteJump;
        //	---------
        private bool _bPreState;
        //	Pos
        private Microsoft.Xna.Framework.Vector2 _v2StartPositionJump;
        private Microsoft.Xna.Framework.Vector2 _v2StartPositionFall;
        //	Ground
        private int _iStartTimeGround;
        //	JUMP
        private int _iCurrentAccelerationTime;
        private int _iAccelerationStartTime;
        private int _iDirection;
        /// <summary>
        /// Set at jump start and reused unchanged while falling, so the pogobot keeps drifting
        /// sideways during the fall as well.
        /// </summary>
        private int _iCurrentSideSpeed;

        private int _iTarget;

        private int _iAnimationExplosionID;

        private Microsoft.Xna.Framework.Vector2 _v2ExplosionOffset;

        /// <summary>
        /// Created in init, so init must run before the first jump, which calls NextDouble on it.
        /// </summary>
        private System.Random _rGen;

        #endregion

        #region Properties
        #endregion

        #region Constructor & Destructor

        public PogobotEntity():base()
        {
            _iIdTextureGround = -1;
            _iIdSpriteGround = -1;
            _iIdTextureJump = -1;
            _iIdSpriteJump = -1;

            // The shape starts as 0 by 0 and disabled; init resizes it to the ground sprite and
            // activate enables it.
            _shape = GE.Physics.Physics.Instance.createDynamicRectangle(0,
                                                                        0,
                                                                        Microsoft.Xna.Framework.Vector2.Zero,
                                                                        this);
            _shape._bCollisionEnable = false;
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;
            _bPreState = true;
            _side = eSide.eSideEnemy;

            _rGen = null;
        }

        #endregion

        #region Methods

        public override void init()
        {
            _iAnimationExplosionID = GE.Visualisation.Visu.Instance.getAnimationID("Little_Explosion");

            _iIdTextureGround = GE.Visualisation.Visu.Instance.loadTilset("enemysheet.xml");
            _iIdTextureJump = _iIdTextureGround;
            _iIdSpriteGround = GE.Visualisation.Visu.Instance.getSpriteId(_iIdTextureGround, "enemy_jellyfish_ground");
            _iIdSpriteJump = GE.Visualisation.Visu.Instance.getSpriteId(_iIdTextureJump, "enemy_jellyfish_jump");

            int iWidth = GE.Visualisation.Visu.Instance.getSpriteWidth(_iIdTextureGround, _iIdSpriteGround);
            int iHeight = GE.Visualisation.Visu.Instance.getSpriteHeight(_iIdTextureGround, _iIdSpriteGround);
            // Half the ground sprite's size, added to the position by die to place the explosion.
            _v2ExplosionOffset = new Microsoft.Xna.Framework.Vector2(iWidth / 2,
                                                                      iHeight / 2);

            _shape.resize(GE.Visualisation.Visu.Instance.getSpriteWidth(_iIdTextureGround, _iIdSpriteGround),
                          GE.Visualisation.Visu.Instance.getSpriteHeight(_iIdTextureGround, _iIdSpriteGround));
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            _entityType = eEntityType.eEntityEnemy;

            // Seeded from clock milliseconds, so two pogobots initialised in the same millisecond
            // draw the same random sequence.
            _rGen = new System.Random(TimeClock.Clock.instance.millisecs);

            base.init();
        }

        public void activate(Microsoft.Xna.Framework.Vector2 position)
        {
            // The pogobot always enters in the fall state, from its entry block, and keeps the
            // last side speed, which is zero for a fresh instance.
            _eState = eStatePogobot.eStateFall;
            _bPreState = true;
            _shape._bCollisionEnable = true;

            _v2Position = position;
            // Entity and shape positions are both set so the first collision check uses the spawn
            // point.
            _shape._v2position = position;

            base.activate();
        }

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

            // Contact with the player group hurts the player on every update while it persists.
            // This class adds no cooldown.
            GE.Physics.CollisionResult result = GE.Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape,
                                                                                                            (int)ePhysicGroup.ePhysicPlayer);
            // Checked after the state update, so it uses the position just computed; in the ground
            // state the shape does not move.
            if (result != null)
            {
                World.Instance.PlayerEntity.hurt(_iDamages);
            }
        }

        public void updateStateGround()
        {

            // The landing time is recorded only on the first ground update after landing.
            if (_bPreState)
            {
                _iStartTimeGround = TimeClock.Clock.instance.millisecs;
                _bPreState = false;
            }

            // Example: landing at 5000 ms means the jump starts on the first update at or after
            // 6000 ms.
            if (TimeClock.Clock.instance.millisecs >= _iStartTimeGround + ACCELERATION_TIME)
            {
                _eState = eStatePogobot.eStateJump;
                _bPreState = true;
            }
        }

        public void updateStateJump()
        {

            //	Init the attribute
            if (_bPreState)
            {
                _iAccelerationStartTime = TimeClock.Clock.instance.millisecs;
                _v2StartPositionJump = _v2Position;
                _bPreState = false;

                // Direction and side speed are fixed once at jump start; player movement during
                // the jump does not steer it.
                Microsoft.Xna.Framework.Vector2 v2DiffPos = World.Instance.PlayerPosition - this.Position;

                // A player at the same X or to the left gives -1.
                _iDirection = v2DiffPos.X > 0 ? 1 : -1;
                _iCurrentSideSpeed = _iDirection;
                _iTarget = (int)World.Instance.PlayerPosition.X;

                double dRandSpeed = _rGen.NextDouble();

                // NextDouble is in [0, 1), so the added part truncates to 0 through 3 in the
                // chosen direction, giving a side speed of 1 to 4 units per update. Example:
                // direction -1 and a draw of 0.8 give (int)(-3.2) = -3, so the side speed is -4.
                _iCurrentSideSpeed += (int)(dRandSpeed * _iDirection * 4);
            }

            _iCurrentAccelerationTime = TimeClock.Clock.instance.millisecs - _iAccelerationStartTime;

            //	acceleration
            float fTimeValue = ACCELERATION_TIME - _iCurrentAccelerationTime;
            // Example: at 250 ms fTimeValue is 750, fSpeed 0.75 and the vertical speed -3; at 1000
            // ms it reaches 0, so the rise slows linearly to a stop.
            float fSpeed = fTimeValue / ACCELERATION_TIME;
            float fUpSpeed = -UP_AND_DOWN_SPEED * fSpeed;

            // The switch happens only once elapsed time exceeds 1000 ms, and that update does not
            // move the pogobot.
            if (_iCurrentAccelerationTime > ACCELERATION_TIME)
            {
                _eState = eStatePogobot.eStateFall;
                _bPreState = true;
            }
            else
            {
                //	Pos
                Microsoft.Xna.Framework.Vector2 v2MoveSpeed = new Microsoft.Xna.Framework.Vector2(_iCurrentSideSpeed, fUpSpeed);
                _v2Position += v2MoveSpeed;

                _shape._v2position = _v2Position;
                GE.Physics.CollisionResult result = GE.Physics.Physics.Instance.checkAllRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);
                // Collisions with platforms only push the pogobot out, so hitting a ceiling does not
                // end the jump.
                if (result != null)
                    _v2Position += result.Overlap;

            }
        }

        public void updateStateFall()
        {

            if (_bPreState)
            {
                _iAccelerationStartTime = TimeClock.Clock.instance.millisecs;
                _v2StartPositionFall = this.Position;
                _bPreState = false;
            }

            _iCurrentAccelerationTime = TimeClock.Clock.instance.millisecs - _iAccelerationStartTime;

            // Fall speed grows with no cap: 1 unit per update at 250 ms, 4 after one second, 8
            // after two.
            float fTimeValue = _iCurrentAccelerationTime;
            float fSpeed = fTimeValue / 1000.0f;
            float fUpSpeed = UP_AND_DOWN_SPEED * fSpeed;

            {
                //	Pos
                Microsoft.Xna.Framework.Vector2 v2MoveSpeed = new Microsoft.Xna.Framework.Vector2(_iCurrentSideSpeed, fUpSpeed);
                _v2Position += v2MoveSpeed;

                _shape._v2position = _v2Position;
                GE.Physics.CollisionResult result = GE.Physics.Physics.Instance.checkAllRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);
                // No platform contact this update means it keeps falling.
                if (result == null)
                    return;

                _v2Position += result.Overlap;

                // Only a push toward negative Y, out of a platform below, counts as landing; a
                // sideways or downward push leaves it falling.
                if (result.Overlap.Y < 0)
                {
                    _eState = eStatePogobot.eStateGround;
                    _bPreState = true;
                }
            }
        }

        public override void render()
        {
            // Fall and jump share the jump sprite; only the ground state shows the ground sprite.
            switch (_eState)
            {
                case eStatePogobot.eStateGround:
                    GE.Visualisation.Visu.Instance.displaySprite(_iIdTextureGround,
                                                                _iIdSpriteGround,
                                                                ScreenPosition);
                    break;
                case eStatePogobot.eStateFall:
                    GE.Visualisation.Visu.Instance.displaySprite(_iIdTextureJump,
                                                              _iIdSpriteJump,
                                                              ScreenPosition);
                    break;
                case eStatePogobot.eStateJump:
                    GE.Visualisation.Visu.Instance.displaySprite(_iIdTextureJump,
                                                                  _iIdSpriteJump,
                                                                  ScreenPosition);
                    break;
            }
        }

        public override void die()
        {
            _shape._bCollisionEnable = false;
            _bActive = false;

            // The explosion is placed at the position plus half the ground sprite's size.
            GE.Manager.ExplosionManager.Instance.activate(_iAnimationExplosionID, _v2Position + _v2ExplosionOffset);
        }
        #endregion

    }


}
