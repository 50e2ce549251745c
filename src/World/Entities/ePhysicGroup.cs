/*
 * Physics groups as single-bit values (0x01, 0x02, 0x04 up to 0x20), so several groups can be
 * combined with bitwise OR into one mask.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GE.World.Entities;


namespace GE.World.Entities
{
    enum ePhysicGroup
    {
        ePhysicPlayer = 0x01,
        ePhysicPlatform = 0x02,
        ePhysicEnemy = 0x04,
        ePhysicBullet = 0x08,
        ePhysicSpike = 0x10,
        ePhysicLadder = 0x20,
        ePhysicCount = 0x21,
    }
}
