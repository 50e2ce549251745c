/*
 * Entity kinds. eNumberOfEntityType evaluates to four, the number of kinds before it.
 */
namespace GE.World.Entities
{
    enum eEntityType
    {
        eEntityPlayer = 0,
        eEntityPlatform,
        eEntityLadder,
        eEntityEnemy,
        eNumberOfEntityType,
    }
}
