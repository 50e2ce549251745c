/*
 * Shared millisecond clock that counts from construction and can be paused. stopClock records the
 * stop instant, and startClock adds the time since then to an offset that millisecs subtracts.
 */
using System;

namespace GE.TimeClock
{
    class Clock
    {
        private static Clock m_instance = new Clock();

        public static Clock instance
        {
            get
            {
                return m_instance;
            }
        }

        private DateTime m_startTime;
        private DateTime m_dateOffsetTime;
        private int m_offsetTime;
        public Clock()
        {
            m_startTime = DateTime.Now;
            m_dateOffsetTime = DateTime.Now;
            m_offsetTime = 0;
        }
        public bool init()
        {
            return true;
        }
        public int millisecs
        {
            get 
            { 
                return (int)DateTime.Now.Subtract(m_startTime).TotalMilliseconds - m_offsetTime; 
            }
        }
        public void stopClock()
        {
            m_dateOffsetTime = DateTime.Now;
        }
        public void startClock()
        {
            // Example: stop at 5,000 ms and start at 7,000 ms. The offset grows by 2,000, so
            // millisecs reads about 5,000 again.
            m_offsetTime += (int)DateTime.Now.Subtract(m_dateOffsetTime).TotalMilliseconds;
        }
    }
}
