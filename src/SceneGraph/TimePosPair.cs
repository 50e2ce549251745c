using Microsoft.Xna.Framework;

namespace GE.SceneGraph
{
    /// <summary>
    /// A waypoint: a class and not a struct, because ModCatmullRom passes its position by ref
    /// straight from a List.
    /// </summary>
    class TimePosPair
    {
        /// <summary>
        /// Duration in milliseconds of the segment that ends at this waypoint.
        /// </summary>
        public int m_time;
        public Vector2 m_position;

        public TimePosPair(int time, Vector2 position)
        {
            m_time = time;
            m_position = position;
        }
    }
}
