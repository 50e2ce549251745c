/*
 * Wall turret enemy that loops closed, opening, open, closing. update runs the handler for the
 * current state, and render draws it. In the opening and closing states render stores the
 * animation's end flag, and the handlers read that flag to move on, so render must keep running
 * for those transitions. While open, the turret fires four bullets in a fan 500 ms apart, then
 * closes. It takes damage only while open, and it hurts any player touching it on every update.
 * Direction and position must be set before init, which fixes the bullet spawn point.
 */
using GE.Physics.Shapes;
using GE.TimeClock;
using GE.Physics;
using GE.Visualisation;
using Microsoft.Xna.Framework;
using GE.Manager;
using Microsoft.Xna.Framework.Graphics;

namespace GE.World.Entities
{
    class WallShooter : EnemyEntity
    {
        /// <summary>
        /// eStateNone holds from construction until activate, and neither update nor render acts in
        /// that state.
        /// </summary>
        private enum eState
        {
            eStateOpen = 0,
            eStateClose,
            eStateOpening,
            eStateClosing,
            eStateNone,
            eStateCount
        }
        /**
         * consts
         */
        private const int TIME_BETWEEN_SHOOT = 500;

        /**
         * member variables
         */
        private eState _innerState;
        private int _iIdTextureClose;
        private int _iIdSpriteClose;
        private int _iIdTextureOpen;
        private int _iIdSpriteOpen;
        private int _iIdAnimOpening;
        private int _iIdAnimClosing;
        private Vector2 _v2OffsetPositionOpen;
        private int _iIdTextureBullet;
        private int _iIdSpriteBullet;
        /// <summary>
        /// Left at -1, the closed phase ends on its first update: the start time t is always
        /// greater than t - 1.
        /// </summary>
        private int _iTimeClosed;
        private int _iStartTimeClose;
        private int _iTimeLastShoot;
        /// <summary>
        /// The sign sets facing. A positive value flips the sprites horizontally and sends bullets
        /// toward +x; a negative value sends them toward -x.
        /// </summary>
        private int _iDirection;
        private bool _bAnimationOver;
        /// <summary>
        /// This and the next field are passed by ref to displayAnimation, which advances them frame
        /// by frame.
        /// </summary>
        private int _iAnimCurrentFrame;
        private int _iAnimCurrentTime;
        /// <summary>
        /// True on the first update in a state, so that entry steps such as taking a timestamp run
        /// once.
        /// </summary>
        private bool _bPreState;
        private int _iShootCount;
        private Vector2 _v2BulletSpawnPosition;
        private int _iIdAnimationExplosion;
        private Vector2 _v2PositionExplosionOffset;
        private int _iBulletDamages;

        /**
         * properties
         */
        public int TimeClosed
        {
            set { this._iTimeClosed = value; }
        }

        /// <summary>
        /// Must be set before init, because init uses the direction to place the bullet spawn
        /// point.
        /// </summary>
        public int Direction
        {
            set
            {
                this._iDirection = value;
            }
        }

        public int BulletDamages
        {
            set { _iBulletDamages = value; }
        }

        /*
         * methods
         */

        public WallShooter()
            : base()
        {
            this._innerState = eState.eStateNone;
            this._iIdAnimClosing = -1;
            this._iIdAnimOpening = -1;
            this._iIdSpriteClose = -1;
            this._iIdSpriteOpen = -1;
            this._iIdTextureClose = -1;
            this._iIdTextureOpen = -1;
            this._iTimeClosed = -1;
            this._iStartTimeClose = -1;
            this._iTimeLastShoot = -1;
            this._iDirection = 1;
            this._iAnimCurrentTime = -1;
            this._iAnimCurrentFrame = -1;
            this._iIdSpriteBullet = -1;
            this._iIdTextureBullet = -1;
            this._iIdAnimationExplosion = -1;
            this._v2PositionExplosionOffset = Vector2.Zero;
            this._entityType = eEntityType.eEntityEnemy;
        }

