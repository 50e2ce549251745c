/*
 * Runs a boss that sleeps until the player enters its trigger rectangle, then loops between a
 * one-second wind-up and one of four moves picked at random: throwing a bomb at the player,
 * jumping onto the player, or jumping a fixed distance toward or away from them. Every state
 * change goes through changeInnerState, which sets _bPreState so the next handler records its
 * birth time and start values on its first call. The three jump states share jump(), which traces
 * a half-sine arc over STATE_JUMP_LIFETIME. Each frame also re-aims the facing direction at the
 * player and applies contact damage, and death ends the game.
 */
using System;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GE.Visualisation;
using GE.Manager;
using GE.Physics;
using GE.Physics.Shapes;
using GE.TimeClock;

namespace GE.World.Entities
{
    internal class BombmanEntity : WorldEntity
    {
        #region inner types

        enum eState
        {
            eStatePrepareAttack,
            eStateAttack,
            eStateJumpOnPlayer,
            eStateJumpBackward,
            eStateJumpForward,
            eStateAsleep,
            eStateCount
        }
        #endregion

        #region consts

        /// <summary>
        /// Length of the wind-up pause in milliseconds before the next move is drawn.
        /// </summary>
        private const int STATE_PREPAREATTACK_LIFETIME = 1000;

        /// <summary>
        /// This is the peak jump height in pixels.
        /// </summary>
        private const int JUMP_HEIGHT= 100;
        private const int STATE_JUMP_LIFETIME = 1000; 
        /// <summary>
        /// Horizontal distance in pixels covered by a forward or backward jump over its one-second
        /// lifetime.
        /// </summary>
        private const float JUMP_DISTANCE = 200.0f;

        #endregion

        #region members

        /// <summary>
        /// Region the player must touch to wake the boss; replaced whenever the Trigger property is
        /// set.
        /// </summary>
        StaticShapeRectangle _triggerShape;

        eState _innerState;
        int _iTotalHealth;

        // sprite
        int _iIdTexture;
        int _iIdSpriteAttack;
        int _iIdPrepareAttack;

        // jump sprite
        int _iIdJumpForward;
        int _iIdJumpBackward;

        // collision
        DynamicShapeRectangle _shape;

        // informations
        int _iDirection;

        /// <summary>
        /// True right after changeInnerState; the current handler runs its entry setup once and
        /// clears it.
        /// </summary>
        bool _bPreState;

        /// <summary>
        /// Start time of each state in milliseconds, indexed by the state's enum value.
        /// </summary>
        int[] _iStateBirthTime;

        System.Random _randomGenerator; 

        Vector2 _v2PlayerPosition;

        Vector2 _v2StartPosition;
        /// <summary>
        /// Player X minus own X, refreshed every frame by updateDirection; the jump-on-player state
        /// uses it as its jump distance.
        /// </summary>
        float _fDistanceWithPlayer;
        float _fJumpDistance;
        /// <summary>
        /// Clock time of the previous jump() call, or -1 when no call has been made since the last
        /// state change.
        /// </summary>
        int _iLastCallJump;

        // attacking stuff
        BombmanBombEntity _bomb;

        // positionning sprites
        Vector2 _v2PositionOffsetAttackLeft;
        Vector2 _v2PositionOffsetAttackRight;
        /// <summary>
        /// Added to the boss position when spawning a bomb while facing right.
        /// </summary>
        Vector2 _v2OffsetSpawnPositionBomb;

        // attacking values
        int _iBombDamages;

        int _iIdExplositionAnimation;

        #endregion

        #region properties
        public int BombDamages
        {
            set
            {
                _iBombDamages = value;
            }
        }
        /// <summary>
        /// Builds a static rectangle at the given X and Y with the given size, owned by this
        /// entity.
        /// </summary>
        public Rectangle Trigger
        {
            set
            {
                _triggerShape = new StaticShapeRectangle(value.Width, value.Height, Vector2.Zero, new Vector2(value.X, value.Y), 0, this);
            }
        }

        /// <summary>
        /// Copied into the hit points on every activate and drawn as the life bar's maximum.
        /// </summary>
        public int TotalHealth
        {
            set 
            {
                _iTotalHealth = value;
            }
        }
        #endregion

        #region methods

