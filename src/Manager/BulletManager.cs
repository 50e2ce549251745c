/*
 * Keeps a fixed pool of bullets that are fired, moved, checked for hits and drawn each frame. init
 * fills the pool and activate reuses the first idle slot. update moves live bullets by their
 * velocity and ends them on timeout or on a hit against the other side's physics group. render
 * draws them relative to the camera. clear empties the pool, so activate fires nothing until init
 * runs again.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GE.Physics.Shapes;
using GE.TimeClock;
using GE.Visualisation;
using GE.World.Entities;

namespace GE.Manager
{
    /// <summary>
    /// Pool of bullets. A bullet's shape stays out of the physics list; it is tested against the
    /// registered shapes of the other side.
    /// </summary>
    class BulletManager
    {
        private class Bullet
        {
            public bool m_bActive;
            public int m_iIdTexture;
            public int m_iIdSprite;
            public int m_iBirthTime;
            public int m_iLifeTime;
            public int m_iDamages;
            public Vector2 m_v2Velocity;
            public Vector2 m_v2Position;
            public eSide m_side;
            /// <summary>
            /// Each slot makes one shape and reuses it. Its id is -1, it has no owner, and activate
            /// resizes it to the sprite.
            /// </summary>
            public DynamicShapeRectangle m_shape = new DynamicShapeRectangle(-1, 0, 0, Vector2.Zero, null);
        }

        private static BulletManager m_instance = new BulletManager();
        public static BulletManager Instance
        {
            get { return m_instance; }
        }

        private List<Bullet> m_listBullet;

        private BulletManager()
        {
            m_listBullet = new List<Bullet>();
        }

        public void init(int count)
        {
            for (int i = 0; i < count; i++)
                m_listBullet.Add(new Bullet());
        }

        public void clear()
        {
            m_listBullet.Clear();
        }

        /// <summary>
        /// Fires a free bullet of the pool; none is fired when every bullet flies.
        /// </summary>
        public void activate(int idTexture, int idSprite, int lifeTime, int damages, Vector2 velocity, Vector2 position, eSide side)
        {
            Bullet bullet = m_listBullet.Find(b => !b.m_bActive);
            if (bullet == null)
                return;

            bullet.m_bActive = true;
            bullet.m_iIdTexture = idTexture;
            bullet.m_iIdSprite = idSprite;
            // The birth time is in the clock's milliseconds, and update compares it with
            // m_iLifeTime in the same unit.
            bullet.m_iBirthTime = Clock.instance.millisecs;
            bullet.m_iLifeTime = lifeTime;
            bullet.m_iDamages = damages;
            bullet.m_v2Velocity = velocity;
            bullet.m_v2Position = position;
            bullet.m_side = side;
            bullet.m_shape.resize(Visu.Instance.getSpriteWidth(idTexture, idSprite), Visu.Instance.getSpriteHeight(idTexture, idSprite));
            bullet.m_shape._v2position = position;
        }

        public void update()
        {
            foreach (Bullet bullet in m_listBullet)
            {
                if (!bullet.m_bActive)
                    continue;

                // With a birth at 1000 and a life of 500, the bullet still flies at 1500 and is
                // freed at 1501.
                if (Clock.instance.millisecs - bullet.m_iBirthTime > bullet.m_iLifeTime)
                {
                    bullet.m_bActive = false;
                    continue;
                }

                // Velocity is added once per update, so it is a distance per frame.
                bullet.m_v2Position += bullet.m_v2Velocity;
                bullet.m_shape._v2position = bullet.m_v2Position;

                // A player bullet seeks the enemy group, and any other side seeks the player
                // group.
                int iTarget = bullet.m_side == eSide.eSidePlayer ? (int)ePhysicGroup.ePhysicEnemy : (int)ePhysicGroup.ePhysicPlayer;
                WorldEntity entity = Physics.Physics.Instance.checkUnregisteredCollision(bullet.m_shape, iTarget);
                if (entity != null)
                {
                    // The slot is freed on the first hit, so one bullet hurts at most one entity.
                    bullet.m_bActive = false;
                    entity.hurt(bullet.m_iDamages);
                }
            }
        }

        public void render()
        {
            foreach (Bullet bullet in m_listBullet)
            {
                if (bullet.m_bActive)
                    Visu.Instance.displaySprite(bullet.m_iIdTexture, bullet.m_iIdSprite, bullet.m_v2Position - World.World.Instance.CameraPosition);
            }
        }
    }
}
