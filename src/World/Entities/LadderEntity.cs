using Microsoft.Xna.Framework;

namespace GE.World.Entities
{
    /// <summary>
    /// A ladder the hero climbs: its x bounds and its top (HeightMin) and bottom (HeightMax) y,
    /// a static shape in the ladder group.
    /// </summary>
    class LadderEntity : PlatformEntity
    {
        public int PositionXMin { get { return _rectangle.Left; } }
        public int PositionXMax { get { return _rectangle.Right; } }
        public int HeightMin { get { return _rectangle.Top; } }
        public int HeightMax { get { return _rectangle.Bottom; } }

        public LadderEntity()
        {
            _entityType = eEntityType.eEntityLadder;
            _tint = Color.Orange;
        }

        public override void init()
        {
            initTiles("ladder", ePhysicGroup.ePhysicLadder);
        }
    }
}
