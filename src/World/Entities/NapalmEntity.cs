/*
 * Runs a hazard that rises from its start point with steadily falling speed, bursts into four
 * shrapnel after LifeTime milliseconds, waits RespawnTime milliseconds unseen, then starts over
 * from the same point. Both states use _bPreState for their one-time entry setup. die() moves the
 * hazard into the waiting state rather than removing it. The shrapnel entities are created once in
 * the constructor and reactivated at each burst.
 */
using Microsoft.Xna.Framework;

using GE.Visualisation;
using GE.Manager;
using GE.Physics;
using GE.Physics.Shapes;
using GE.TimeClock;

namespace GE.World.Entities
{
    class NapalmEntity : EnemyEntity
    {
        #region types
        private enum eState
        {
            eStateNapalm = 0,
            eStateWaitRespawn,
            eStateCount
        }
        #endregion

        #region consts
        /// <summary>
        /// Number of shrapnel slots; the burst code fills the four slots by index.
        /// </summary>
        private const int SHRAPNEL_COUNT = 4;
        #endregion

        #region members
        private eState _innerState;
        private int _iRespawnTime;
        private int _iRespawnLastTime;

        private int _iIdTexture;
        private int _iIdSprite;

        private int _iMaxSpeed;
        private int _iLifeTime;

        /// <summary>
        /// Spawn point captured on activate; each rise and each wait starts from here.
        /// </summary>
        private Vector2 _v2StartPosition;
        private int _iNapalmBirthTime;

        private bool _bPreState;

        private ShrapnelEntity[] _shrapnel;

        private int _iIdAnimationExplosion;
        private Vector2 _v2AnimationOffset;

        private int _iShrapnelDamages;
        #endregion

        #region Properties
        public int RespawnTime
        {
            set
            {
                _iRespawnTime = value;
            }
        }

        public int LifeTime
        {
            set
            {
                _iLifeTime = value;
            }
        }

        public int MaxSpeed
        {
            set
            {
                _iMaxSpeed = value;
            }
        }

        public int ShrapnelDamages 
        {
            set 
            {
                _iShrapnelDamages = value;
            }
        
        }
        #endregion

        #region methods

        #region contruction / destruction

        public NapalmEntity()
        {
            _iIdTexture = -1;
            _iIdSprite = -1;

            // Zero size and collision off until init sizes it and activate enables it.
            _shape = Physics.Physics.Instance.createDynamicRectangle(0, 0, Vector2.Zero, this);
            _shape._bCollisionEnable = false;
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            _shrapnel = new ShrapnelEntity[SHRAPNEL_COUNT];

            for (int i = 0; i < SHRAPNEL_COUNT; ++i)
                _shrapnel[i] = World.Instance.createBlankShrapnel();

            _iRespawnTime = -1;
            _iRespawnLastTime = -1;

            // Stays -1 until the ShrapnelDamages property is set; it is copied to each shrapnel at
            // every burst.
            _iShrapnelDamages = -1;
        }

        public override void init()
        {
            _iIdTexture = Visu.Instance.loadTilset("enemysheet.xml");
            _iIdSprite = Visu.Instance.getSpriteId(_iIdTexture, "napalm");

            _iIdAnimationExplosion = Visu.Instance.getAnimationID("Little_Explosion");

            _shape.resize(Visu.Instance.getSpriteWidth(_iIdTexture, _iIdSprite), Visu.Instance.getSpriteHeight(_iIdTexture, _iIdSprite));
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            int iSizeX = Visu.Instance.getSpriteWidth(_iIdTexture, _iIdSprite);
            int iSizeY = Visu.Instance.getSpriteHeight(_iIdTexture, _iIdSprite);

            // Half the sprite size, so the explosion is centred on the sprite.
            _v2AnimationOffset = new Vector2(iSizeX / 2, iSizeY / 2);

            base.init();
        }

