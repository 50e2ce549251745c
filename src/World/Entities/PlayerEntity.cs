/*
 * Runs the player character as a per-frame state machine. update() first saves the start position,
 * advances the post-hurt blink, reads input messages into pressed and released flags, and applies
 * gravity to states in a bitmask group. It then calls the one updateState method that matches the
 * current ePlayerState. Each state method moves the player through setPosition, resolves overlaps
 * with platforms, enemies or ladders, and picks the next state with changePlayerState.
 * _bAnimationOver is written only by render(), so each state method sees whether the animation
 * drawn by the latest render reached its end. init() must run before update or render because it
 * loads the animation ids, the durations and the physics shape.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GE.Physics;
using GE.Visualisation;
using GE.Physics.Shapes;
using GE.TimeClock;
using GE.Message;
using GE.Input;
using GE.World.Entities;

namespace GE.World.Entities
{
    /// <summary>
    /// Player world entity whose behaviour is split between update, which changes state and
    /// position, and render, which plays the animation for the current state and reports when it
    /// ends.
    /// </summary>
    class PlayerEntity : WorldEntity
    {
        /// <summary>
        /// Time in milliseconds that the Dead state lasts before updateStateDead returns to the
        /// main menu: 3000 ms is three seconds after entering Dead.
        /// </summary>
        private const int LIFETIME_STATE_DEAD = 3000;
        /// <summary>
        /// Group mask passed as a raw int to the platform collision checks in the jump, fall, dash,
        /// run and wall-jump states; updateGravity and the wall states use
        /// ePhysicGroup.ePhysicPlatform instead.
        /// </summary>
        private const int PHYSIC_GROUP_PLATFORM = 16777163;
        /// <summary>
        /// Bitmask ANDed with _playerState in updateGravity; a state gets the per-update gravity
        /// push and ground test only if its flag bit is set in this value.
        /// </summary>
        private const int STATE_GROUP_GRAVITY = 14683251;
        /// <summary>
        /// Facing sign; cast to int, it multiplies the bullet velocity in shoot, so left gives -1
        /// and right gives +1.
        /// </summary>
        private enum ePlayerDirection
        {
            eDirectionLeft = -1,
            eDirectionRight = 1
        };
        /// <summary>
        /// Each state is a distinct power of two, so a set of states can be tested as a bitmask, as
        /// updateGravity does, while update's switch still matches single values.
        /// </summary>
        private enum ePlayerState
        {
            Idle = 1,
            Run = 2,
            Jump = 4,
            Fall = 8,
            StartDash = 16,
            Dash = 32,
            StopDash = 64,
            WallLanding= 128,
            WallSliding = 256,
            WallJump = 512,
            IdleShoot = 1024,
            RunShoot = 2048,
            JumpShoot = 4096,
            FallShoot = 8192,
            WallShoot = 16384,
            Climb = 32768,
            Hurt = 65536,
            StartMission = 131072,
            Dead = 262144,
            GameOver = 524288,
            Teleport = 1048576,
            StateCount= 1048577
        };

        /// <summary>
        /// Slots of _iAnimationId filled in init; the "Right" animations are drawn flipped
        /// horizontally when the player faces left.
        /// </summary>
        private enum eAnimationIndex
        {
            eAnimIDRunRight = 0,
            eAnimIDIdleRight = 1,
            eAnimIDJumpRight = 2,
            eAnimIDFallRight = 3,
            eAnimIDStartDashRight = 4,
            eAnimIDDashRight = 5,
            eAnimIDStopDashRight = 6,
            eAnimIDWallLandRight = 7,
            eAnimIDWallLoopRight = 8,
            eAnimIDWallJumpRight = 9,
            eAnimIDIdleShootRight = 10,
            eAnimIDJumpOrFallShootRight = 11,
            eAnimIDWallShootRight = 12,
            eAnimIDClimb = 13,
            eAnimIDHurtRight = 14,
            eAnimIdMissionStart = 15,
            eAnimIdMissionFailed = 16,
            eAnimIdGameOver = 17,
            eAnimIdTeleportRight = 18,
            eAnimCount = 19
        };
        /// <summary>
        /// Animation ids resolved by name in init, indexed by casting eAnimationIndex to int.
        /// </summary>
        private int[] _iAnimationId;
        /// <summary>
        /// Index of the run-shoot animation to play: updateStateRun seeds it from the current run
        /// frame, updateStateIdleShoot sets it to 0, and each chained shot in updateStateRunShoot
        /// advances it by 3 modulo 10.
        /// </summary>
        private struct structStateRunShoot
        {
            public int _iFrameStart;
        };
        /// <summary>
        /// Ladder being climbed plus the climb direction flags; render uses the flags to choose a
        /// forward, reversed or frozen climb animation.
        /// </summary>
        private structStateClimb _structClimb = new structStateClimb();
        private structStateRunShoot _structRunShoot = new structStateRunShoot();
        /// <summary>
        /// Ten run-shoot animations, one for each starting frame of the run cycle; indexes must
        /// stay within 0 to 9, which the modulo 10 in updateStateRunShoot keeps.
        /// </summary>
        private int[] _iRunShootAnimationID;
        /// <summary>
        /// Set when Shoot is freshly pressed during a shoot state; when that state ends it chains
        /// into another shoot state (which fires again on entry) instead of the plain state.
        /// </summary>
        private bool _bShootAgain;
        private struct structStateClimb
        {
            public bool _bClimbUp;
            public bool _bClimbDown;
            public bool _bClimbIdle;
            public LadderEntity _entityLadder;
            /// <summary>
            /// Each of the three setters leaves exactly one of the climb flags true.
            /// </summary>
            public void setClimbUp()
            {
                _bClimbDown = false;
                _bClimbIdle = false;
                _bClimbUp = true;
            }
            public void setClimbDown()
            {
                _bClimbDown = true;
                _bClimbIdle = false;
                _bClimbUp = false;
            }
            public void setClimbIdle()
            {
                _bClimbDown = false;
                _bClimbIdle = true;
                _bClimbUp = false;
            }
        }



        /// <summary>
        /// Clock time in milliseconds when the Dead state's entry block ran.
        /// </summary>
        private int _iBirthTimeState;
        /// <summary>
        /// Current state, set in the constructor and afterwards only through changePlayerState,
        /// each time to a single enum value.
        /// </summary>
        private ePlayerState _playerState;
        /// <summary>
        /// Frame index and elapsed time handed by ref to Visu's animation display, which advances
        /// them; -1 marks an animation not yet started, and render substitutes frame 0 when it
        /// needs a frame before that.
        /// </summary>
        private int _iAnimationCurrentFrame;
        private int _iAnimationCurrentTime;
        private int _iIdSpriteMissionFailed;
        private int _iIdTextureMissionFailed;
        /// <summary>
        /// Screen-space position (camera not subtracted) used for the mission start animation and
        /// the mission failed sprite; init centres it horizontally.
        /// </summary>
        private Vector2 _v2MissionAnimationPosition = new Vector2();
        private Vector2 _v2GameOverPosition;
        private int _iTotalHealth;
        /// <summary>
        /// Offset added to Position when die spawns the explosion animation.
        /// </summary>
        private Vector2 _v2AnimationExplosionOffset = new Vector2(15, 18);
        private int _iIdAnimationExplosion;
        /// <summary>
        /// Blink period during invincibility: every 100 ms the tint flips between White and
        /// Transparent.
        /// </summary>
        private int _iTimeBetweenSwapTintColor = 100;//En millisecondes
        private int _iLastTimeChangeTintColor = 0;
        private Color _tintColor = Color.White;
        /// <summary>
        /// Clock time at which the current invincibility began; -1 until the first completed Hurt
        /// state.
        /// </summary>
        private int _iLastTimeHurt = -1;//En millisecondes
        /// <summary>
        /// Invincibility lasts this many milliseconds after the Hurt animation ends.
        /// </summary>
        private int _iTimeInvicibleAfterHurt = 1000;//En millisecondes
        private bool _bInvicible=false;
        /// <summary>
        /// Physics rectangle that follows the player; every collision check reads it, so moves must
        /// go through setPosition.
        /// </summary>
        private DynamicShapeRectangle _dshPhysicShape;
        /// <summary>
        /// True right after changePlayerState; states with a one-time entry block run it and clear
        /// the flag, states without one leave it set.
        /// </summary>
        private bool _bPreState;
        /// <summary>
        /// True when the animation drawn by the last render reached its end; it is assigned only in
        /// render.
        /// </summary>
        private bool _bAnimationOver;
        // Dash
        private Vector2[] _v2DashPreviousFramePosition;
        // Jump
        private int _iJumpStartTime;
        /// <summary>
        /// Jump length in ms equals the jump animation's frame count times its offsetTime, so the
        /// upward push fades to zero over the same time the animation plays.
        /// </summary>
        private int _iJumpTime;
        // Dash
        private int _iDashStartTime;
        private int _iDashTime;
        /// <summary>
        /// Thirds of the dash time use integer division: a 500 ms dash gives 166 and 332.
        /// </summary>
        private int _iOneThirdDashTime;
        private int _iTwoThirdDashTime;
        // WallJump
        private int _iWallJumpStartTime;
        /// <summary>
        /// Wall-jump length in ms, derived from the wall-jump animation in the same way as the
        /// jump.
        /// </summary>
        private int _iWallJumpTime;
        // DashFrame
        private int _iDashCurrentFrame;
        // Player attributes
        private Vector2 _v2RunningSpeed = new Vector2(3, 0);
        /// <summary>
        /// Downward displacement in pixels per update, used by updateGravity and by the falling
        /// states.
        /// </summary>
        private Vector2 _v2FallingSpeed = new Vector2(0, 4);
        /// <summary>
        /// Upward jump push per update before scaling; updateStateJump multiplies it by the
        /// fraction of jump time still left.
        /// </summary>
        private Vector2 _v2JumpingSpeed = new Vector2(0, -5);
        /// <summary>
        /// Horizontal dash displacement per update; its length (6) is also how far each afterimage
        /// moves per update in updateStateStopDash.
        /// </summary>
        private Vector2 _v2DashingSpeed = new Vector2(6, 0);
        /// <summary>
        /// Slower descent per update while sliding down a wall.
        /// </summary>
        private Vector2 _v2WallFallingSpeed = new Vector2(0, 2);
        /// <summary>
        /// Upward wall-jump push, scaled down linearly over _iWallJumpTime in the same way as the
        /// normal jump.
        /// </summary>
        private Vector2 _v2WallJumpingUpSpeed = new Vector2(0, -7);
        /// <summary>
        /// Sideways push per update that moves the player away from the wall during a wall jump.
        /// </summary>
        private Vector2 _v2WallJumpingSideSpeed = new Vector2(1, 0);
        // Player Attributes
        private ePlayerDirection _playerDirection;
        /// <summary>
        /// Current held state of each GameAction, updated from input messages.
        /// </summary>
        private bool[] _bInputGameActionPressed;
        /// <summary>
        /// Latched true when an action is released and cleared by the state that consumes a press,
        /// so "pressed and released" means a fresh press since the last use; holding a key does not
        /// retrigger it.
        /// </summary>
        private bool[] _bInputGameActionReleased;
        private int _iIdTextureBullet;
        private int _iIdSpriteBullet;
        /// <summary>
        /// Platform entity last found under the player by gravity or by landing.
        /// </summary>
        private WorldEntity _entityGround;
        /// <summary>
        /// When true, the jump states skip their platform collision response; updateStateJump's
        /// entry block clears it.
        /// </summary>
        private bool _bIgnoreCollision;

        /// <summary>
        /// Total health value, separate from HP; it is only stored and returned here.
        /// </summary>
        public int TotalHealthPoint
        {
            get { return _iTotalHealth; }
            set { _iTotalHealth = value; }
        }

        /// <summary>
        /// Starts in StartMission facing right, with both health values at 0 and a three-slot
        /// afterimage trail for the dash.
        /// </summary>
        public PlayerEntity()
        {
            // Zone l'initialisation des structures
            _structClimb = new structStateClimb();
            _structRunShoot = new structStateRunShoot();
            // Both input arrays are sized by GameActionCount and indexed by casting the GameAction
            // value.
            _bInputGameActionPressed = new bool[(int)GameAction.GameActionCount];
            _bInputGameActionReleased = new bool[(int)GameAction.GameActionCount];

            _entityType = eEntityType.eEntityPlayer;

            _playerState = ePlayerState.StartMission;
            _playerDirection = ePlayerDirection.eDirectionRight;
            // -1 frame and time make the first render start the StartMission animation from its
            // beginning.
            _iAnimationCurrentFrame = -1;
            _iAnimationCurrentTime = -1;
            _iLastTimeHurt = -1;

            _bInvicible = false;

            _v2AnimationExplosionOffset= new Vector2(15, 18);
            _playerDirection = ePlayerDirection.eDirectionRight;

            // Afterimage positions for the dash trail; index 0 is kept nearest to the player and
            // index 2 farthest.
            _v2DashPreviousFramePosition = new Vector2[3];

            // Makes the first state method to run execute its entry block.
            _bPreState = true;

            _iTotalHealth = 0;//Laissé à 0 pour le moment.
            HP = 0;
        }

        /// <summary>
        /// Resolves every animation and sprite by name, derives the jump, dash and wall-jump
        /// durations from their animations, centres the mission sprites on screen, creates the
        /// physics rectangle, and only then calls base.init.
        /// </summary>
        public override void init()
        {
            // Animations
            this._iAnimationId = new int[(int)eAnimationIndex.eAnimCount];
            this._iAnimationId[(int)eAnimationIndex.eAnimIDRunRight] = Visu.Instance.getAnimationID("Zero_Run");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDIdleRight] = Visu.Instance.getAnimationID("Zero_Idle");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDJumpRight] = Visu.Instance.getAnimationID("Zero_Jump");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDFallRight] = Visu.Instance.getAnimationID("Zero_Fall");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight] = Visu.Instance.getAnimationID("Zero_StartDash");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight] = Visu.Instance.getAnimationID("Zero_Dash");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight] = Visu.Instance.getAnimationID("Zero_StopDash");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDWallLandRight] = Visu.Instance.getAnimationID("Zero_Wallhang_Land");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDWallLoopRight] = Visu.Instance.getAnimationID("Zero_Wallhang_Loop");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDWallJumpRight] = Visu.Instance.getAnimationID("Zero_Walljump");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDIdleShootRight] = Visu.Instance.getAnimationID("Zero_Idle_Shoot");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDJumpOrFallShootRight] = Visu.Instance.getAnimationID("Zero_Jump_Shoot");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDWallShootRight] = Visu.Instance.getAnimationID("Zero_Wall_Shoot");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDClimb] = Visu.Instance.getAnimationID("Zero_Climb");
            this._iAnimationId[(int)eAnimationIndex.eAnimIDHurtRight] = Visu.Instance.getAnimationID("Zero_Hurt");
            this._iAnimationId[(int)eAnimationIndex.eAnimIdMissionStart] = Visu.Instance.getAnimationID("Mission_Start");
            this._iAnimationId[(int)eAnimationIndex.eAnimIdMissionFailed] = Visu.Instance.getAnimationID("Mission_Failed");
            this._iAnimationId[(int)eAnimationIndex.eAnimIdTeleportRight] = Visu.Instance.getAnimationID("Zero_Teleport");

            // The ten run-shoot animations are stored in order, so the index chosen from the run
            // frame selects the matching start point of the shooting run.
            this._iRunShootAnimationID = new int[10];
            this._iRunShootAnimationID[0] = Visu.Instance.getAnimationID("Zero_Run_Shoot_0");
            this._iRunShootAnimationID[1] = Visu.Instance.getAnimationID("Zero_Run_Shoot_1");
            this._iRunShootAnimationID[2] = Visu.Instance.getAnimationID("Zero_Run_Shoot_2");
            this._iRunShootAnimationID[3] = Visu.Instance.getAnimationID("Zero_Run_Shoot_3");
            this._iRunShootAnimationID[4] = Visu.Instance.getAnimationID("Zero_Run_Shoot_4");
            this._iRunShootAnimationID[5] = Visu.Instance.getAnimationID("Zero_Run_Shoot_5");
            this._iRunShootAnimationID[6] = Visu.Instance.getAnimationID("Zero_Run_Shoot_6");
            this._iRunShootAnimationID[7] = Visu.Instance.getAnimationID("Zero_Run_Shoot_7");
            this._iRunShootAnimationID[8] = Visu.Instance.getAnimationID("Zero_Run_Shoot_8");
            this._iRunShootAnimationID[9] = Visu.Instance.getAnimationID("Zero_Run_Shoot_9");
            // Textures and sprites
            this._iIdTextureBullet = Visu.Instance.loadTilset("enemysheet.xml");
            this._iIdSpriteBullet = Visu.Instance.getSpriteId(this._iIdTextureBullet, "zero_bullet");
            this._iIdAnimationExplosion = Visu.Instance.getAnimationID("Big_Explosion");
            this._iIdTextureMissionFailed = Visu.Instance.loadTilset("missionsheet.xml");
            this._iIdSpriteMissionFailed = Visu.Instance.getSpriteId(this._iIdTextureMissionFailed, "mission_failed_9");


            // Durées
            Animation animationJump = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDJumpRight]);
            // Duration example: a jump animation of 8 frames with an offsetTime of 50 gives
            // _iJumpTime = 400 ms.
            this._iJumpTime = animationJump.FrameCount * animationJump.offsetTime;
            Animation animationDash = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight]);
            this._iDashTime = animationDash.FrameCount * animationDash.offsetTime;
            this._iOneThirdDashTime = this._iDashTime / 3;
            this._iTwoThirdDashTime = 2 * this._iOneThirdDashTime;
            Animation animationWallJump = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDWallJumpRight]);
            this._iWallJumpTime = animationWallJump.FrameCount * animationWallJump.offsetTime;

            int iTextureId = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIdMissionStart]).indexTexture;
            int iSpriteId = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIdMissionStart]).idFirstSprite;
            int iSpriteWidth = Visu.Instance.getSpriteWidth(iTextureId, iSpriteId);
            int iSpriteHeight = Visu.Instance.getSpriteHeight(iTextureId, iSpriteId);
            // Example: with an 800 px wide screen and a 200 px wide sprite, x = 400 - 100 = 300,
            // and y is half the screen height; integer division truncates odd widths.
            this._v2MissionAnimationPosition = new Vector2(Visu.Instance.ScreenWidth / 2 - iSpriteWidth / 2, Visu.Instance.ScreenHeight / 2);

            iTextureId = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIdGameOver]).indexTexture;
            iSpriteId = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIdGameOver]).idFirstSprite;
            iSpriteWidth = Visu.Instance.getSpriteWidth(iTextureId, iSpriteId);
            iSpriteHeight = Visu.Instance.getSpriteHeight(iTextureId, iSpriteId);
            this._v2GameOverPosition = new Vector2(Visu.Instance.ScreenWidth / 2 - iSpriteWidth / 2, Visu.Instance.ScreenHeight / 2);
            
            // Ajout de la physique
            this._dshPhysicShape = Physics.Physics.Instance.createDynamicRectangle(30,37, new Vector2(-3,0), this);
            this._dshPhysicShape._bCollisionEnable = true;
            this._dshPhysicShape._iGroup = (int)(ePhysicGroup.ePhysicPlayer);

            // base.init runs last, after the shape and resources are ready.
            base.init();
        }
        /// <summary>
        /// Turns the entity back on and re-enables collisions, which die switches off.
        /// </summary>
        public override void activate()
        {
            this._bActive = true;
            this._dshPhysicShape._bCollisionEnable = true;
        }
        /// <summary>
        /// Moves the entity and its physics shape together; a direct write to _v2Position would
        /// leave collision checks testing the old place.
        /// </summary>
        private void setPosition(Vector2 newPos)
        {
            this._v2Position = newPos;
            this._dshPhysicShape._v2position = newPos;
        }
        /// <summary>
        /// Drains every World message each update; input messages set the pressed flag from value C
        /// and latch the released flag, and all messages, input or not, are popped.
        /// </summary>
        private void updateInputs()
        {
            foreach (Message.Message msg in MessageSystem.Instance.getList(MessageReceiver.World))
            {
                if (msg.Type == MessageType.Input)
                {
                    // Any nonzero C counts as pressed; exactly 0 means released.
                    bool bPressed = msg.C != 0.0f;
                    this._bInputGameActionPressed[(int)msg.A] = bPressed;
                    // The released flag is only ever set true here; states clear it when they
                    // consume a press.
                    if (bPressed == false)
                        this._bInputGameActionReleased[(int)msg.A] = true;
                }
                // Popped whatever its type, so no World message survives past this update.
                MessageSystem.Instance.popMessage(msg.Index);
            }
        }
        /// <summary>
        /// While invincible, flips the tint between White and Transparent every 100 ms and ends the
        /// effect once 1000 ms have passed since _iLastTimeHurt; example: hurt ending at 5000 ms
        /// blinks until the first update after 6000 ms.
        /// </summary>
        private void updateInvicible()
        {
            if (!this._bInvicible)
                return;

            // Strict comparison: at exactly 1000 ms after the hurt the player is still invincible.
            if (Clock.instance.millisecs > this._iTimeInvicibleAfterHurt + this._iLastTimeHurt)
            {
                this._bInvicible = false;
                _tintColor = Color.White;
            }
            else
            {
                // Measured from the last flip, so the blink period is at least 100 ms and depends
                // on when updates happen.
                if (Clock.instance.millisecs > this._iLastTimeChangeTintColor + this._iTimeBetweenSwapTintColor)
                {
                    this._iLastTimeChangeTintColor = Clock.instance.millisecs;
                    if (this._tintColor == Color.White)
                        this._tintColor = Color.Transparent;
                    else
                        this._tintColor = Color.White;
                }
            }
        }
        /// <summary>
        /// For states in the gravity mask, pushes down by _v2FallingSpeed and tests platforms; on
        /// contact it records the ground and cancels the push, and with no contact the state
        /// becomes Fall.
        /// </summary>
        private void updateGravity()
        {
            if ((this._playerState & (ePlayerState)STATE_GROUP_GRAVITY) != 0)
            {
                setPosition(this.Position + this._v2FallingSpeed);
                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)(ePhysicGroup.ePhysicPlatform));
                if (res != null)
                {
                    this._entityGround = res.Entity;
                    // A negative Y overlap means the shape sank into a platform below, so it is
                    // lifted by exactly that amount; any other overlap restores the position saved
                    // at the start of update.
                    if (res.Overlap.Y < 0)
                    {
                        this.setPosition(this.Position + new Vector2(0, res.Overlap.Y));
                    }
                    else
                    {
                        this.setPosition(this._v2PreviousPosition);
                    }
                }
                else
                {
                    // No platform under the pushed shape, so the player starts falling; this runs
                    // before the state switch, so updateStateFall handles the same update.
                    this.changePlayerState(ePlayerState.Fall);
                }
            }
        }
        /// <summary>
        /// Order matters: save the position, blink, read inputs, apply gravity, then run the
        /// current state's method, which may revert to the saved position.
        /// </summary>
        public override void update()
        {
            // Etat inconditionnels
            this._v2PreviousPosition = this._v2Position;
            updateInvicible();
            // Inputs are read before any state logic, so every state method sees this update's
            // keys.
            updateInputs();
            // Gravite
            updateGravity();

            // Matches single state values; states with no case here, such as GameOver, do nothing
            // in update.
            switch (this._playerState)
            {
                case ePlayerState.Dead:
                    this.updateStateDead();
                    break;
                case ePlayerState.Teleport:
                    this.updateStateTeleport();
                    break;
                case ePlayerState.StartMission:
                    this.updateStateStartMission();
                    break;
                case ePlayerState.Fall:
                    this.updateStateFall();
                    break;
                case ePlayerState.FallShoot:
                    this.updateStateFallShoot();
                    break;
                case ePlayerState.Idle:
                    this.updateStateIdle();
                    break;
                case ePlayerState.Run:
                    this.updateStateRun();
                    break;
                case ePlayerState.RunShoot:
                    this.updateStateRunShoot();
                    break;
                case ePlayerState.Jump:
                    this.updateStateJump();
                    break;
                case ePlayerState.JumpShoot:
                    this.updateStateJumpShoot();
                    break;
                case ePlayerState.StartDash:
                    this.updateStateStartDash();
                    break;
                case ePlayerState.Dash:
                    this.updateStateDash();
                    break;
                case ePlayerState.StopDash:
                    this.updateStateStopDash();
                    break;
                case ePlayerState.WallLanding:
                    this.updateStateWallLanding();
                    break;
                case ePlayerState.WallSliding:
                    this.updateStateWallSliding();
                    break;
                case ePlayerState.WallShoot:
                    this.updateStateWallShoot();
                    break;
                case ePlayerState.WallJump:
                    this.updateStateWallJump();
                    break;
                case ePlayerState.IdleShoot:
                    this.updateStateIdleShoot();
                    break;
                case ePlayerState.Climb:
                    this.updateStateClimb();
                    break;
                case ePlayerState.Hurt:
                    this.updateStateHurt();
                    break;
            }
        }
        /// <summary>
        /// Resets the animation counters so the new state's animation starts from its first frame,
        /// and raises _bPreState so the new state's entry block runs on its next update.
        /// </summary>
        private void changePlayerState(ePlayerState newState)
        {
            this._iAnimationCurrentFrame = -1;
            this._iAnimationCurrentTime = -1;
            this._playerState = newState;
            // Later calls in the same update overwrite the state, so in the state methods the last
            // changePlayerState reached is the one that holds.
            this._bPreState = true;
        }
        /// <summary>
        /// Ignored while already in Hurt or while invincible; otherwise it enters Hurt and
        /// subtracts damages, and die replaces Hurt with Dead when health reaches 0 or below.
        /// </summary>
        public override void hurt(int damages)
        {
            if (this._playerState == ePlayerState.Hurt)
                return;
            if (this._bInvicible)
                return;
            this.changePlayerState(ePlayerState.Hurt);
            this._iHealthPoint -= damages;
            // Example: 3 HP and 5 damage leave -2, so die runs and the state becomes Dead instead
            // of Hurt.
            if (this._iHealthPoint<=0)
                this.die(); 

        }
        /// <summary>
        /// Records the entry time once, then returns to the main menu on the first update more than
        /// 3000 ms later.
        /// </summary>
        private void updateStateDead()
        {
            
            if (this._bPreState)
            {
                this._bPreState = false;
                this._iBirthTimeState = Clock.instance.millisecs;
            }
            if (Clock.instance.millisecs > this._iBirthTimeState + PlayerEntity.LIFETIME_STATE_DEAD)
            {
                World.Instance.goToMainMenu();
            }
        }
        /// <summary>
        /// Teleport plays once and hands over to Idle when its animation ends.
        /// </summary>
        private void updateStateTeleport()
        {
            if (this._bAnimationOver)
                this.changePlayerState(ePlayerState.Idle); 
        }
        /// <summary>
        /// The mission start animation plays first; when it ends the teleport-in follows.
        /// </summary>
        private void updateStateStartMission()
        {
            if (this._bAnimationOver)
                this.changePlayerState(ePlayerState.Teleport);
        }
        /// <summary>
        /// Knocks the player back each update for as long as the Hurt animation plays; when it
        /// ends, invincibility starts and the state becomes Fall, with the knockback still applied
        /// on that last update.
        /// </summary>
        private void updateStateHurt()
        {
            if (this._bAnimationOver)
            {
                // The invincibility timer and the blink clock both start when the Hurt animation
                // ends, not when the damage was taken.
                this._bInvicible = true;
                this._iLastTimeHurt = Clock.instance.millisecs;
                this._iLastTimeChangeTintColor = this._iLastTimeHurt;
                this.changePlayerState(ePlayerState.Fall);
            }

            // Knockback per update: 1 px away from the facing direction and 0.2 px upward.
            int iXHurt = 1;
            float fYHurt = -0.2f;

            if (this._playerDirection == ePlayerDirection.eDirectionRight)
                this.setPosition(this.Position + new Vector2(-iXHurt, fYHurt));
            else
                this.setPosition(this.Position + new Vector2(+iXHurt, fYHurt));

            // Only enemies are tested here; the overlap pushes the player out of an enemy they
            // were knocked into.
            CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)(ePhysicGroup.ePhysicEnemy));
            if (res != null)
                this.setPosition(this.Position + res.Overlap);
        }
        /// <summary>
        /// Entry clears the Jump release so that holding Jump does not start another jump, and
        /// records the start time; each update then pushes up by a fading amount and sideways away
        /// from the wall until the animation ends or a platform is hit.
        /// </summary>
        private void updateStateWallJump()
        {
            if (this._bPreState)
            {
                this._bPreState = true;
                // Consumes the Jump press that started the wall jump.
                this._bInputGameActionReleased[(int)GameAction.Jump] = false;
            }
            if (this._bPreState)
            {
                this._bPreState = false;
                this._bAnimationOver = false;
                this._iWallJumpStartTime = Clock.instance.millisecs;
            }

            if (this._bAnimationOver)
                this.changePlayerState(ePlayerState.Fall);
            else
            {
                int iDeltaTime = Clock.instance.millisecs - this._iWallJumpStartTime;
                // Example: with a 300 ms wall jump, 150 ms in gives 1 - 0.5 = 0.5, so the upward
                // push is -7 × 0.5 = -3.5 px.
                float fDeltaTimeScaled = 1.0f - ((float)iDeltaTime / this._iWallJumpTime);
                setPosition(this.Position + (this._v2WallJumpingUpSpeed * fDeltaTimeScaled));
                
                // Facing points at the wall during wall states, so facing left means the wall is
                // on the left and the push goes right.
                if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                    setPosition(this.Position + this._v2WallJumpingSideSpeed);
                else
                    setPosition(this.Position - this._v2WallJumpingSideSpeed);

                // Hitting a platform undoes every move made in this update, including gravity, and
                // drops into Fall.
                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                if (res != null)
                {
                    this.setPosition(this._v2PreviousPosition);
                    this.changePlayerState(ePlayerState.Fall);
                }
            }
        }
        /// <summary>
        /// Stays on the wall only while the key toward the facing side is held; each update presses
        /// into the wall to confirm it is still there, then wall-jumps on a fresh Jump or slides
        /// down, landing in Idle or switching to WallShoot on a fresh Shoot.
        /// </summary>
        private void updateStateWallSliding()
        {
            if (
                    (this._playerDirection == ePlayerDirection.eDirectionLeft && this._bInputGameActionPressed[(int)GameAction.Left] == false) ||
                    (this._playerDirection == ePlayerDirection.eDirectionRight && this._bInputGameActionPressed[(int)GameAction.Right] == false)
               )
                this.changePlayerState(ePlayerState.Fall);
            else
            {
                // Moves toward the wall by running speed so the shape overlaps it; the overlap
                // both proves the wall exists and is resolved at once.
                if (this._bInputGameActionPressed[(int)GameAction.Left])
                    setPosition(this.Position - this._v2RunningSpeed);
                else
                    setPosition(this.Position + this._v2RunningSpeed);

                // No platform overlap after pressing into it means the wall has ended, so the
                // player falls.
                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)ePhysicGroup.ePhysicPlatform);
                if (res != null)
                {
                    this.setPosition(this.Position + res.Overlap);
                }
                else
                {
                    this.changePlayerState(ePlayerState.Fall);
                    return;
                }

                // Fresh press only: the Jump key must have been released since it was last
                // consumed.
                if (this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
                {
                    this.changePlayerState(ePlayerState.WallJump);
                }
                else
                {
                    // The slide step is tested against platforms; an overlap here is resolved and
                    // treated as landing.
                    setPosition(this.Position + this._v2WallFallingSpeed);
                    CollisionResult res2 = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)ePhysicGroup.ePhysicPlatform);
                    if (res2 != null)
                    {
                        setPosition(this.Position + res2.Overlap);
                        changePlayerState(ePlayerState.Idle);
                    }
                    else
                    {
                        if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                        {
                            this.changePlayerState(ePlayerState.WallShoot);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fires once on entry, away from the wall, then behaves like WallSliding but tests
        /// collisions against every registered group and chooses shoot or plain states from
        /// _bShootAgain.
        /// </summary>
        private void updateStateWallShoot()
        {
            if (this._bPreState)
            {
                this._bPreState = false;
                this._bInputGameActionReleased[(int)GameAction.Shoot] = false;
                this._bShootAgain = false;

                Vector2 spawnPosition = this.Position;
                int verticalOffset = 20;
                int horizontalOffset = 30;
                if (this._playerDirection == ePlayerDirection.eDirectionRight)
                    spawnPosition += new Vector2(0, verticalOffset);
                else
                    spawnPosition += new Vector2(horizontalOffset, verticalOffset);

                // Direction is negated to shoot away from the wall; example: facing right spawns
                // at Position + (0, 20) with velocity (-10, 0), facing left spawns at Position +
                // (30, 20) with velocity (10, 0).
                shoot(spawnPosition, (int)this._playerDirection * -1);
            }
            if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                this._bShootAgain = true;

            if (
                    (this._playerDirection == ePlayerDirection.eDirectionLeft && this._bInputGameActionPressed[(int)GameAction.Left] == false) ||
                    (this._playerDirection == ePlayerDirection.eDirectionRight && this._bInputGameActionPressed[(int)GameAction.Right] == false)
               )
            {
                if (this._bShootAgain)
                    this.changePlayerState(ePlayerState.FallShoot);
                else
                    this.changePlayerState(ePlayerState.Fall);
            }
            else
            {
                if (this._bInputGameActionPressed[(int)GameAction.Left])
                    setPosition(this.Position - this._v2RunningSpeed);
                else
                    setPosition(this.Position + this._v2RunningSpeed);

                // No group argument here, unlike WallSliding, so any registered shape can count as
                // the wall.
                CollisionResult res = Physics.Physics.Instance.checkRegisteredCollisionEx(this._dshPhysicShape);
                if (res != null)
                {
                    this.setPosition(this.Position + res.Overlap);
                }
                else
                {
                    if (this._bShootAgain)
                        this.changePlayerState(ePlayerState.FallShoot);
                    else
                        this.changePlayerState(ePlayerState.Fall);
                    return;
                }

                // A fresh Jump still wall-jumps; a queued shot is kept in _bShootAgain but
                // WallJump does not use it.
                if (this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
                {
                    this.changePlayerState(ePlayerState.WallJump);
                }
                else
                {
                    setPosition(this.Position + this._v2WallFallingSpeed);
                    CollisionResult res2 = Physics.Physics.Instance.checkRegisteredCollisionEx(this._dshPhysicShape);
                    if (res2 != null)
                    {
                        setPosition(this.Position + res2.Overlap);
                        if (this._bShootAgain)
                            changePlayerState(ePlayerState.IdleShoot);
                        else
                            changePlayerState(ePlayerState.Idle);
                    }
                    // Checked after the landing test, so on an update where both apply the
                    // animation-end result is the state that remains; re-entering WallShoot fires
                    // another bullet.
                    if (this._bAnimationOver)
                    {
                        if (this._bShootAgain)
                            this.changePlayerState(ePlayerState.WallShoot);
                        else
                            this.changePlayerState(ePlayerState.WallSliding);
                    }
                }
            }
        }
        /// <summary>
        /// Same wall contact, jump, slide and shoot rules as WallSliding while the landing
        /// animation plays; when it ends, the state becomes WallSliding.
        /// </summary>
        private void updateStateWallLanding()
        {
            if (
                    (this._playerDirection == ePlayerDirection.eDirectionLeft && this._bInputGameActionPressed[(int)GameAction.Left] == false) ||
                    (this._playerDirection == ePlayerDirection.eDirectionRight && this._bInputGameActionPressed[(int)GameAction.Right] == false)
               )
            {
                this.changePlayerState(ePlayerState.Fall);
            }
            else
            {
                // When the landing animation ends, that update switches to WallSliding without
                // moving the player.
                if (this._bAnimationOver)
                {
                    this.changePlayerState(ePlayerState.WallSliding);
                }
                else
                {
                    if (this._bInputGameActionPressed[(int)GameAction.Left])
                        setPosition(this.Position - this._v2RunningSpeed);
                    else
                        setPosition(this.Position + this._v2RunningSpeed);

                    CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)ePhysicGroup.ePhysicPlatform);
                    if (res != null)
                    {
                        this.setPosition(this.Position + res.Overlap);
                    }
                    else
                    {
                        this.changePlayerState(ePlayerState.Fall);
                        return;
                    }

                    if (this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
                    {
                        this.changePlayerState(ePlayerState.WallJump);
                    }
                    else
                    {
                        setPosition(this.Position + this._v2WallFallingSpeed);
                        CollisionResult res2 = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)ePhysicGroup.ePhysicPlatform);
                        if (res2 != null)
                        {
                            setPosition(this.Position + res2.Overlap);
                            changePlayerState(ePlayerState.Idle);
                        }
                        else
                        {
                            if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                            {
                                this.changePlayerState(ePlayerState.WallShoot);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the dash going while Dash is held: it can turn around, jumps on a held Jump, and
        /// otherwise moves 6 px per update, drags the afterimage trail and resolves platform
        /// overlap; Dash follows when the start animation ends.
        /// </summary>
        private void updateStateStartDash()
        {
            this._iDashCurrentFrame = this._iAnimationCurrentFrame;
            if (this._bAnimationOver)
            {
                this.changePlayerState(ePlayerState.Dash);
                // Set after changePlayerState, so -1 marks the start animation as finished.
                this._iDashCurrentFrame = -1;
            }
            else
            {
                if (this._bInputGameActionPressed[(int)GameAction.Dash] == false)
                {
                    this.changePlayerState(ePlayerState.StopDash);
                }
                else
                {
                    if (this._bInputGameActionPressed[(int)GameAction.Right])
                        if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                            this._playerDirection = ePlayerDirection.eDirectionRight;
                    if (this._bInputGameActionPressed[(int)GameAction.Left])
                        if (this._playerDirection == ePlayerDirection.eDirectionRight)
                            this._playerDirection = ePlayerDirection.eDirectionLeft;

                    // A held Jump is enough here, unlike the fresh-press rule in Idle and Run;
                    // updateStateJump's entry then clears the Jump release.
                    if (this._bInputGameActionPressed[(int)GameAction.Jump])
                        this.changePlayerState(ePlayerState.Jump);
                    else
                    {
                        if (this._playerDirection == ePlayerDirection.eDirectionRight)
                            setPosition(this.Position + this._v2DashingSpeed);
                        else
                            setPosition(this.Position - this._v2DashingSpeed);

                        // The trail is updated after the move so the afterimages are measured from
                        // the new position.
                        this.updateDashEffectPosition();

                        CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                        if (res != null)
                        {
                            this.setPosition(this.Position + res.Overlap);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the dash start time on entry; the dash lasts as long as the Dash animation plays
        /// and the key is held, moving and trailing exactly as in StartDash.
        /// </summary>
        private void updateStateDash()
        {
            if (this._bPreState)
            {
                this._iDashStartTime = Clock.instance.millisecs;
                this._bPreState = false;
            }
            // The dash length is the animation length; StopDash follows either way.
            if (this._bAnimationOver)
            {
                this.changePlayerState(ePlayerState.StopDash);
            }
            else
            {
                if (this._bInputGameActionPressed[(int)GameAction.Dash] == false)
                {
                    this.changePlayerState(ePlayerState.StopDash);
                }
                else
                {
                    if (this._bInputGameActionPressed[(int)GameAction.Jump])
                        this.changePlayerState(ePlayerState.Jump);
                    else
                    {
                        if (this._bInputGameActionPressed[(int)GameAction.Left])
                            if (this._playerDirection == ePlayerDirection.eDirectionRight)
                                this._playerDirection = ePlayerDirection.eDirectionLeft;
                        if (this._bInputGameActionPressed[(int)GameAction.Right])
                            if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                                this._playerDirection = ePlayerDirection.eDirectionRight;

                        if (this._playerDirection == ePlayerDirection.eDirectionRight)
                            setPosition(this.Position + this._v2DashingSpeed);
                        else
                            setPosition(this.Position - this._v2DashingSpeed);

                        this.updateDashEffectPosition();

                        CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                        if (res != null)
                        {
                            this.setPosition(this.Position + res.Overlap);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// While the stop animation plays, the afterimages are pulled back to the player, the
        /// facing can change, a held Jump starts a jump, and platform overlap is resolved; Idle
        /// follows the animation's end.
        /// </summary>
        private void updateStateStopDash()
        {
            if (this._bAnimationOver)
            {
                this.changePlayerState(ePlayerState.Idle);
            }
            else
            {
                // Trail collapse runs before the facing change, so it is pulled toward the current
                // position whatever the direction.
                this.updateStopDashEffectPosition();

                if (this._bInputGameActionPressed[(int)GameAction.Right])
                    if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                        this._playerDirection = ePlayerDirection.eDirectionRight;
                if (this._bInputGameActionPressed[(int)GameAction.Left])
                    if (this._playerDirection == ePlayerDirection.eDirectionRight)
                        this._playerDirection = ePlayerDirection.eDirectionLeft;

                // No return after this, so the platform overlap below is still resolved in the
                // same update.
                if (this._bInputGameActionPressed[(int)GameAction.Jump])
                    this.changePlayerState(ePlayerState.Jump);

                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                if (res != null)
                {
                    this.setPosition(this.Position + res.Overlap);
                }
            }
        }
        /// <summary>
        /// Fires once on entry and then continues the jump arc using the start time set by
        /// updateStateJump; it falls when Jump is released or the time and animation are both over,
        /// and lands on walls like Jump.
        /// </summary>
        private void updateStateJumpShoot()
        {
            if (this._bPreState)
            {
                this._bPreState = false;
                this._bInputGameActionReleased[(int)GameAction.Shoot] = false;
                this._bShootAgain = false;

                Vector2 spawnPosition = this.Position;
                int verticalOffset = 10;
                int horizontalOffset = 30;
                if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                {
                    spawnPosition += new Vector2(0, verticalOffset);
                }
                else
                {
                    spawnPosition += new Vector2(horizontalOffset, verticalOffset);
                }
                // Spawn offset example: facing right fires from Position + (30, 10) with velocity
                // (10, 0); facing left fires from Position + (0, 10) with velocity (-10, 0).
                shoot(spawnPosition, (int)this._playerDirection);
            }

            if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                this._bShootAgain = true;

            if (this._bAnimationOver)
            {
                if (this._bShootAgain)
                    this.changePlayerState(ePlayerState.JumpShoot);
                else
                    this.changePlayerState(ePlayerState.Jump);
            }

            // Both the jump time and the animation must be over to fall; this check comes after
            // the one above, so it can replace the Jump or JumpShoot just chosen.
            if (Clock.instance.millisecs - this._iJumpStartTime >= this._iJumpTime && this._bAnimationOver)
            {
                if (this._bShootAgain)
                    this.changePlayerState(ePlayerState.FallShoot);
                else
                    this.changePlayerState(ePlayerState.Fall);
            }
            else
            {
                // Releasing Jump cuts the jump short, keeping the shooting variant if another shot
                // is queued.
                if (this._bInputGameActionPressed[(int)GameAction.Jump] == false)
                {
                    if (this._bShootAgain)
                        this.changePlayerState(ePlayerState.FallShoot);
                    else
                        this.changePlayerState(ePlayerState.Fall);
                }
                else
                {
                    // Same linear fade as Jump, measured from _iJumpStartTime; re-entering Jump
                    // runs its entry block, which restarts that timer.
                    int iDeltaTime = Clock.instance.millisecs - this._iJumpStartTime;
                    float fDeltaTimeScaled = 1.0f - ((float)iDeltaTime / this._iJumpTime);
                    setPosition(this.Position + (this._v2JumpingSpeed * fDeltaTimeScaled));

                    if (this._bInputGameActionPressed[(int)GameAction.Left])
                    {
                        setPosition(this.Position - this._v2RunningSpeed);
                        this._playerDirection = ePlayerDirection.eDirectionLeft;
                    }
                    else if (this._bInputGameActionPressed[(int)GameAction.Right])
                    {
                        setPosition(this.Position + this._v2RunningSpeed);
                        this._playerDirection = ePlayerDirection.eDirectionRight;
                    }
                    // A side hit sticks to the wall; a top or bottom hit ends the jump in a fall
                    // without undoing the move.
                    CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                    bool bChangedState = false;
                    if (res != null && this._bIgnoreCollision == false)
                    {

                        if (res.Side == eCollisionSide.eLeft || res.Side == eCollisionSide.eRight)
                        {
                            this.setPosition(this.Position + res.Overlap);
                            changePlayerState(ePlayerState.WallLanding);
                        }
                        else
                        {
                            bChangedState = true;
                        }

                    }
                    if (bChangedState)
                    {
                        if (this._bShootAgain)
                        {
                            this.changePlayerState(ePlayerState.FallShoot);
                        }
                        else
                        {
                            this.changePlayerState(ePlayerState.Fall);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Records the start time on entry, then pushes up by a fading amount with left or right
        /// control; it falls when the time runs out, when Jump is no longer held, or when a
        /// platform is hit from above or below.
        /// </summary>
        private void updateStateJump()
        {
            if (this._bPreState)
            {
                this._bPreState = false;
                // Clearing the Jump release on entry means the key must be let go before the next
                // jump.
                this._iJumpStartTime = Clock.instance.millisecs;
                this._bIgnoreCollision = false;
                this._bInputGameActionReleased[(int)GameAction.Jump] = false;
            }

            // Jump ends by time; example: with a 400 ms jump the first update at or after 400 ms
            // switches to Fall.
            if (Clock.instance.millisecs - this._iJumpStartTime >= this._iJumpTime)
            {
                this.changePlayerState(ePlayerState.Fall);
            }
            else
            {
                int iDeltaTime = Clock.instance.millisecs - this._iJumpStartTime;
                // Example: 100 ms into a 400 ms jump the scale is 0.75, so the push is -5 × 0.75 =
                // -3.75 px.
                float fDeltaTimeScaled = 1.0f - ((float)iDeltaTime / this._iJumpTime);
                setPosition(this.Position + (this._v2JumpingSpeed  * fDeltaTimeScaled));

                bool bChangeStateFall = true;
                if (this._bInputGameActionPressed[(int)GameAction.Left])
                {
                    setPosition(this.Position - this._v2RunningSpeed);
                    this._playerDirection = ePlayerDirection.eDirectionLeft;
                }
                else if (this._bInputGameActionPressed[(int)GameAction.Right])
                {
                    setPosition(this.Position + this._v2RunningSpeed);
                    this._playerDirection = ePlayerDirection.eDirectionRight;
                }

                // Holding Jump is what keeps the player rising; letting go leaves bChangeStateFall
                // true.
                if(this._bInputGameActionPressed[(int)GameAction.Jump])
                {
                    bChangeStateFall = false;
                }

                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                if (res != null && this._bIgnoreCollision == false)
                {

                    if (res.Side == eCollisionSide.eLeft || res.Side == eCollisionSide.eRight)
                    {
                        this.setPosition(this.Position + res.Overlap);
                        changePlayerState(ePlayerState.WallLanding);
                    }
                    else
                    {
                        bChangeStateFall = true;
                    }

                }

                // A fresh Shoot switches to JumpShoot, but the Fall check below runs later and
                // overrides it, as it also overrides a wall landing.
                if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                {
                    this.changePlayerState(ePlayerState.JumpShoot);
                }
                // Last in the method, so a released Jump or a top or bottom hit ends in Fall
                // whatever was chosen above.
                if (bChangeStateFall)
                {
                    this.changePlayerState(ePlayerState.Fall);
                }
            }
        }
        /// <summary>
        /// Moves down each update; a bottom contact lands in Run or Idle. Otherwise it steers left
        /// or right, or grabs a ladder with Up, then resolves platform overlap, with side contacts
        /// becoming WallLanding and a fresh Shoot becoming FallShoot.
        /// </summary>
        private void updateStateFall()
        {
            setPosition(this.Position + this._v2FallingSpeed);
            bool bChangedState = false;
            CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
            if (res != null)
            {
                //La condition sert à assurer le fait qu'il n'y a pas une superposition de la platefome et du sol avant d'observer les déplacements
                // latéraux.
                if (res.Side == eCollisionSide.eBottom)
                {
                    // Lift the shape out of the floor by the negative overlap; otherwise restore
                    // the start-of-update position.
                    if (res.Overlap.Y < 0)
                    {
                        this.setPosition(this.Position + new Vector2(0, res.Overlap.Y));
                    }
                    else
                    {
                        this.setPosition(this._v2PreviousPosition);
                    }
                    // Landing with a direction held goes straight into Run.
                    if (this._bInputGameActionPressed[(int)GameAction.Left] || this._bInputGameActionPressed[(int)GameAction.Right])
                    {
                        this.changePlayerState(ePlayerState.Run);
                    }
                    else
                    {
                        this.changePlayerState(ePlayerState.Idle);
                    }
                    this._entityGround = res.Entity;
                    bChangedState = true;
                }
            }
            if(!bChangedState)
            {
                if (this._bInputGameActionPressed[(int)GameAction.Left])
                {
                    setPosition(this.Position - this._v2RunningSpeed);
                    this._playerDirection = ePlayerDirection.eDirectionLeft;
                }
                else if (this._bInputGameActionPressed[(int)GameAction.Right])
                {
                    setPosition(this.Position + this._v2RunningSpeed);
                    this._playerDirection = ePlayerDirection.eDirectionRight;
                }
                else if (this._bInputGameActionPressed[(int)GameAction.Up])
                {
                    // Only tested when neither Left nor Right is held, because of the else-if
                    // chain.
                    res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)(ePhysicGroup.ePhysicLadder));
                    if (res != null)
                    {
                        LadderEntity ladder = (LadderEntity)res.Entity;
                        // canClimb tests the horizontal alignment; there is no height test here,
                        // unlike Idle.
                        if (this.canClimb(ladder))
                        {
                            // Snaps X to the ladder's PositionXMin and keeps the current height.
                            this.setPosition(new Vector2(
                                    ladder.PositionXMin,
                                    this.Position.Y)
                                );

                            this._structClimb._entityLadder = ladder;
                            this.changePlayerState(ePlayerState.Climb);
                            bChangedState = true;
                        }
                    }
                }
            }

            // Second platform test after the horizontal move; a side contact attaches to the wall,
            // and any other overlap is only resolved.
            if(!bChangedState)
            {
                res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
                if (res != null)
                {
                    // The Shoot check below can still replace WallLanding in the same update.
                    if (res.Side == eCollisionSide.eRight || res.Side == eCollisionSide.eLeft)
                    {
                        this.setPosition(this.Position + res.Overlap);
                        changePlayerState(ePlayerState.WallLanding);
                    }
                    else
                    {
                        this.setPosition(this.Position + res.Overlap);
                    }
                }
                // Fresh press only; FallShoot's entry block fires the bullet and consumes the
                // press.
                if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                {
                    this.changePlayerState(ePlayerState.FallShoot);
                }
            }
        }
        /// <summary>
        /// Fires once on entry, then falls and steers like Fall; landing ends in Idle or IdleShoot,
        /// the animation's end returns to Fall or re-enters FallShoot to fire again, and a final
        /// platform check attaches to walls or lands.
        /// </summary>
        private void updateStateFallShoot()
        {

            if (this._bPreState)
            {
                this._bPreState = false;
                this._bShootAgain = false;
                this._bInputGameActionReleased[(int)GameAction.Shoot] = false;
                Vector2 spawnPosition = this.Position;
                int verticalOffset = 10;
                int horizontalOffset = 30;

                if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                {
                    spawnPosition += new Vector2(0, verticalOffset);
                }
                else
                {
                    spawnPosition += new Vector2(horizontalOffset, verticalOffset);
                }

                shoot(spawnPosition, (int)this._playerDirection);
            }

            // Same 4 px fall as the Fall state, on top of any push from updateGravity.
            setPosition(this.Position + this._v2FallingSpeed);
            CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
            if (res != null)
            {
                if (res.Side == eCollisionSide.eBottom)
                {
                    if (res.Overlap.Y < 0)
                    {
                        this.setPosition(this.Position + new Vector2(0, res.Overlap.Y));
                    }
                    else
                    {
                        this.setPosition(this._v2PreviousPosition);
                    }
                    // A shot queued during the fall carries over into IdleShoot on landing.
                    if (this._bShootAgain == false)
                    {
                        this.changePlayerState(ePlayerState.Idle);
                    }
                    else
                    {
                        this.changePlayerState(ePlayerState.IdleShoot);
                    }
                    this._entityGround = res.Entity;
                    return;
                }
            }

            // No return here: later moves and the final collision check can still replace this
            // choice in the same update.
            if (this._bAnimationOver)
            {
                if (this._bShootAgain == false)
                {
                    this.changePlayerState(ePlayerState.Fall);
                }
                else
                {
                    this.changePlayerState(ePlayerState.FallShoot);
                }

            }

            if (this._bInputGameActionPressed[(int)GameAction.Left])
            {
                setPosition(this.Position - this._v2RunningSpeed);
                this._playerDirection = ePlayerDirection.eDirectionLeft;
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Right])
            {
                setPosition(this.Position + this._v2RunningSpeed);
                this._playerDirection = ePlayerDirection.eDirectionRight;
            }
            if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
            {
                this._bShootAgain = true;
            }

            res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
            // Cette vérification est ajoutée pour palier au problème du tir se finissant qui provoque un changement de l'état
            // du joueur causé par l'événement de fin du tir contenu dans le graphe d'états.
            if (res != null)
            {
                if (res.Side == eCollisionSide.eRight || res.Side == eCollisionSide.eLeft)
                {
                    this.setPosition(this.Position + res.Overlap);
                    this.changePlayerState(ePlayerState.WallLanding);
                }
                else
                {
                    this.setPosition(this.Position + res.Overlap);
                    this.changePlayerState(ePlayerState.Idle);
                    this._entityGround = res.Entity;
                }
            }
        }
        /// <summary>
        /// Fires once on entry; a direction with a queued shot switches to RunShoot from animation
        /// 0, and the animation's end either re-enters IdleShoot to fire again or goes back to
        /// Idle.
        /// </summary>
        private void updateStateIdleShoot()
        {
            if (this._bPreState)
            {
                this._bPreState = false;
                this._bInputGameActionReleased[(int)GameAction.Shoot] = false;
                this._bShootAgain = false;

                Vector2 spawnPosition = this.Position;
                int verticalOffset = 12;
                int horizontalOffset = 30;

                if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                {
                    spawnPosition += new Vector2(0, verticalOffset);
                }
                else
                {
                    spawnPosition += new Vector2(horizontalOffset, verticalOffset);
                }

                shoot(spawnPosition, (int)this._playerDirection);
            }

            if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                this._bShootAgain = true;

            // Without a queued shot, moving keys are ignored until the animation ends and Idle
            // takes over.
            if (this._bInputGameActionPressed[(int)GameAction.Left] || this._bInputGameActionPressed[(int)GameAction.Right])
            {
                if (this._bShootAgain)
                {
                    this._structRunShoot._iFrameStart = 0;
                    this.changePlayerState(ePlayerState.RunShoot);
                }
            }

            // Runs after the RunShoot switch, so when the animation also ends on that update
            // IdleShoot or Idle replaces RunShoot.
            if (this._bAnimationOver)
            {
                if(this._bShootAgain)
                    this.changePlayerState(ePlayerState.IdleShoot);
                else
                    this.changePlayerState(ePlayerState.Idle);
            }
        }
        /// <summary>
        /// Tests actions in priority order (Left, Right, fresh Jump, held Dash, fresh Shoot) and
        /// then the ladder keys, which can replace the state chosen above when a climb starts.
        /// </summary>
        private void updateStateIdle()
        {
            if (this._bInputGameActionPressed[(int)GameAction.Left])
            {
                this.changePlayerState(ePlayerState.Run);
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Right])
            {
                this.changePlayerState(ePlayerState.Run);
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
            {
                this.changePlayerState(ePlayerState.Jump);
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Dash])
            {
                // All three afterimages start on the player, so the trail grows out of the player
                // as the dash moves.
                for (int i = 0; i < 3; i++)
                    this._v2DashPreviousFramePosition[i] = this.Position;
                this.changePlayerState(ePlayerState.StartDash);
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
            {
                this.changePlayerState(ePlayerState.IdleShoot);
            }

            // Up only grabs a ladder from its lower end; Y grows downward, and climbing up ends
            // above HeightMin, so HeightMax is the bottom.
            if (this._bInputGameActionPressed[(int)GameAction.Up])
            {
                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)(ePhysicGroup.ePhysicLadder));
                if (res != null)
                {
                    LadderEntity ladder = (LadderEntity)res.Entity;
                    float fHeightMaxDiff = Math.Abs(ladder.HeightMax - this.Position.Y);
                    float fHeightMinDiff = Math.Abs(ladder.HeightMin - this.Position.Y);

                    // Example: ladder from HeightMin 100 to HeightMax 300 and Y 290 gives 10 <
                    // 190, so the player is at the bottom and may climb.
                    if (this.canClimb(ladder) && fHeightMaxDiff < fHeightMinDiff)
                    {
                        this.setPosition(new Vector2(
                                ladder.PositionXMin,
                                this.Position.Y)
                            );

                        this._structClimb._entityLadder = ladder;
                        this.changePlayerState(ePlayerState.Climb);
                        return;
                    }
                }
            }

            // Down is the mirror case: it grabs only when Y is closer to HeightMin, that is, at
            // the top of the ladder.
            if (this._bInputGameActionPressed[(int)GameAction.Down])
            {
                CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, (int)(ePhysicGroup.ePhysicLadder));
                if (res != null)
                {
                    LadderEntity ladder = (LadderEntity)res.Entity;
                    float fHeightMaxDiff = Math.Abs(ladder.HeightMax - this.Position.Y);
                    float fHeightMinDiff = Math.Abs(ladder.HeightMin - this.Position.Y);
                    if (fHeightMaxDiff > fHeightMinDiff && this.canClimb(ladder))
                    {
                        this.setPosition(new Vector2(
                                ladder.PositionXMin,
                                this.Position.Y)
                            );

                        this._structClimb._entityLadder = ladder;
                        this.changePlayerState(ePlayerState.Climb);
                    }
                }
            }
        }
        /// <summary>
        /// Moves 3 px per update in the held direction or turns Idle; a fresh Jump starts a jump,
        /// otherwise a fresh Shoot starts RunShoot at the matching run frame, otherwise a held Dash
        /// starts a dash, and platform overlap is resolved last.
        /// </summary>
        private void updateStateRun()
        {
            if (this._bInputGameActionPressed[(int)GameAction.Left])
            {
                setPosition(this.Position - this._v2RunningSpeed);
                this._playerDirection = ePlayerDirection.eDirectionLeft;
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Right])
            {
                setPosition(this.Position + this._v2RunningSpeed);
                this._playerDirection = ePlayerDirection.eDirectionRight;
            }
            else
            {
                // Idle can be replaced in the same update by the Jump, Shoot or Dash checks below.
                this.changePlayerState(ePlayerState.Idle);
            }

            // Fresh Jump takes priority over shooting and dashing.
            if (this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
            {
                this.changePlayerState(ePlayerState.Jump);
            }
            else
            {

                if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                {
                    // The run frame selects one of the ten run-shoot animations so the legs stay
                    // in step; -1 (not yet rendered) becomes 0.
                    this._structRunShoot._iFrameStart = this._iAnimationCurrentFrame;
                    if (this._structRunShoot._iFrameStart < 0)
                    {
                        this._structRunShoot._iFrameStart = 0;
                    }
                    this.changePlayerState(ePlayerState.RunShoot);
                }
                else
                {

                    // A held Dash is enough; the trail is reset to the current position before
                    // StartDash.
                    if (this._bInputGameActionPressed[(int)GameAction.Dash])
                    {
                        for (int i = 0; i < 3; i++)
                            this._v2DashPreviousFramePosition[i] = this.Position;
                        this.changePlayerState(ePlayerState.StartDash);
                    }
                }
            }

            // Overlap resolution runs after any state change, so the move made this update is
            // always corrected.
            CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
            if (res != null)
            {
                setPosition(this.Position + res.Overlap);
            }
        }
        /// <summary>
        /// Moves 1 px per update on the ladder; leaving past either end shifts the player 8 px left
        /// and sets Idle, no key freezes the climb animation, and a fresh Jump lets go into Fall.
        /// </summary>
        private void updateStateClimb()
        {
            Vector2 deplacementVertical = new Vector2(0, 1);
            if (this._bInputGameActionPressed[(int)GameAction.Up])
            {
                this.setPosition(this.Position - deplacementVertical);
                this._structClimb.setClimbUp();
                // Y decreases going up, so passing above HeightMin means the top of the ladder is
                // reached.
                if (this.Position.Y < this._structClimb._entityLadder.HeightMin)
                {
                    setPosition(this.Position + new Vector2(-8, 0));
                    this.changePlayerState(ePlayerState.Idle);
                }
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Down])
            {
                this.setPosition(this.Position + deplacementVertical);
                this._structClimb.setClimbDown();
                // Passing below HeightMax means the bottom of the ladder is reached.
                if (this.Position.Y > this._structClimb._entityLadder.HeightMax)
                {
                    setPosition(this.Position + new Vector2(-8, 0));
                    this.changePlayerState(ePlayerState.Idle);
                }
            }
            else
            {
                this._structClimb.setClimbIdle();
            }

            // Letting go of the ladder consumes the Jump press, so it cannot trigger a jump after
            // landing.
            if(this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
            {
                this.changePlayerState(ePlayerState.Fall);
                this._bInputGameActionReleased[(int)GameAction.Jump] = false;
            }
        }
        /// <summary>
        /// Fires once on entry and keeps running; stopping ends in Idle or IdleShoot, and the
        /// animation's end chains into the next run-shoot animation if a shot is queued, else back
        /// to Run.
        /// </summary>
        private void updateStateRunShoot()
        {
            if (this._bPreState)
            {
                this._bPreState = false;
                this._bInputGameActionReleased[(int)GameAction.Shoot] = false;
                this._bShootAgain = false;

                Vector2 spawnPosition = this.Position;
                int verticalOffset = 12;
                int horizontalOffset = 30;

                if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                {
                    spawnPosition += new Vector2(0, verticalOffset);
                }
                else
                {
                    spawnPosition += new Vector2(horizontalOffset, verticalOffset);
                }

                shoot(spawnPosition, (int)this._playerDirection);
            }

            if (this._bInputGameActionPressed[(int)GameAction.Shoot] && this._bInputGameActionReleased[(int)GameAction.Shoot])
                this._bShootAgain = true;

            bool bChangeState = false;

            if (this._bInputGameActionPressed[(int)GameAction.Left])
            {
                setPosition(this.Position - this._v2RunningSpeed);
                this._playerDirection = ePlayerDirection.eDirectionLeft;
            }
            else if (this._bInputGameActionPressed[(int)GameAction.Right])
            {
                setPosition(this.Position + this._v2RunningSpeed);
                this._playerDirection = ePlayerDirection.eDirectionRight;
            }
            else
            {
                // No direction held means running stops; handled after the Jump check so that it
                // wins over Jump.
                bChangeState = true;
            }

            if (this._bInputGameActionPressed[(int)GameAction.Jump] && this._bInputGameActionReleased[(int)GameAction.Jump])
            {
                this.changePlayerState(ePlayerState.Jump);
            }
            if (bChangeState == true)
            {
                if (this._bShootAgain)
                    this.changePlayerState(ePlayerState.IdleShoot);
                else
                    this.changePlayerState(ePlayerState.Idle);
            }
            else if (this._bAnimationOver)
            {
                if (this._bShootAgain)
                {
                    // Example: a start of 8 becomes 11 and then 1 after modulo 10, staying inside
                    // the ten run-shoot animations; re-entering RunShoot fires the next bullet.
                    this._structRunShoot._iFrameStart += 3;
                    this._structRunShoot._iFrameStart %= 10;
                    this.changePlayerState(ePlayerState.RunShoot);
                }
                else
                {
                    this.changePlayerState(ePlayerState.Run);
                }
            }

            Physics.CollisionResult res = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(this._dshPhysicShape, PHYSIC_GROUP_PLATFORM);
            if (res != null)
            {
                setPosition(this.Position + res.Overlap);
            }
        }
        /// <summary>
        /// Draws the animation for the current state and stores in _bAnimationOver whether it
        /// ended, which the next update reads. The dash states add three pink afterimages, the
        /// climb state plays forward, reversed or frozen, and the hitbox polygon is drawn last.
        /// </summary>
        public override void render()
        {
            int iIdTexture = -1;
            int iIdSprite = -1;
            Vector2 posDecal = new Vector2();
            SpriteEffects options = SpriteEffects.None;
            // The "Right" animations are mirrored for the left facing.
            if (this._playerDirection == ePlayerDirection.eDirectionLeft)
                options = SpriteEffects.FlipHorizontally;

            switch (this._playerState)
            {
                case ePlayerState.Run:
                    // Only the run, idle, hurt, jump and fall states pass _tintColor, so the
                    // invincibility blink shows only in those states.
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDRunRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.RunShoot:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iRunShootAnimationID[this._structRunShoot._iFrameStart], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.Idle:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDIdleRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.IdleShoot:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDIdleShootRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.Hurt:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDHurtRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.Jump:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDJumpRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.JumpShoot:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDJumpOrFallShootRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.Fall:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDFallRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.FallShoot:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDJumpOrFallShootRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options, this._tintColor);
                    break;
                case ePlayerState.StopDash:
                    iIdTexture = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight]).indexTexture;
                    // Before the first display the frame is -1, so frame 0's offset and the first
                    // sprite are used instead.
                    if (this._iAnimationCurrentFrame != -1)
                    {
                        posDecal = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight]).getOffset(this._iAnimationCurrentFrame);
                        iIdSprite = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight]).getIndexSprite(this._iAnimationCurrentFrame);
                    }
                    else
                    {
                        posDecal = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight]).getOffset(0);
                        iIdSprite = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight]).idFirstSprite;
                    }


                    // Afterimages are drawn farthest first so nearer ones overlap them; trail
                    // positions are world positions, so the camera is subtracted and the frame
                    // offset added.
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[2] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[1] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[0] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStopDashRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.StartDash:
                    iIdTexture = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight]).indexTexture;
                    if (this._iAnimationCurrentFrame != -1)
                    {
                        posDecal = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight]).getOffset(this._iAnimationCurrentFrame);
                        iIdSprite = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight]).getIndexSprite(this._iAnimationCurrentFrame);
                    }
                    else
                    {
                        posDecal = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight]).getOffset(0);
                        iIdSprite = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight]).idFirstSprite;
                    }
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[2] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[1] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[0] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDStartDashRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.Dash:

                    iIdTexture = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight]).indexTexture;
                    if (this._iAnimationCurrentFrame != -1)
                    {
                        posDecal = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight]).getOffset(this._iAnimationCurrentFrame);
                        iIdSprite = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight]).getIndexSprite(this._iAnimationCurrentFrame);
                    }
                    else
                    {
                        posDecal = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight]).getOffset(0);
                        iIdSprite = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight]).idFirstSprite;
                    }
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[2] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[1] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    Visu.Instance.displaySprite(iIdTexture, iIdSprite, this._v2DashPreviousFramePosition[0] - World.Instance.CameraPosition + posDecal, options, Color.HotPink);
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDDashRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.WallLanding:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDWallLandRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.WallSliding:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDWallLoopRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.WallShoot:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDWallShootRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.WallJump:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDWallJumpRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.Climb:
                    // _bClimbUp and _bClimbDown come from the last updateStateClimb; with neither
                    // set, a single frame is drawn and _bAnimationOver is left unchanged.
                    if (this._structClimb._bClimbUp)
                        this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDClimb], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime);
                    else if (this._structClimb._bClimbDown)
                        this._bAnimationOver = Visu.Instance.displayReverseAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDClimb], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, SpriteEffects.None);
                    else
                    {
                        int iTextureId = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDClimb]).indexTexture;
                        int iFrame = this._iAnimationCurrentFrame;
                        // -1 before the first climb frame is clamped to 0 so the sprite lookup has
                        // a valid frame.
                        if (iFrame < 0)
                            iFrame = 0;
                        int iSpriteId = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDClimb]).getIndexSprite(iFrame);
                        Vector2 v2Offset = Visu.Instance.getAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIDClimb]).getOffset(iFrame);
                        Visu.Instance.displaySprite(iTextureId, iSpriteId, ScreenPosition + v2Offset);
                    }
                    break;
                case ePlayerState.StartMission:
                    // Drawn at the fixed screen position from init, not at the player's screen
                    // position.
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIdMissionStart], this._v2MissionAnimationPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime);
                    break;
                case ePlayerState.Teleport:
                    this._bAnimationOver = Visu.Instance.displayAnimation(this._iAnimationId[(int)eAnimationIndex.eAnimIdTeleportRight], this.ScreenPosition, ref this._iAnimationCurrentFrame, ref this._iAnimationCurrentTime, options);
                    break;
                case ePlayerState.Dead:
                    // Dead shows only the mission failed sprite; the player body is not drawn.
                    Visu.Instance.displaySprite(this._iIdTextureMissionFailed, this._iIdSpriteMissionFailed, this._v2MissionAnimationPosition);
                    break;
            }

            // The box is in world coordinates; subtracting the camera from each of its four
            // corners puts it on screen.
            Vector2[] hitbox = this._dshPhysicShape.getOrientedBoundingBox();
            for (int i = 0; i < 4; i += 1)
                hitbox[i] -= World.Instance.CameraPosition;
            Visu.Instance.displayPolygon(hitbox);
        }
        /// <summary>
        /// Disables collisions, spawns the explosion at Position + (15, 18) and enters Dead;
        /// activate re-enables collisions.
        /// </summary>
        public override void die()
        {
            this._dshPhysicShape._bCollisionEnable = false;
            Manager.ExplosionManager.Instance.activate(this._iIdAnimationExplosion, this.Position + this._v2AnimationExplosionOffset);
            this.changePlayerState(ePlayerState.Dead);
        }
        /// <summary>
        /// Bullet velocity is (10 × direction, 0), so direction must be +1 or -1 for a 10 px per
        /// update horizontal shot; 400 and Damages are passed on to BulletManager as they are.
        /// </summary>
        private void shoot(Vector2 spawnPosition,int direction)
        {
            Manager.BulletManager.Instance.activate(this._iIdTextureBullet, this._iIdSpriteBullet, 400, this.Damages, Vector2.UnitX * direction * 10, spawnPosition, eSide.eSidePlayer);
        }
        /// <summary>
        /// True when the point X + 15 lies strictly between the ladder's PositionXMin and
        /// PositionXMax.
        /// </summary>
        private bool canClimb(LadderEntity e)
        {
            // Example: X = 100 gives 115, inside a ladder from 100 to 130; with X = 116 the point
            // is 131 and the test fails.
            int i = (int)this._v2Position.X + 15;
            if (i > e.PositionXMin && i < e.PositionXMax) { return true; }
            else return false;
        }
        /// <summary>
        /// Keeps afterimages 0, 1 and 2 at most 10, 20 and 30 px from the player, pulling them onto
        /// the line from the player toward afterimage 0 when they fall behind.
        /// </summary>
        private void updateDashEffectPosition()
        {
            float distance = (this._v2DashPreviousFramePosition[0] - this.Position).Length();
            Vector2 direction = this._v2DashPreviousFramePosition[0] - this.Position;
            direction.Normalize();
            // Example: dashing right 6 px per update from x = 0 with all afterimages at 0: at x =
            // 6 none move; at x = 12 afterimage 0 (12 px away) moves to x = 2.
            if (distance > 10.0f)
            {
                this._v2DashPreviousFramePosition[0] = this.Position + direction * 10.0f;
            }
            distance = (this._v2DashPreviousFramePosition[1] - this.Position).Length();
            if (distance > 20.0f)
            {
                this._v2DashPreviousFramePosition[1] = this.Position + direction * 10.0f * 2.0f;
            }
            distance = (this._v2DashPreviousFramePosition[2] - this.Position).Length();
            if (distance > 30.0f)
            {
                this._v2DashPreviousFramePosition[2] = this.Position + direction * 10.0f * 3.0f;
            }
        }
        /// <summary>
        /// Pulls the nearest afterimage not yet on the player toward it by the dash speed length (6
        /// px); only one afterimage moves per call, and the next starts once the previous has
        /// reached the player.
        /// </summary>
        private void updateStopDashEffectPosition()
        {
            float fSpeedOfDash = this._v2DashingSpeed.Length();
            Vector2 v2Tmp;  
            // Example: afterimage 0 10 px away moves to 4 px, then snaps onto the player because 4
            // ≤ 6, and afterimage 1 starts moving on the following call.
            if (this.Position != this._v2DashPreviousFramePosition[0])
            {
                v2Tmp = this._v2DashPreviousFramePosition[0] - this.Position;
                if (v2Tmp.Length() <= fSpeedOfDash)
                {
                    this._v2DashPreviousFramePosition[0] = this.Position;
                }
                else
                {
                    v2Tmp.Normalize();
                    this._v2DashPreviousFramePosition[0] -= v2Tmp * fSpeedOfDash;
                }
            }
            else if (this.Position != this._v2DashPreviousFramePosition[1])
            {
                v2Tmp = this._v2DashPreviousFramePosition[1] - this.Position;
                if (v2Tmp.Length() <= fSpeedOfDash)
                {
                    this._v2DashPreviousFramePosition[1] = this.Position;
                }
                else
                {
                    v2Tmp.Normalize();
                    this._v2DashPreviousFramePosition[1] -= v2Tmp * fSpeedOfDash;
                }
            }
            else if (this.Position != this._v2DashPreviousFramePosition[2])
            {
                v2Tmp = this._v2DashPreviousFramePosition[2] - this.Position;
                if (v2Tmp.Length() <= fSpeedOfDash)
                {
                    this._v2DashPreviousFramePosition[2] = this.Position;
                }
                else
                {
                    v2Tmp.Normalize();
                    this._v2DashPreviousFramePosition[2] -= v2Tmp * fSpeedOfDash;
                }
            }
        }
    }
}
