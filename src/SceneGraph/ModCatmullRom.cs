/*
 * Moves a position along a Catmull-Rom spline through a list of timed waypoints, one step per
 * update call. It runs in one of three modes: single pass, looping, or back and forth. The four
 * indices p1 to p4 pick the control points, and the curve runs from p2 to p3.
 * computeInterpollation turns the clock time since the segment started into a 0..1 amount, and
 * once that amount reaches 1 the indices shift by one waypoint. _timeStartStep of -1 means the
 * path has not started yet, so the first update in each mode sets the indices and start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GE.Tools;
using Microsoft.Xna.Framework;
using GE.TimeClock;

namespace GE.SceneGraph
{
    class ModCatmullRom : Modifier
    {
        private bool _bUseSecondDerivate;
        private bool _bLoop;
        private bool _bBackAndForth;

        /// <summary>
        /// Each entry's m_time is the duration, in clock milliseconds, of the segment that ends at
        /// that waypoint. Forward segments read it through p3.
        /// </summary>
        public List<TimePosPair> _waypointList;

        /// <summary>
        /// Progress through the current segment. Any value of 1 or more makes the next update move
        /// on to the following segment.
        /// </summary>
        float _fAmount;
        /// <summary>
        /// Clock millisecond value when the current segment began, or -1 before the first update
        /// after construction or reset.
        /// </summary>
        int _timeStartStep;
        /// <summary>
        /// The start values 0,0,1,2 repeat the first waypoint as its own predecessor, which gives
        /// the opening segment a tangent.
        /// </summary>
        int p1, p2, p3, p4;
        int _timeBetweenWaypoint;
        /// <summary>
        /// Direction flags, used only in back-and-forth mode.
        /// </summary>
        bool _bBackward;
        bool _bForward;

        public ModCatmullRom() 
            : base()
        {
            _waypointList = new List<TimePosPair>();
            
            _fAmount = 0;
            _timeStartStep = -1;
            p1 = 0;
            p2 = 0;
            p3 = 1;
            p4 = 2;

            _bLoop = false;
            _bBackAndForth = false;

            _bBackward = false;
            _bForward = true;
        }

        /// <summary>
        /// Restores the start-of-path state so the next update starts again from the first
        /// waypoint. The mode flags and the waypoint list are kept.
        /// </summary>
        public void reset()
        {
            _fAmount = 0;
            _timeStartStep = -1;
            p1 = 0;
            p2 = 0;
            p3 = 1;
            p4 = 2;

            _bBackward = false;
            _bForward = true;
            _isOver = false;
        }

        override public void update()
        {
            // Loop takes precedence when both Loop and BackAndForth are set.
            if (_bLoop)
                updateLoop();
            else if (_bBackAndForth)
                updateBackAndForth();
            else updateSingle();
        }

        void updateLoop()
        {
            if (_timeStartStep == -1)
            {
                _timeStartStep = Clock.instance.millisecs;
                _timeBetweenWaypoint = _waypointList[p3].m_time;

                // Wrapping p1 to the last waypoint closes the curve through the first point. The
                // modulo keeps p4 valid for short lists; for example, with 2 waypoints p4 becomes
                // 2 % 2 = 0.
                p1 = _waypointList.Count - 1;
                p4 = p4 % _waypointList.Count;
            }

            // With 4 waypoints the indices step (3,0,1,2) then (0,1,2,3) then (1,2,3,0). On an
            // advancing frame the position snaps to the new p2, and interpolation resumes on the
            // next update.
            if (_fAmount >= 1)
            {
                _fAmount = 0;

                increaseIndexLoop();
                
                _timeStartStep = Clock.instance.millisecs;
                _timeBetweenWaypoint = _waypointList[p3].m_time;

                _v2Position = _waypointList[p2].m_position;

                if (_bUseSecondDerivate)
                    calculateOrientation(_waypointList[p1].m_position, _waypointList[p2].m_position, _waypointList[p3].m_position, _waypointList[p4].m_position, _fAmount);
            }
            else computeInterpollation();
        }

        void updateBackAndForth()
        {
            if (_timeStartStep == -1)
            {
                _timeStartStep = Clock.instance.millisecs;
                _timeBetweenWaypoint = _waypointList[p3].m_time;

                p1 = 0;
                p2 = p1; p3 = 1; 
                // p4 keeps its current value here and is only clamped for lists shorter than
                // three.
                if (p4 > _waypointList.Count - 1) p4 = _waypointList.Count - 1;
            }

            if (_fAmount >= 1)
            {
                // At the last waypoint the indices are mirrored, giving (3,3,2,1) with 4
                // waypoints. A p4 below zero is clamped to 0.
                if (_bForward && p3 == _waypointList.Count - 1)
                {
                    _bForward = false;
                    _bBackward = true;

                    p1 = _waypointList.Count - 1;
                    p2 = p1; p3 = p2 - 1;
                    p4 = p3 - 1; if (p4 < 0) p4 = 0;

                    // Going backward the segment from p2 to p3 is the one that ends at p2 going
                    // forward, so its duration is stored on p2.
                    _timeStartStep = Clock.instance.millisecs;
                    _timeBetweenWaypoint = _waypointList[p2].m_time;

                    _v2Position = _waypointList[p2].m_position;

                    _fAmount = 0;
                }
                else if (_bBackward && p3 == 0)
                {
                    _bForward = true;
                    _bBackward = false;

                    p1 = 0;
                    p2 = p1; p3 = 1; 
                    p4 = p3 +1; if (p4 > _waypointList.Count - 1) p4 = _waypointList.Count - 1;

                    _timeStartStep = Clock.instance.millisecs;
                    _timeBetweenWaypoint = _waypointList[p3].m_time;

                    _v2Position = _waypointList[p2].m_position;

                    _fAmount = 0;
                }
            }

            // This check only fires when neither turnaround above has reset _fAmount, which means
            // an ordinary advance in the current direction.
            if (_fAmount >= 1)
            {
                _fAmount = 0;

                if (_bBackward)
                    increaseIndexBackward();
                else increaseIndexForward();

                _timeStartStep = Clock.instance.millisecs;
                // Backward segments read their duration from p2, following the same rule as the
                // turnaround block.
                _timeBetweenWaypoint = _waypointList[_bBackward ? p2 : p3].m_time;

                _v2Position = _waypointList[p2].m_position;

                if (_bUseSecondDerivate)
                    calculateOrientation(_waypointList[p1].m_position, _waypointList[p2].m_position, _waypointList[p3].m_position, _waypointList[p4].m_position, _fAmount);
            }
            else computeInterpollation();
        }

        void updateSingle()
        {
            // Once the final segment has finished, updates return at once and the position stays
            // where the last interpolation left it.
            if (_isOver)
                return;

            if (_timeStartStep == -1)
            {
                _timeStartStep = Clock.instance.millisecs;
                _timeBetweenWaypoint = _waypointList[p3].m_time;
                if (p4 > _waypointList.Count - 1) p4 = _waypointList.Count - 1;
            }

            //Finish
            if (_fAmount >= 1 && p3 == _waypointList.Count - 1 && _bLoop == false)
            {
                _isOver = true;
            }
            else
            {

                if (_fAmount >= 1)
                {
                    _fAmount = 0;

                    increaseIndex();

                    _timeStartStep = Clock.instance.millisecs;
                    _timeBetweenWaypoint = _waypointList[p3].m_time;

                    _v2Position = _waypointList[p2].m_position;

                    if (_bUseSecondDerivate)
                        calculateOrientation(_waypointList[p1].m_position, _waypointList[p2].m_position, _waypointList[p3].m_position, _waypointList[p4].m_position, _fAmount);
                }
                else computeInterpollation();
            }
        }

        /// <summary>
        /// This is the derivative of one coordinate of the Catmull-Rom cubic with respect to
        /// amount. At amount 0 it reduces to (p3 - p1) / 2, the tangent at p2.
        /// </summary>
        void derivativeCatmullRom1D(float p1, float p2, float p3, float p4, float amount, ref float result)
        {
            float t1 = p3 - p1;
            float t2 = 2f*amount*(2f*p1-5f*p2+4f*p3-p4);
            float t3 = 3f*amount*amount*(p4-p1+3f*p2-3f*p3);

            result = (t1 + t2 + t3)/2;
        }

        void derivativeCatmullRom(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, float amount, ref Vector2 result)
        {
            derivativeCatmullRom1D(p1.X, p2.X, p3.X, p4.X, amount, ref result.X);
            derivativeCatmullRom1D(p1.Y, p2.Y, p3.Y, p4.Y, amount, ref result.Y);
        }

        /// <summary>
        /// Turns the unit tangent into an angle in [0, 2π). acos of the X component gives 0..π; if
        /// the tangent's angle from UnitY is more than π/2, the angle is reflected to 2π - angleX.
        /// For example, a tangent of (0,-1) gives angleX = π/2 and angleY = π, so the orientation
        /// is 3π/2.
        /// </summary>
        void calculateOrientation(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, float amount)
        {
            Vector2 v2Tangent = new Vector2();
            derivativeCatmullRom(p1, p2, p3, p4, amount, ref v2Tangent);
            v2Tangent.Normalize();

            float dotX = Vector2.Dot(v2Tangent, Vector2.UnitX);
            float angleX = (float)Math.Acos(dotX);
            float dotY = Vector2.Dot(v2Tangent, Vector2.UnitY);
            float angleY = (float)Math.Acos(dotY);

            _fOrientation = angleX;
            if (angleY > MathHelper.PiOver2)
                _fOrientation = (float)(Math.PI * 2) - angleX;
        }

        void increaseIndex()
        {
            p1 = p2; 
            p2 = p3; 
            p3 = p4;
            p4 = p4+1;

            if (_bLoop)
            {
                p4 = p4 % _waypointList.Count;
            }
            else 
            {
                // Clamping p4 to the last index repeats the end point as its own successor on the
                // final segment.
                if( p4 >= _waypointList.Count )
                    p4 = _waypointList.Count-1; 
            }
        }

        void increaseIndexLoop()
        {
            p1 = p2;
            p2 = p3; 
            p3 = p4; 
            // The modulo wraps p4 to 0 after the last waypoint.
            p4 = p4+1; p4 = p4 % _waypointList.Count;
        }

        void increaseIndexForward()
        {
            p1 = p2;
            p2 = p3;
            p3 = p4;
            p4 = p4 + 1;

            if (p4 >= _waypointList.Count)
                p4 = _waypointList.Count - 1;
        }

        void increaseIndexBackward()
        {
            p1 = p2;
            p2 = p3;
            p3 = p4;
            p4 = p4 - 1; 

            // Clamping p4 at 0 repeats the first waypoint as the successor while moving backward.
            if (p4 < 0)
                p4 = 0;
        }

        void computeInterpollation()
        {
            // Example: a segment that started at 1000 ms with m_time 500 gives amount 0.5 at 1250
            // ms. Casting to float before dividing keeps the fraction. The amount can go slightly
            // past 1 on the frame after a segment ends, before the next update advances.
            int delta = Clock.instance.millisecs - _timeStartStep;
            _fAmount = (float)delta / _timeBetweenWaypoint;

            Vector2.CatmullRom(ref _waypointList[p1].m_position, ref _waypointList[p2].m_position, ref _waypointList[p3].m_position, ref _waypointList[p4].m_position, _fAmount, out _v2Position);

            if(_bUseSecondDerivate)
                calculateOrientation(_waypointList[p1].m_position, _waypointList[p2].m_position, _waypointList[p3].m_position, _waypointList[p4].m_position, _fAmount);
        }

        public bool BackAndForth { get { return _bBackAndForth; } set { _bBackAndForth = value; } }
        public bool UseSecondDerivative { get { return _bUseSecondDerivate; } set { _bUseSecondDerivate = value; } }
        public bool Loop { get { return _bLoop; } set { _bLoop = value; } }
        /// <summary>
        /// Reports false in loop mode whatever the state of _isOver.
        /// </summary>
        public bool isPathOver { get { if (_bLoop) return false; else return _isOver; } }
        /// <summary>
        /// Assigning a new list does not reset the indices or _timeStartStep.
        /// </summary>
        public List<TimePosPair> Path { set { _waypointList = value; } }
    }
}
