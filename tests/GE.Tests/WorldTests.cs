/*
 * Drives whole levels of the running game and checks world state. Private fields are read through
 * reflection, and input is simulated through the Input singleton. play clears pending World and
 * Gui messages and starts a stage through the stage-select handlers. It then hands the hero to the
 * test body and always returns to the main menu afterwards, so each test starts from the same
 * place. frames runs real update-and-draw frames against wall-clock time. Because of that,
 * assertions use waits with conditions and ranges rather than exact frame counts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using GE.Gui;
using GE.Input;
using GE.Message;
using GE.World.Entities;
using Microsoft.Xna.Framework;
using Xunit;

namespace GE.Tests
{
    public class WorldTests
    {
        /// <summary>
        /// This reads public or non-public instance fields of the object's runtime type only; a
        /// private field declared in a base class is not found. A field that does not exist makes
        /// GetField return null, and the call then fails with NullReferenceException.
        /// </summary>
        internal static object get(object o, string name)
            => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);

        internal static List<WorldEntity> entities()
            => (List<WorldEntity>)get(World.World.Instance, "_listEntity");

        internal static bool running()
            => (bool)get(World.World.Instance, "_bGameRunning");

        /// <summary>
        /// The player's state field is compared by its ToString name, such as "Idle", "Run", "Jump"
        /// or "Dead".
        /// </summary>
        internal static string state(PlayerEntity hero)
            => get(hero, "_playerState").ToString();

        /// <summary>Starts a level as the stage menu does, runs the body, leaves the main menu up.</summary>
        internal static void play(bool bombman, Action<PlayerEntity> body)
        {
            GameThread.run(() =>
            {
                // Messages left over from an earlier test are popped first, so none of them act on
                // the new level.
                foreach (MessageReceiver r in new[] { MessageReceiver.World, MessageReceiver.Gui })
                    foreach (Message.Message msg in MessageSystem.Instance.getList(r))
                        MessageSystem.Instance.popMessage(msg.Index);
                if (bombman)
                    new WSelectStage().onClickBombMan();
                else
                    new WSelectStage().onClickCutMan();
                // The finally block restores the main menu and Gui input mode even when the body
                // fails. Without it the next test's play would start from a half-run level.
                try { body(World.World.Instance.PlayerEntity); }
                finally
                {
                    World.World.Instance.goToMainMenu();
                    GE.Input.Input.Instance.Mode = InputMode.Gui;
                }
            });
        }

        /// <summary>Runs frames (update and draw) for ms of real time or until the condition holds.</summary>
        internal static bool frames(int ms, Func<bool> until = null)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Because the loop is bounded by elapsed milliseconds, the number of frames depends on
            // machine speed.
            while (watch.ElapsedMilliseconds < ms)
            {
                GameThread.Game.RunOneFrame();
                // The condition is checked after each frame, and the method returns true as soon
                // as it holds; it returns false once the time is up.
                if (until != null && until())
                    return true;
                // The sleep lets real time pass between frames, so the clock-driven game logic
                // advances much as it would in play.
                Thread.Sleep(15);
            }
            return false;
        }

        /// <summary>The intro (mission start, teleport) ends and the hero falls to the ground.</summary>
        internal static void landed(PlayerEntity hero)
        {
            // Up to four seconds are allowed for the intro to end and the hero to stand idle low
            // in the level. The message shows the last state if that never happens.
            Assert.True(frames(4000, () => state(hero) == "Idle" && hero.Position.Y > 400), state(hero));
        }

        /// <summary>The world stops, input goes to the menus, the main menu is on top and draws.</summary>
        private static void atMainMenu()
        {
            Assert.False(running());
            Assert.Equal(InputMode.Gui, GE.Input.Input.Instance.Mode);
            Assert.IsType<WMainMenu>(GE.Gui.Gui.Instance.TopWindow);
            // A few frames are run so that the menu is actually drawn, and a drawing failure would
            // surface here.
            frames(100);
        }

        private static void press(GameAction action, bool down)
        {
            // Pressing sends a value of 1.0 and releasing sends 0.0.
            GE.Input.Input.Instance.sendInputAction(action, PlayerIndex.One, down ? 1.0f : 0.0f, 0.0f);
        }

        [Fact]
        public void bombmanLevelLoadsItsEntitiesAndSettings()
        {
            play(true, hero =>
            {
                Assert.Equal(InputMode.Game, GE.Input.Input.Instance.Mode);
                Assert.Null(GE.Gui.Gui.Instance.TopWindow);
                Assert.Equal(new Vector2(96, 300), hero.Position);
                Assert.Equal(16, hero.HP);
                Assert.Equal(16, hero.TotalHealthPoint);
                Assert.Equal(1, hero.Damages);
                List<WorldEntity> list = entities();
                Assert.True(list.All(e => e.Active));
                var counts = list.GroupBy(e => e.GetType().Name).ToDictionary(g => g.Key, g => g.Count());
                // Comparing the dictionaries checks both that exactly these entity types are
                // present and how many of each the level file creates.
                Assert.Equal(new Dictionary<string, int> { { "PlatformEntity", 5 }, { "LadderEntity", 1 }, { "SpikeEntity", 1 },
                    { "PogobotEntity", 1 }, { "BigPogobotEntity", 1 }, { "NapalmEntity", 1 }, { "WallShooter", 1 }, { "BombmanEntity", 1 } }, counts);
                Assert.Equal(1200, get(list.OfType<NapalmEntity>().Single(), "_iLifeTime"));
                Assert.Equal(-1, get(list.OfType<WallShooter>().Single(), "_iDirection"));
                LadderEntity ladder = list.OfType<LadderEntity>().Single();
                // Order: PositionXMin, PositionXMax, HeightMin, HeightMax.
                Assert.Equal(new[] { 1056, 1088, 360, 499 }, new[] { ladder.PositionXMin, ladder.PositionXMax, ladder.HeightMin, ladder.HeightMax });
            });
        }

        [Fact]
        public void heroRunsRightOnTheGroundAndJumpsOnlyAfterARelease()
        {
            play(false, hero =>
            {
                landed(hero);
                float x = hero.Position.X, y = hero.Position.Y;
                Assert.InRange(y + 37, 530, 536);
                press(GameAction.Right, true);
                frames(300);
                Assert.Equal("Run", state(hero));
                Assert.True(hero.Position.X > x + 30, hero.Position.ToString());
                // Running on flat ground must leave the height unchanged.
                Assert.Equal(y, hero.Position.Y);
                press(GameAction.Right, false);
                frames(100);
                Assert.Equal("Idle", state(hero));
                // The first press after the start needs a release first.
                press(GameAction.Jump, true);
                frames(100);
                Assert.Equal("Idle", state(hero));
                // A release followed by a fresh press is what makes the jump start.
                press(GameAction.Jump, false); press(GameAction.Jump, true);
                frames(100);
                Assert.Equal("Jump", state(hero));
                Assert.True(hero.Position.Y < y);
            });
        }

        [Fact]
        public void spikesKillTheHeroAndTheMainMenuShowsAfterThreeSeconds()
        {
            play(false, hero =>
            {
                landed(hero);
                // Placing the hero at x 1720 puts it onto the spikes, where it must die within
                // half a second.
                hero.Position = new Vector2(1720, hero.Position.Y);
                Assert.True(frames(500, () => state(hero) == "Dead"));
                // About two seconds after death the world is still running with game input. The
                // next wait then allows up to two more seconds for it to stop.
                frames(2000);
                Assert.True(running());
                Assert.Equal(InputMode.Game, GE.Input.Input.Instance.Mode);
                frames(2000, () => !running());
                atMainMenu();
            });
            // A new game starts from the menu.
            play(false, hero => landed(hero));
        }

        [Fact]
        public void triggerWakesTheBossWhoseDeathEndsTheGame()
        {
            // The Bombman level is used, because its BombmanEntity is needed here.
            play(true, hero =>
            {
                landed(hero);
                BombmanEntity boss = entities().OfType<BombmanEntity>().Single();
                Assert.Equal("eStateAsleep", get(boss, "_innerState").ToString());
                // Moving the hero to x 2500 must wake the sleeping boss within the frames that
                // follow.
                hero.Position = new Vector2(2500, hero.Position.Y);
                frames(300);
                Assert.NotEqual("eStateAsleep", get(boss, "_innerState").ToString());
                // Once the boss wakes, every other EnemyEntity is expected to be inactive while
                // the boss stays active.
                Assert.All(entities().OfType<EnemyEntity>(), e => Assert.False(e.Active));
                Assert.True(boss.Active);
                // Nineteen points of damage must leave the game running.
                boss.hurt(19);
                frames(100);
                Assert.True(running());
                // No frames run between this hit and the check, so the test expects the final hit
                // to stop the world and bring up the main menu at once.
                boss.hurt(1);
                atMainMenu();
            });
        }
    }
}