        public override void activate()
        {
            _shape._bCollisionEnable = true;
            _shape._v2position = _v2Position;

            // Activation always starts a fresh rise; _bPreState makes the first update reset the
            // birth time.
            _innerState = eState.eStateNapalm;
            _v2StartPosition = _v2Position;

            _bPreState = true;
            _bActive = true;
        }
        #endregion

        #region update
        public override void update()
        {
            switch(_innerState)
            {
                case eState.eStateNapalm:
                    updateStateNapalm();
                    break;
                case eState.eStateWaitRespawn:
                    updateStateWaitRespawn();
                    break;
                default:
                    break;
            }

            // hurt player, unless waiting to respawn
            CollisionResult result = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlayer);

            // The collision test runs every frame, but damage is dealt only while the shape's
            // collision is enabled.
            if (result != null && _shape._bCollisionEnable)
            {
                World.Instance.PlayerEntity.hurt(_iDamages);
            }
        }

        public void updateStateNapalm()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iNapalmBirthTime = Clock.instance.millisecs;

                // Each rise restarts at the spawn point.
                _v2Position = _v2StartPosition;
            }

            float fElapsedTime = Clock.instance.millisecs - _iNapalmBirthTime;
            float fProgression = fElapsedTime / _iLifeTime;
            // Upward speed falls linearly from MaxSpeed to 0 over the lifetime, in pixels per
            // frame. Example: LifeTime 2000 and MaxSpeed 6 give 4.5 px at 500 ms and 0 at 2000 ms.
            float accelerationSpeed = (1.0f - fProgression) * _iMaxSpeed;

            _v2Position.Y -= accelerationSpeed;

            _shape._v2position = _v2Position;

            if (fElapsedTime >= _iLifeTime)
            {
                // Four shrapnel leave from the current position with horizontal speeds +2, -2, +3
                // and -3 and the same vertical speed of 5.
                _shrapnel[0].activate(_v2Position, new Vector2(2.0f, 5.0f));
                _shrapnel[0].Damages = _iShrapnelDamages;

                _shrapnel[1].activate(_v2Position, new Vector2(-2.0f, 5.0f));
                _shrapnel[1].Damages = _iShrapnelDamages;

                _shrapnel[2].activate(_v2Position, new Vector2(3.0f, 5.0f));
                _shrapnel[2].Damages = _iShrapnelDamages;

                _shrapnel[3].activate(_v2Position, new Vector2(-3.0f, 5.0f));
                _shrapnel[3].Damages = _iShrapnelDamages;

                // Here die() only switches to the waiting state, and the entity stays active.
                die();
            }
        }
        
        public void updateStateWaitRespawn()
        {
            if (_bPreState)
            {
                _iRespawnLastTime = Clock.instance.millisecs;
                _bPreState = false;

                // Moved back to the spawn point at once, with the shape moved along with it.
                _v2Position = _v2StartPosition;
                _shape._v2position = _v2StartPosition;
            }

            // After RespawnTime ms the rise restarts and collision comes back on.
            if (Clock.instance.millisecs >= _iRespawnLastTime + _iRespawnTime)
            {
                _innerState = eState.eStateNapalm;
                _bPreState = true;
                _shape._bCollisionEnable = true;
            }
        }
        #endregion

        #region render
        public override void render()
        {
            switch (_innerState)
            {
                case eState.eStateNapalm:
                    Visu.Instance.displaySprite(_iIdTexture, _iIdSprite, ScreenPosition);
                    break;
                // Nothing is drawn while waiting to respawn.
                default:
                    break;
            }
        }
        #endregion

        #region public

        public override void die()
        {
            _innerState = eState.eStateWaitRespawn;
            _bPreState = true;
            // Out of sight while waiting, so it can neither hurt nor be shot.
            _shape._bCollisionEnable = false;

            // The explosion is placed at the sprite centre using the offset computed in init.
            ExplosionManager.Instance.activate(_iIdAnimationExplosion, Position + _v2AnimationOffset);
        }
        #endregion

        #endregion
    }
}
