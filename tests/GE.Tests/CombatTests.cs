/*
 * Tests bullets, explosions, enemy respawns and shrapnel inside a level run by WorldTests.play.
 * The helpers read the managers' private pools by reflection: pool lists a named field, active
 * counts the entries whose m_bActive is true, and fire puts one bullet into BulletManager. Each
 * test moves time on with a manager's update or WorldTests.frames, then checks hit points, active
 * flags and pool counts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GE.Manager;
using GE.Visualisation;
using GE.World.Entities;
using Microsoft.Xna.Framework;
using Xunit;

namespace GE.Tests
{
    public class CombatTests
    {
        private static List<object> pool(object manager, string name)
        {
            return ((IEnumerable)WorldTests.get(manager, name)).Cast<object>().ToList();
        }

        private static int active(object manager, string name)
        {
            // A pool's size and its in-play count differ, because entries are counted here only
            // while m_bActive is true.
            return pool(manager, name).Count(o => (bool)WorldTests.get(o, "m_bActive"));
        }

        private static int bullets() { return active(BulletManager.Instance, "m_listBullet"); }

        private static int explosions() { return active(ExplosionManager.Instance, "m_listExplosion"); }

        /// <summary>
        /// Fires a still bullet of the hero's sprite.
        /// </summary>
        private static void fire(Vector2 position, eSide side, int damages, int lifeTime = 1000, float speed = 0)
        {
            int texture = Visu.Instance.loadTilset("enemysheet.xml");
            // The velocity (speed, 0) moves the bullet along X only; the default speed 0 leaves it
            // where it was fired.
            BulletManager.Instance.activate(texture, Visu.Instance.getSpriteId(texture, "zero_bullet"), lifeTime, damages,
                new Vector2(speed, 0), position, side);
        }

        [Fact]
        public void heroShotsHurtThenKillAnEnemyWithAnExplosion()
        {
            WorldTests.play(true, hero =>
            {
                BigPogobotEntity enemy = WorldTests.entities().OfType<BigPogobotEntity>().Single();
                fire(enemy.Position, eSide.eSidePlayer, 1);
                BulletManager.Instance.update();
                // One damage takes the enemy from 4 to 3; it stays alive and the bullet is used
                // up.
                Assert.Equal(3, enemy.HP);
                Assert.True(enemy.Active);
                Assert.Equal(0, bullets());
                Assert.Equal(0, explosions());
                // Three more damage take it from 3 to 0, so it dies and one explosion starts.
                fire(enemy.Position, eSide.eSidePlayer, 3);
                BulletManager.Instance.update();
                Assert.False(enemy.Active);
                Assert.Equal(1, explosions());
                // The explosion plays once, then frees its slot.
                Assert.True(WorldTests.frames(1000, () => explosions() == 0));
            });
        }

        [Fact]
        public void enemyBulletsHurtTheHeroButNotEnemies()
        {
            WorldTests.play(true, hero =>
            {
                WorldTests.landed(hero);
                BigPogobotEntity enemy = WorldTests.entities().OfType<BigPogobotEntity>().Single();
                fire(enemy.Position, eSide.eSideEnemy, 2);
                // Both bullets are on the enemy side: the enemy keeps its 4, while the hero drops
                // from 16 to 14 and enters the Hurt state.
                fire(hero.Position, eSide.eSideEnemy, 2);
                BulletManager.Instance.update();
                Assert.Equal(4, enemy.HP);
                Assert.Equal(14, hero.HP);
                Assert.Equal("Hurt", WorldTests.state(hero));
                // The bullet fired on the enemy passed through and is still in play.
                Assert.Equal(1, bullets());
            });
        }

        [Fact]
        public void bulletMovesByItsVelocityUntilItsLifetimeEnds()
        {
            WorldTests.play(true, hero =>
            {
                // Lifetime 200 ms, moving 2 pixels per update.
                fire(new Vector2(300, 100), eSide.eSidePlayer, 1, 200, 2);
                object bullet = pool(BulletManager.Instance, "m_listBullet")[0];
                WorldTests.frames(100);
                Assert.Equal(1, bullets());
                Vector2 position = (Vector2)WorldTests.get(bullet, "m_v2Position");
                // After about 100 ms it has moved right only; 150 ms more passes its 200 ms
                // lifetime, so the next update ends it.
                Assert.True(position.X > 300 && position.Y == 100, position.ToString());
                Thread.Sleep(150);
                BulletManager.Instance.update();
                Assert.Equal(0, bullets());
            });
        }

        [Fact]
        public void poolsStartFreshAfterClearAndRefuseShotsWhenFull()
        {
            WorldTests.play(false, hero =>
            {
                for (int i = 0; i < 3; i++)
                    fire(new Vector2(300, 100), eSide.eSidePlayer, 1);
                ExplosionManager.Instance.activate(Visu.Instance.getAnimationID("Little_Explosion"), Vector2.Zero);
                // clear empties the pools themselves, not just their flags; init then refills them
                // with a fixed number of slots.
                BulletManager.Instance.clear();
                ExplosionManager.Instance.clear();
                Assert.Empty(pool(BulletManager.Instance, "m_listBullet"));
                BulletManager.Instance.init(2);
                ExplosionManager.Instance.init(1);
                Assert.Equal(0, bullets());
                Assert.Equal(0, explosions());
                // Three shots into two slots: the third is refused and the pool does not grow.
                for (int i = 0; i < 3; i++)
                    fire(new Vector2(300, 100), eSide.eSidePlayer, 1);
                Assert.Equal(2, pool(BulletManager.Instance, "m_listBullet").Count);
                Assert.Equal(2, bullets());
                ExplosionManager.Instance.activate(Visu.Instance.getAnimationID("Little_Explosion"), Vector2.Zero);
                // With one explosion slot, the second activate finds no free slot and is dropped.
                ExplosionManager.Instance.activate(Visu.Instance.getAnimationID("Little_Explosion"), Vector2.Zero);
                Assert.Equal(1, explosions());
            });
        }

        [Fact]
        public void deactivateStopsEveryEnemyOfTheRunningLevelOnly()
        {
            // A first level is played and left, so the second run checks that the manager holds
            // only the new level's enemies.
            WorldTests.play(true, hero => { });
            WorldTests.play(true, hero =>
            {
                List<EnemyEntity> enemies = WorldTests.entities().OfType<EnemyEntity>().ToList();
                // The manager's list holds the level's enemies in the same order, with none left
                // from the first run.
                Assert.Equal(enemies, pool(EnemyManager.Instance, "m_listEnemies"));
                EnemyManager.Instance.deactivate();
                Assert.All(enemies, e => Assert.False(e.Active));
                // Their shapes are off too: a shot passes through.
                fire(enemies[0].Position, eSide.eSidePlayer, 1);
                BulletManager.Instance.update();
                Assert.Equal(1, bullets());
                WorldTests.frames(100);
            });
        }

        [Fact]
        public void enemiesComeBackFromDeathAsAtTheirStart()
        {
            WorldTests.play(false, hero =>
            {
                WorldTests.landed(hero);
                EnemyManager.Instance.deactivate();
                // A napalm waiting to respawn is out of sight and harmless at its start point.
                NapalmEntity napalm = WorldTests.entities().OfType<NapalmEntity>().Single();
                napalm.activate();
                napalm.die();
                // The hero stands at x 1030 for 300 ms and keeps all 16 HP, so the dead napalm
                // does not hurt it.
                hero.Position = new Vector2(1030, hero.Position.Y);
                WorldTests.frames(300);
                Assert.Equal(16, hero.HP);

                // A pogobot that died while falling starts a new fall, slow, when activated again.
                PogobotEntity pogobot = WorldTests.entities().OfType<PogobotEntity>().First();
                pogobot.activate(new Vector2(600, 100));
                WorldTests.frames(100);
                pogobot.die();
                // Half a second after the pogobot dies, the first update after activate moves it
                // at most half a pixel down from 100.
                Thread.Sleep(500);
                pogobot.activate(new Vector2(600, 100));
                pogobot.update();
                Assert.InRange(pogobot.Position.Y, 100f, 100.5f);
            });
        }

        [Fact]
        public void shrapnelHurtsTheHeroOnTouchAndEndsOnThePlatform()
        {
            WorldTests.play(false, hero =>
            {
                WorldTests.landed(hero);
                // The napalm stops, so its own burst does not take these pieces.
                EnemyManager.Instance.deactivate();
                List<WorldEntity> spawned = (List<WorldEntity>)WorldTests.get(World.World.Instance, "_listSpawned");
                ShrapnelEntity[] shrapnel = spawned.OfType<ShrapnelEntity>().Take(2).ToArray();
                // The first piece, placed on the hero with 2 damages, takes it from 16 to 14; the
                // second, 200 right and 40 down, ends on the platform.
                shrapnel[0].Damages = 2;
                shrapnel[0].activate(hero.Position, Vector2.Zero);
                shrapnel[1].activate(hero.Position + new Vector2(200, 40), Vector2.Zero);
                WorldTests.frames(50);
                Assert.Equal(14, hero.HP);
                Assert.False(shrapnel[0].Active);
                Assert.False(shrapnel[1].Active);
            });
        }
    }
}
