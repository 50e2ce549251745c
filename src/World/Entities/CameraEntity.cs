/*
 * Keeps a view position that follows the player: it can glide toward a requested centre at 5 units
 * per update and also nudges itself so the player stays inside a central safe zone of the screen.
 * The position is the view's top-left corner in world coordinates, since the player's screen
 * position is the player position minus it. init sets the safe-zone margins from the screen size
 * and centres the view on the player on each unlocked axis. update first steps toward any pending
 * target and then pushes the view on unlocked axes; setCenterX and setCenterY queue targets, while
 * setOnPlayer moves the view at once.
 */
using System;

namespace GE.World.Entities
{
    class CameraEntity : WorldEntity
    {
        #region Attribute

        /// <summary>
        /// Margins in screen pixels from the view's top-left; the player is inside the zone while
        /// between min and max on both axes. They are all zero until init runs.
        /// </summary>
        private int _iXMinThreshold;
        private int _iXMaxThreshold;
        private int _iYMinThreshold;
        private int _iYMaxThreshold;

        /// <summary>
        /// Bit flags tested with &amp;, so vertical and horizontal locks can be set together.
        /// </summary>
        private eLockedDirection _lockDirection;

        /// <summary>
        /// True means there is no pending target on that axis; the constructor sets both so update
        /// does not move toward the zero target.
        /// </summary>
        private bool _bTargetXReached;
        private bool _bTargetYReached;
        private Microsoft.Xna.Framework.Vector2 _v2Target;

        public eLockedDirection LockedDirection
        {
            set { _lockDirection = value; }
        }

        /// <summary>
        /// The comparisons are strict, so a player exactly on a margin still counts as inside. The
        /// lock flags are not consulted here.
        /// </summary>
        public bool IsPlayerInSafeZone
        {
            get
            {
                Microsoft.Xna.Framework.Vector2 pos = World.Instance.PlayerEntity.Position - _v2Position;

                if (_iYMinThreshold - pos.Y > 0)
                    return false;
                if (pos.Y - _iYMaxThreshold > 0)
                    return false;
                if (_iXMinThreshold - pos.X > 0)
                    return false;
                if (pos.X - _iXMaxThreshold > 0)
                    return false;

                return true;
            }
        }
        #endregion

        #region Access

        public void setCenterX(float x)
        {
            // Stores the top-left that centres x on screen; with a screen width of 800 and x 1000
            // the target is 600. ScreenWidth / 2 is integer division.
            _v2Target.X = x - GE.Visualisation.Visu.Instance.ScreenWidth / 2;
            _bTargetXReached = false;
        }

        public void setCenterY(float y)
        {
            _v2Target.Y = y - GE.Visualisation.Visu.Instance.ScreenHeight / 2;
            _bTargetYReached = false;
        }

        /// <summary>
        /// Moves both axes at once, ignoring the locks. The pending-target flags are left as they
        /// are, so a target queued earlier is still approached on later updates.
        /// </summary>
        public void setOnPlayer()
        {
            _v2Position = World.Instance.PlayerPosition - new Microsoft.Xna.Framework.Vector2(GE.Visualisation.Visu.Instance.ScreenWidth / 2,
                                                                                              GE.Visualisation.Visu.Instance.ScreenHeight / 2);
        }
        #endregion

        #region Constructor

        public CameraEntity()
        {
            _bTargetXReached = true;
            _bTargetYReached = true;

            _v2Position = new Microsoft.Xna.Framework.Vector2(0, 0);
            _iXMaxThreshold = 0;
            _iXMinThreshold = 0;
            _iYMaxThreshold = 0;
            _iYMinThreshold = 0;

            _lockDirection = eLockedDirection.eLockedNone;
        }
	    #endregion

        #region Methods