        public override void init()
        {
            _iIdTextureClose = Visu.Instance.loadTilset("enemysheet.xml");
            _iIdSpriteClose = Visu.Instance.getSpriteId(_iIdTextureClose, "wall_shooter_1");
            _iIdTextureOpen = _iIdTextureClose;
            _iIdSpriteOpen = Visu.Instance.getSpriteId(_iIdTextureClose, "wall_shooter_4");
            _iIdAnimClosing = Visu.Instance.getAnimationID("Wall_Shooter_Close");
            _iIdAnimOpening = Visu.Instance.getAnimationID("Wall_Shooter_Open");
            _iIdAnimationExplosion = Visu.Instance.getAnimationID("Little_Explosion");

            _iIdTextureBullet = _iIdTextureClose;
            _iIdSpriteBullet = Visu.Instance.getSpriteId(_iIdTextureBullet, "wall_shooter_bullet");


            int width = Visu.Instance.getSpriteWidth(_iIdTextureClose, _iIdSpriteClose);
            int height = Visu.Instance.getSpriteHeight(_iIdTextureClose, _iIdSpriteClose);

            // The static rectangle uses the closed sprite's size at the current position and never
            // moves.
            _shape = Physics.Physics.Instance.createStaticRectangle(width, height, Vector2.Zero, _v2Position, 0.0f, this);
            // The enemy group, which the hero's bullets test against.
            _shape._iGroup = (int)ePhysicGroup.ePhysicEnemy;

            int widthOpen = Visu.Instance.getSpriteWidth(_iIdTextureOpen, _iIdSpriteOpen);
            int heightBullet = Visu.Instance.getSpriteHeight(_iIdTextureBullet, _iIdSpriteBullet);
            // The closed width minus the open width shifts the narrower open sprite. Example:
            // closed 32, open 24 gives an offset of (8, 0).
            _v2OffsetPositionOpen = new Vector2(width - widthOpen, 0);
            // Bullets spawn just past the open sprite and centred vertically. Example: a height of
            // 32 and a bullet height of 8 give y = 12.
            _v2BulletSpawnPosition = new Vector2(widthOpen, height / 2 - heightBullet / 2);
            // The spawn point is turned into world coordinates once, so moving the turret after
            // init does not move it.
            if (_iDirection > 0)
                _v2BulletSpawnPosition = _v2Position + _v2BulletSpawnPosition;
            else
                _v2BulletSpawnPosition = _v2Position + new Vector2(-widthOpen + 8, height / 2 - heightBullet / 2);
            int heightOpen = Visu.Instance.getSpriteHeight(_iIdTextureOpen, _iIdSpriteOpen);
            _v2PositionExplosionOffset = new Vector2(0, heightOpen / 2);

            // Runs after the shape has been created.
            base.init();
        }
        public override void activate()
        {
            // Resets the turret to closed with _bPreState true, so the close timer starts on the
            // next update.
            _innerState = eState.eStateClose;
            _bActive = true;
            _bAnimationOver = false;
            _bPreState = true;
            _shape._bCollisionEnable = true;
        }
        public override void update()
        {

            switch (_innerState)
            {
                case eState.eStateClose:
                    updateStateClose();
                    break;
                case eState.eStateClosing:
                    updateStateClosing();
                    break;
                case eState.eStateOpen:
                    updateStateOpen();
                    break;
                case eState.eStateOpening:
                    updateStateOpening();
                    break;
            }
            // Anything in the player group touching the turret is hurt every frame, whatever the
            // turret's state.
            CollisionResult result = Physics.Physics.Instance.checkFirstRegisteredCollisionEx(_shape, (int)ePhysicGroup.ePhysicPlayer);
            if (result != null)
                result.Entity.hurt(_iDamages);
        }
        private void updateStateClose()
        {
            if (_bPreState)
            {
                _bPreState = false;
                _iStartTimeClose = Clock.instance.millisecs;
            }
            // Example: with TimeClosed 2000 and the closed state entered at 10,000 ms, opening
            // starts once the clock passes 12,000.
            if (Clock.instance.millisecs > _iStartTimeClose + _iTimeClosed)
            {
                _innerState = eState.eStateOpening;
                _bPreState = true;
            }
        }
        private void updateStateOpening()
        {
            // The end flag is set by render, so this transition happens on an update that follows
            // the frame where the animation finished.
            if (_bAnimationOver)
            {
                _innerState = eState.eStateOpen;
                _bPreState = true;
            }
        }
        private void updateStateOpen()
        {
            if (_bPreState)
            {
                _bPreState = false;
                // Starting the shot timer on entry delays the first bullet by 500 ms.
                _iTimeLastShoot = Clock.instance.millisecs;
                _iShootCount = 0;
            }
            // After the fourth bullet (count 4) and another 500 ms, the turret starts closing. If
            // it entered open at t = 0, shots land just after 500, 1000, 1500 and 2000, and
            // closing begins just after 2500.
            if (_iShootCount == 4 && Clock.instance.millisecs > _iTimeLastShoot + TIME_BETWEEN_SHOOT)
            {
                _innerState = eState.eStateClosing;
                _bPreState = false;
            }
            if (Clock.instance.millisecs > _iTimeLastShoot + TIME_BETWEEN_SHOOT)
            {
                switch (_iShootCount)
                {
                    // All four shots share the texture, damage and spawn point. Only the velocity
                    // changes, from (2,-3) through (3,-1) and (3,1) to (2,3), with x multiplied by
                    // the direction, so the shots sweep from upward to downward.
                    case 0:
                        BulletManager.Instance.activate(_iIdTextureBullet, _iIdSpriteBullet, 2000, _iBulletDamages, new Vector2(_iDirection * 2, -3), _v2BulletSpawnPosition, eSide.eSideEnemy);
                        break;
                    case 1:
                        BulletManager.Instance.activate(_iIdTextureBullet, _iIdSpriteBullet, 2000, _iBulletDamages, new Vector2(_iDirection * 3, -1), _v2BulletSpawnPosition, eSide.eSideEnemy);
                        break;
                    case 2:
                        BulletManager.Instance.activate(_iIdTextureBullet, _iIdSpriteBullet, 2000, _iBulletDamages, new Vector2(_iDirection * 3, 1), _v2BulletSpawnPosition, eSide.eSideEnemy);
                        break;
                    case 3:
                        BulletManager.Instance.activate(_iIdTextureBullet, _iIdSpriteBullet, 2000, _iBulletDamages, new Vector2(_iDirection * 2, 3), _v2BulletSpawnPosition, eSide.eSideEnemy);
                        break;
                }
                _iShootCount++;
                _iTimeLastShoot = Clock.instance.millisecs;
            }
        }
        private void updateStateClosing()
        {
            if (_bAnimationOver)
            {
                _innerState = eState.eStateClose;
                _bPreState = true;
            }
        }
        public override void render()
        {
            switch (_innerState)
            {
                // Static states only draw a sprite. The animated states keep displayAnimation's
                // return value, which drives the state change in update.
                case eState.eStateClose:
                    if (_iDirection > 0)
                        Visu.Instance.displaySprite(_iIdTextureClose, _iIdSpriteClose, ScreenPosition, SpriteEffects.FlipHorizontally);
                    else
                        Visu.Instance.displaySprite(_iIdTextureClose, _iIdSpriteClose, ScreenPosition);
                    break;
                case eState.eStateClosing:
                    // Facing right, the animation is flipped and drawn at the open offset shifted
                    // left by 4. Facing left, it is drawn at ScreenPosition.
                    if (_iDirection > 0)
                        _bAnimationOver = Visu.Instance.displayAnimation(_iIdAnimClosing, ScreenPosition + _v2OffsetPositionOpen - new Vector2(4, 0), ref _iAnimCurrentFrame, ref _iAnimCurrentTime, SpriteEffects.FlipHorizontally);
                    else
                        _bAnimationOver = Visu.Instance.displayAnimation(_iIdAnimClosing, ScreenPosition, ref _iAnimCurrentFrame, ref _iAnimCurrentTime);

                    break;
                case eState.eStateOpen:
                    if (_iDirection > 0)
                        Visu.Instance.displaySprite(_iIdTextureOpen, _iIdSpriteOpen, ScreenPosition, SpriteEffects.FlipHorizontally);
                    else
                        Visu.Instance.displaySprite(_iIdTextureOpen, _iIdSpriteOpen, ScreenPosition + _v2OffsetPositionOpen);
                    break;
                case eState.eStateOpening:
                    if (_iDirection > 0)
                        _bAnimationOver = Visu.Instance.displayAnimation(_iIdAnimOpening, ScreenPosition + _v2OffsetPositionOpen - new Vector2(4, 0), ref _iAnimCurrentFrame, ref _iAnimCurrentTime, SpriteEffects.FlipHorizontally);
                    else
                        _bAnimationOver = Visu.Instance.displayAnimation(_iIdAnimOpening, ScreenPosition, ref _iAnimCurrentFrame, ref _iAnimCurrentTime);
                    break;
            }
        }
        public override void die()
        {
            // Disabling the shape stops further contact hits and bullet hits. The explosion is
            // placed half the open height below Position.
            _shape._bCollisionEnable = false;
            _bActive = false;
            ExplosionManager.Instance.activate(_iIdAnimationExplosion, Position + _v2PositionExplosionOffset);
        }
        public override void hurt(int damages)
        {
            // Hits are ignored in every state except open, so a closed or moving turret cannot be
            // damaged. HP at or below 0 calls die.
            if (_innerState != eState.eStateOpen)
                return;
            HP -= damages;
            if (HP <= 0)
                die();
        }
    }
}
