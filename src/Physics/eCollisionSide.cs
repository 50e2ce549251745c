/*
 * The side of a collision. eCollisionSideCount evaluates to five, which includes eNone.
 */
namespace GE.Physics
{
    enum eCollisionSide
    {
        eTop = 0,
        eBottom,
        eLeft,
        eRight,
        eNone,
        eCollisionSideCount,
    }
}