        #region constructor / destructor
        public BombmanEntity()
        {
            _innerState = eState.eStateAsleep;
            _iIdTexture = -1;
            _iIdSpriteAttack = -1;
            _iIdPrepareAttack = -1;
            _iIdJumpForward = -1;
            _iIdJumpBackward = -1;
            _iDirection = -1;
            // One slot per state, sized by the eStateCount sentinel.
            _iStateBirthTime = new int[(int)eState.eStateCount];

            _randomGenerator = new System.Random(Clock.instance.millisecs);

            _v2PositionOffsetAttackLeft = new Vector2(-8.0f, 12.0f);
            _v2PositionOffsetAttackRight = new Vector2(0.0f, 12.0f);
            _v2OffsetSpawnPositionBomb = new Vector2(35.0f, 0.0f);

            _iBombDamages = 0;

            // A single bomb is created here and reused by every attack.
            _bomb = World.Instance.createBomb();

            // Zero-size placeholder with no owner until the Trigger property is set.
            _triggerShape = new StaticShapeRectangle(0, 0, Vector2.Zero, Vector2.Zero, 0, null);
        }
        #endregion

        #region init

        public override void init()
        {
            _iIdTexture = Visu.Instance.loadTilset("bombmansheet.xml");
            _iIdPrepareAttack = Visu.Instance.getSpriteId(_iIdTexture, "bombman_3");
            _iIdSpriteAttack = Visu.Instance.getSpriteId(_iIdTexture, "bombman_4");
            
            _iIdJumpForward = Visu.Instance.getSpriteId(_iIdTexture, "bombman_5");
            _iIdJumpBackward = Visu.Instance.getSpriteId(_iIdTexture, "bombman_7");
            _iIdExplositionAnimation = Visu.Instance.getAnimationID("Big_Explosion");

            // Collision width is the attack sprite's width less 40 pixels, and the box is created
            // with an offset of 15 pixels to the left.
            int iWidth = Visu.Instance.getSpriteWidth(_iIdTexture, _iIdSpriteAttack) - 40;
            int iHeight = Visu.Instance.getSpriteHeight(_iIdTexture, _iIdSpriteAttack);

            _shape = Physics.Physics.Instance.createDynamicRectangle(iWidth, iHeight, Vector2.UnitX * -15, this);
            _shape._bCollisionEnable = false;
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            _side = eSide.eSideEnemy;
        }
        #endregion

        #region public
        public override void activate()
        {
            _bActive = true;

            _shape._bCollisionEnable = true;
            _shape._v2position = Position;

            changeInnerState(eState.eStateAsleep);

            _iLastCallJump = -1;

            // Faces left when the player is to the left or at the same X.
            if ((World.Instance.PlayerPosition - Position).X <= 0)
                _iDirection = -1;
            else
                _iDirection = 1;

            // Health refills to TotalHealth on each activation.
            _iHealthPoint = _iTotalHealth;
        }

        private void changeInnerState(eState newState)
        {
            _innerState = newState;
            _bPreState = true;
            // Reset so that jump() does not measure its first frame's movement from a time in the
            // previous state.
            _iLastCallJump = -1;

            // Writes the new state's name to the debug output.
            Debug.WriteLine(newState.ToString());
        }
        #endregion

        #region update
        public override void update()
        {
            _v2PreviousPosition = _v2Position;

            // Direction is re-aimed at the player every frame, even mid-jump, which changes the
            // sprite flip and the side the bomb spawns on.
            updateDirection();

            switch (_innerState)
            {
                case eState.eStateAttack:
                    updateStateAttack();
                    break;
                case eState.eStateJumpBackward:
                    updateStateJumpBackward();
                    break;
                case eState.eStateJumpForward:
                    updateStateJumpForward();
                    break;
                case eState.eStateJumpOnPlayer:
                    updateStateJumpOnPlayer();
                    break;
                case eState.eStatePrepareAttack:
                    updateStatePrepareAttack();
                    break;
                case eState.eStateAsleep:
                    updateStateAsleep();
                    break;

            }

            updatePlayerCollision();
        }

        void updateStateAsleep()
        {
            CollisionResult result = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_triggerShape, (int)ePhysicGroup.ePhysicPlayer);

            if (result != null)
            {
                // Once the player touches the trigger, EnemyManager.Instance.deactivate() is
                // called and the wind-up begins; nothing in this class puts the boss back to sleep
                // except activate.
                EnemyManager.Instance.deactivate();
                changeInnerState(eState.eStatePrepareAttack);
            }
        }
        void updateStateAttack()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iStateBirthTime[(int)_innerState] = Clock.instance.millisecs;

