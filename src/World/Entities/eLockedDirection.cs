/*
 * Axis locks as bit values: eLockedBoth (3) is the bitwise OR of horizontal (1) and vertical (2).
 */
using Microsoft.Xna.Framework;
using GE.Visualisation;
using GE.Physics;
using GE.Physics.Shapes;

namespace GE.World.Entities
{
    enum eLockedDirection
    {
        eLockedHorizontal = 1,
        eLockedVertical = 2,
        eLockedBoth = 3,
        eLockedNone = 0,
        eLockedCount,
    }
}
