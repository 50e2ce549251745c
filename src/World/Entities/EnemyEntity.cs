/*
 * A base for enemies. Each instance registers itself with the enemy manager when constructed, and
 * deactivating it also turns off collision on its rectangle shape.
 */
using Microsoft.Xna.Framework;
using GE.Physics.Shapes;
using GE.Physics;
namespace GE.World.Entities
{
    class EnemyEntity : WorldEntity
    {
        protected ShapeRectangle _shape;

        public EnemyEntity()
        {
            Manager.EnemyManager.Instance.addEnemies(this);
        }

        public virtual void deactivate()
        {
            _bActive = false;
            // A subclass must assign _shape before deactivate runs.
            _shape._bCollisionEnable = false;
        }
    }
}
