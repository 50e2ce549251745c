/*
 * Distinguishes the two physics shape kinds: rectangle and circle.
 */
using Microsoft.Xna.Framework;
using GE.Visualisation;
using GE.World.Entities;

namespace GE.Physics.Shapes
{
    enum eTypeShape
    {
        eRectangleShape,
        eCircleShape
    }
}