        public override void init()
        {
            // With an 800-wide screen the min is 320 and the max 480, leaving the middle 160
            // pixels as the horizontal safe band; the max is width minus min so the band stays
            // centred.
            _iXMinThreshold = (int)(GE.Visualisation.Visu.Instance.ScreenWidth * 0.4f);
            _iXMaxThreshold = GE.Visualisation.Visu.Instance.ScreenWidth - _iXMinThreshold;
            _iYMinThreshold = (int)(GE.Visualisation.Visu.Instance.ScreenHeight * 0.4f);
            _iYMaxThreshold = GE.Visualisation.Visu.Instance.ScreenHeight - _iYMinThreshold;

            // Only unlocked axes are centred on the player; a locked axis keeps whatever position
            // it already had.
            if ((_lockDirection & eLockedDirection.eLockedVertical) == eLockedDirection.eLockedNone)
            {
                _v2Position.Y = World.Instance.PlayerPosition.Y - GE.Visualisation.Visu.Instance.ScreenHeight / 2;
            }

            if ((_lockDirection & eLockedDirection.eLockedHorizontal) == eLockedDirection.eLockedNone)
            {
                _v2Position.X = World.Instance.PlayerPosition.X - GE.Visualisation.Visu.Instance.ScreenWidth / 2;
            }

        }

        public override void update()
        {
            float fSpeed;
            if (_bTargetXReached == false)
            {
                // A positive difference means the view is past the target toward larger X, so it
                // moves back 5 per update; once within 5 it snaps to the target and marks it
                // reached. Example: position 612 and target 600 give 607, then 600.
                fSpeed = _v2Position.X - _v2Target.X;

                if (fSpeed > 0)
                {
                    if (fSpeed > 5)
                        _v2Position.X -= 5;
                    else
                    {
                        _v2Position.X = _v2Target.X;
                        _bTargetXReached = true;
                    }
                }
                else
                {
                    if (fSpeed < -5)
                        _v2Position.X += 5;
                    else
                    {
                        _v2Position.X = _v2Target.X;
                        _bTargetXReached = true;
                    }
                }
            }

            // Y is stepped toward its target the same way as X.
            if (_bTargetYReached == false)
            {
                fSpeed = _v2Position.Y - _v2Target.Y;

                if (fSpeed > 0)
                {
                    if (fSpeed > 5)
                        _v2Position.Y -= 5;
                    else
                    {
                        _v2Position.Y = _v2Target.Y;
                        _bTargetYReached = true;
                    }
                }
                else
                {
                    if (fSpeed < -5)
                        _v2Position.Y += 5;
                    else
                    {
                        _v2Position.Y = _v2Target.Y;
                        _bTargetYReached = true;
                    }
                }
            }

            // Uses the position after the target step, so both movements can add up in one update,
            // up to 10 units per axis.
            Microsoft.Xna.Framework.Vector2 playerScreenPos = World.Instance.PlayerEntity.Position - _v2Position;
            int iDelta = 0;


            if ((_lockDirection & eLockedDirection.eLockedVertical) == eLockedDirection.eLockedNone)
            {
                // If the player is above the top margin by iDelta, the view moves up by iDelta,
                // but at most 5 per update. Example: margin 240 and player screen Y 230 give a
                // delta of 10, so the view moves up 5 this update.
                iDelta = (int)(_iYMinThreshold - playerScreenPos.Y);

                if (iDelta > 0)
                    if (iDelta < 5)
                        _v2Position.Y -= iDelta;
                    else
                        _v2Position.Y -= 5;

                // The bottom margin works the same way; the int cast truncates, so an overshoot
                // smaller than one pixel gives 0 and no push.
                iDelta = (int)(playerScreenPos.Y - _iYMaxThreshold);

                if (iDelta > 0)
                    if (iDelta < 5)
                        _v2Position.Y += iDelta;
                    else
                        _v2Position.Y += 5;
            }

            // The horizontal push mirrors the vertical one, using the X margins.
            if ((_lockDirection & eLockedDirection.eLockedHorizontal) == eLockedDirection.eLockedNone)
            {
                iDelta = (int)(_iXMinThreshold - playerScreenPos.X);

                if (iDelta > 0)
                    if (iDelta < 5)
                        _v2Position.X -= iDelta;
                    else
                        _v2Position.X -= 5;

                iDelta = (int)(playerScreenPos.X - _iXMaxThreshold);

                if (iDelta > 0)
                    if (iDelta < 5)
                        _v2Position.X += iDelta;
                    else
                        _v2Position.X += 5;
            }
        }
        #endregion

    }

}