                // The bomb spawns at the boss position when facing left, or 35 px to the right of
                // it when facing right.
                if (_iDirection == -1)
                    _bomb.Position = this.Position;
                else
                    _bomb.Position = this.Position + _v2OffsetSpawnPositionBomb;

                // The target is the player's position at the moment of the throw.
                _bomb.Target = World.Instance.PlayerPosition;
                _bomb.Damages = _iBombDamages;
                _bomb.activate();
            }

            // The attack state lasts as long as the bomb stays active, then returns to the
            // wind-up.
            if (_bomb.Active)
                return;

            changeInnerState(eState.eStatePrepareAttack);
        }
        void updateStateJumpBackward()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iStateBirthTime[(int)_innerState] = Clock.instance.millisecs;
                _v2StartPosition = this.Position;
                // Backward means away from the player: +200 px when facing left, -200 when facing
                // right.
                _fJumpDistance = +JUMP_DISTANCE;

                if (_iDirection == 1)
                    _fJumpDistance = -JUMP_DISTANCE;
            }

            bool result = jump(_fJumpDistance, _v2StartPosition, _iStateBirthTime[(int)_innerState], STATE_JUMP_LIFETIME);
            // The shape follows the new position before the platform check, so the overlap is
            // measured where the boss now is.
            _shape._v2position = Position;

            if (result)
            {
                changeInnerState(eState.eStatePrepareAttack);
            }
            else
            {
                // While still in the air, any platform overlap pushes the boss out and the shape
                // is moved with it.
                CollisionResult overlap = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);

                if (overlap != null)
                {
                    Position += overlap.Overlap;
                    _shape._v2position = Position;
                }
            }
        }
        void updateStateJumpForward()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iStateBirthTime[(int)_innerState] = Clock.instance.millisecs;
                _v2StartPosition = this.Position;
                // Forward means toward the player: -200 px when facing left, +200 when facing
                // right.
                _fJumpDistance = +JUMP_DISTANCE; 

                if (_iDirection == -1)
                    _fJumpDistance = -JUMP_DISTANCE;
            }

            bool result = jump(_fJumpDistance, _v2StartPosition, _iStateBirthTime[(int)_innerState], STATE_JUMP_LIFETIME);
            _shape._v2position = Position;
            if (result)
            {
                changeInnerState(eState.eStatePrepareAttack);
            }
            else
            {
                CollisionResult overlap = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);

                if (overlap != null)
                {
                    Position += overlap.Overlap;
                    _shape._v2position = Position;
                }
            }
        }
        void updateStateJumpOnPlayer()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iStateBirthTime[(int)_innerState] = Clock.instance.millisecs;
                _v2PlayerPosition = World.Instance.PlayerPosition;
                _v2StartPosition = this.Position;
                // The distance is the X gap to the player at the start, so the jump aims at where
                // the player stood then, even if the player moves.
                _fJumpDistance = _fDistanceWithPlayer;
            }

            bool result = jump(_fJumpDistance, _v2StartPosition, _iStateBirthTime[(int)_innerState], STATE_JUMP_LIFETIME);
            _shape._v2position = Position;
            if (result)
            {
                changeInnerState(eState.eStatePrepareAttack);
            }
            else
            {
                CollisionResult overlap = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlatform);

                if (overlap != null)
                {
                    Position += overlap.Overlap;
                    _shape._v2position = Position;
                }
            }
        }
        void updateStatePrepareAttack()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iStateBirthTime[(int)_innerState] = Clock.instance.millisecs;
            }

            // wait until the time to prepare the attack is over
            if (Clock.instance.millisecs <= _iStateBirthTime[(int)_innerState] + STATE_PREPAREATTACK_LIFETIME)
                return;

            // Next(100) yields 0 to 99: 0–70 attacks (71%), 71–80 jumps on the player, 81–90 jumps
            // forward (10% each) and 91–99 jumps backward (9%), so every value leads to a move.
            int iGeneratedValue = _randomGenerator.Next(100);

            if (iGeneratedValue <= 70)
                changeInnerState(eState.eStateAttack);
            else if (iGeneratedValue <= 80)
                changeInnerState(eState.eStateJumpOnPlayer);
            else if (iGeneratedValue <= 90)
                changeInnerState(eState.eStateJumpForward);
            else if (iGeneratedValue <= 99)
                changeInnerState(eState.eStateJumpBackward);
        }
        #endregion

        #region render
        public override void render()
        {
            Vector2 offset = _v2PositionOffsetAttackLeft;
            SpriteEffects flip = SpriteEffects.None;

            // Facing right flips the sprite and uses the right-side offset, which is applied only
            // to the attack sprite.
            if (_iDirection == 1)
            {
                flip = SpriteEffects.FlipHorizontally;
                offset = _v2PositionOffsetAttackRight;
            }
            
            switch(_innerState)
            {
                case eState.eStateAttack:
                    Visu.Instance.displaySprite(_iIdTexture, _iIdSpriteAttack, ScreenPosition + offset, flip);
                    break;
                case eState.eStateJumpBackward:
                    Visu.Instance.displaySprite(_iIdTexture, _iIdJumpBackward, ScreenPosition, flip);
                    break;
                case eState.eStateJumpForward:
                    Visu.Instance.displaySprite(_iIdTexture, _iIdJumpForward, ScreenPosition, flip);
                    break;
                case eState.eStateJumpOnPlayer:
                    Visu.Instance.displaySprite(_iIdTexture, _iIdJumpForward, ScreenPosition, flip);
                    break;
                case eState.eStatePrepareAttack:
                    Visu.Instance.displaySprite(_iIdTexture, _iIdPrepareAttack, ScreenPosition, flip);
                    break;
            }

            // No sprite and no life bar are drawn while asleep.
            if (_innerState != eState.eStateAsleep)
                Gui.Hud.HeadUpDisplay.Instance.renderBossLifeBar(_iTotalHealth, _iHealthPoint);

            // collision
            Vector2[] collisionRect = _shape.getOrientedBoundingBox();

            // Collision box outline, shifted from world to screen space by the camera position.
            for (int i = 0; i < 4; ++i)
            {
                collisionRect[i] -= World.Instance.CameraPosition;
            }

            Visu.Instance.displayPolygon(collisionRect);
        }



        bool jump(float distance, Vector2 startPosition, int startTime, int lifeTime)
        {
            // On the first call after a state change, starting from the current time makes the
            // first frame's horizontal step zero.
            if (_iLastCallJump == -1)
                _iLastCallJump = Clock.instance.millisecs;

            // get elpased time
            float fElapsedTime = Clock.instance.millisecs - startTime;
            float fUpdateTime = Clock.instance.millisecs - _iLastCallJump;

            // Landing check: once Y has passed the start height (greater Y), the boss is snapped
            // back to it and the jump reports done without moving this frame.
            if (_v2Position.Y > startPosition.Y)
            {
                _v2Position.Y = startPosition.Y;
                _iLastCallJump = Clock.instance.millisecs;
                return true;
            }

            // update position
            float fProgression = fElapsedTime / lifeTime;
            float angle = (float)Math.PI * fProgression;

            // Height follows a half sine over the lifetime, peaking at JUMP_HEIGHT. Example: at
            // 500 of 1000 ms the angle is pi/2 and Y is 100 above the start; after 1000 ms the
            // sine turns negative, Y passes the start and the next call ends the jump.
            _v2Position.Y = _v2StartPosition.Y - (float)Math.Sin(angle) * JUMP_HEIGHT;

            float step = distance / lifeTime;
            // Horizontal speed is distance/lifeTime per millisecond, scaled by the time since the
            // previous call, so the full distance is covered over the lifetime at any frame rate.
            // Example: 200/1000 = 0.2 px/ms, so a 16 ms frame moves 3.2 px.
            _v2Position.X += step * fUpdateTime;

            _iLastCallJump = Clock.instance.millisecs;
            return false;
        }

        private void updateDirection()
        {
            _fDistanceWithPlayer = World.Instance.PlayerPosition.X - this.Position.X;

            // A zero or positive distance faces right, whereas activate faces left at zero.
            if (_fDistanceWithPlayer < 0)
                _iDirection = -1;
            else
                _iDirection = 1;
        }

        private void updatePlayerCollision()
        {
            // manage player collision
            CollisionResult result = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlayer);

            if (result == null)
                return;

            // Contact damage uses Damages and is applied on every overlapping frame.
            World.Instance.PlayerEntity.hurt(Damages);
        }
        #endregion

        public override void die()
        {
            ExplosionManager.Instance.activate(_iIdExplositionAnimation, Position);
            _shape._bCollisionEnable = false;
            base.die();

            // The boss's death ends the game through World.gameOver after the base die has run.
            World.Instance.gameOver();
        }
        #endregion
    }
}
