/*
 * Which side an entity belongs to: player, enemy or neutral.
 */
namespace GE.World.Entities
{
    enum eSide
    {
        eSidePlayer = 0,
        eSideEnemy,
        eSideNeutral,
    }
}
