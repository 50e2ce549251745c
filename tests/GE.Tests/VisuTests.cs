/*
 * Checks the shared Visu singleton's animation timing, sprite-sheet drawing and tileset lookup
 * against the game's real content, always on the game thread. Drawing tests go through draw, which
 * brackets the body with preRender and postRender as a frame does. Timing tests write the ref time
 * value directly, so a frame change can be forced without waiting: due makes a frame overdue by
 * one millisecond. The last test checks every animation name from a fixed list.
 */
using System;
using GE.TimeClock;
using GE.Visualisation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace GE.Tests
{
    public class VisuTests
    {
        private static Visu V { get { return Visu.Instance; } }

        /// <summary>
        /// Runs the body on the game thread inside one sprite batch, as a frame's drawing does.
        /// </summary>
        private static void draw(Action body)
        {
            // postRender sits in finally so a failing assertion still closes the batch, leaving
            // Visu ready for the next test's preRender.
            GameThread.run(() =>
            {
                V.preRender();
                try { body(); }
                finally { V.postRender(); }
            });
        }

        /// <summary>
        /// A time offsetTime ms and one more in the past: the frame is due.
        /// </summary>
        private static int due(Animation animation)
        {
            // The elapsed time becomes offsetTime + 1, one more than the frame's duration. For
            // example, with millisecs 5000 and offsetTime 100 this returns 4899.
            return Clock.instance.millisecs - animation.offsetTime - 1;
        }

        [Fact]
        public void animationAdvancesAfterItsFrameTimeAndEndsWithTrue()
        {
            draw(() =>
            {
                int id = V.getAnimationID("Mission_Start");
                Animation animation = V.getAnimation(id);
                int frame = -1, time = -1;
                // Starting from -1 for both frame and time, the first call sets frame 0 and a
                // fresh timestamp near now, and reports that the animation has not ended.
                Assert.False(V.displayAnimation(id, Vector2.Zero, ref frame, ref time));
                Assert.Equal(0, frame);
                Assert.InRange(Clock.instance.millisecs - time, 0, 50);

                // Elapsed time is now offsetTime - 50, short of the frame time, so the frame must
                // not move.
                time = Clock.instance.millisecs - animation.offsetTime + 50;
                Assert.False(V.displayAnimation(id, Vector2.Zero, ref frame, ref time));
                Assert.Equal(0, frame);

                time = due(animation);
                // Once the frame is overdue it advances by one, and the timestamp is reset close
                // to now.
                Assert.False(V.displayAnimation(id, Vector2.Zero, ref frame, ref time, SpriteEffects.FlipHorizontally));
                Assert.Equal(1, frame);
                Assert.InRange(Clock.instance.millisecs - time, 0, 50);

                // Forcing the last frame and making it overdue makes the frame wrap to 0, and the
                // call returns true for a finished cycle.
                frame = animation.FrameCount - 1;
                time = due(animation);
                Assert.True(V.displayAnimation(id, Vector2.Zero, ref frame, ref time, SpriteEffects.None, Color.Red));
                Assert.Equal(0, frame);
            });
        }

        [Fact]
        public void reverseAnimationWalksDownFromLastFrame()
        {
            draw(() =>
            {
                int id = V.getAnimationID("Wall_Shooter_Open");
                Animation animation = V.getAnimation(id);
                int last = animation.FrameCount - 1;
                int frame = -1, time = -1;
                // The reverse walk starts at the last frame instead of 0.
                Assert.False(V.displayReverseAnimation(id, Vector2.Zero, ref frame, ref time, SpriteEffects.None));
                Assert.Equal(last, frame);

                time = due(animation);
                Assert.False(V.displayReverseAnimation(id, Vector2.Zero, ref frame, ref time, SpriteEffects.None));
                Assert.Equal(last - 1, frame);

                // From frame 0 an overdue step wraps back to the last frame and returns true,
                // mirroring the forward case.
                frame = 0;
                time = due(animation);
                Assert.True(V.displayReverseAnimation(id, Vector2.Zero, ref frame, ref time, SpriteEffects.None));
                Assert.Equal(last, frame);
            });
        }

        [Fact]
        public void gridSheetDrawsItsSpritesFlippedAndTinted()
        {
            draw(() =>
            {
                TextureEx sheet = new TextureEx();
                // The only checks are that the load reports success and that the flipped, tinted
                // draw of sprite 3 throws nothing.
                Assert.True(sheet.loadTexture(V.Content, "Sheet/enemysheet", 8, 8, 2, 4, null));
                sheet.displaySprite(V.SpriteBatch, 3, Vector2.Zero, SpriteEffects.FlipHorizontally, Color.Red);
            });
        }

        [Fact]
        public void tilesetLooksUpSpritesByName()
        {
            GameThread.run(() =>
            {
                int id = V.loadTilset("enemysheet.xml");
                // Loading a file already loaded gives back the same id, while a different file
                // gets a new one.
                Assert.Equal(id, V.loadTilset("enemysheet.xml"));
                Assert.NotEqual(id, V.loadTilset("bombmansheet.xml"));
                int sprite = V.getSpriteId(id, "wall_shooter_1");
                Assert.True(sprite >= 0);
                Assert.Equal(24, V.getSpriteWidth(id, sprite));
                Assert.Equal(32, V.getSpriteHeight(id, sprite));
                // An unknown name gives -1 rather than throwing.
                Assert.Equal(-1, V.getSpriteId(id, "no_such_sprite"));
            });
        }

        [Fact]
        public void everyAnimationTheEntitiesNameExists()
        {
            // The names src/World/Entities/*.cs pass to getAnimationID.
            string names = "Big_Explosion Little_Explosion Mission_Failed Mission_Start Wall_Shooter_Close "
                + "Wall_Shooter_Open Zero_Climb Zero_Dash Zero_Fall Zero_Hurt Zero_Idle Zero_Idle_Shoot Zero_Jump "
                + "Zero_Jump_Shoot Zero_Run Zero_StartDash Zero_StopDash Zero_Teleport Zero_Wall_Shoot "
                + "Zero_Wallhang_Land Zero_Wallhang_Loop Zero_Walljump";
            // Each appended name brings its own leading space, so the split yields no empty
            // entries; this adds Zero_Run_Shoot_0 through Zero_Run_Shoot_9.
            for (int i = 0; i < 10; i++)
                names += " Zero_Run_Shoot_" + i;
            GameThread.run(() =>
            {
                foreach (string name in names.Split(' '))
                {
                    int id = V.getAnimationID(name);
                    Assert.True(id >= 0, name);
                    Animation animation = V.getAnimation(id);
                    // Each name must resolve to an animation with at least one frame, a positive
                    // frame time and a valid sprite index for every frame.
                    Assert.True(animation.FrameCount > 0 && animation.offsetTime > 0, name);
                    for (int frame = 0; frame < animation.FrameCount; frame++)
                        Assert.True(animation.getIndexSprite(frame) >= 0, name);
                }
                // These three must have more than one frame, not merely exist.
                foreach (string timed in new[] { "Zero_Jump", "Zero_Dash", "Zero_Walljump" })
                    Assert.True(V.getAnimation(V.getAnimationID(timed)).FrameCount > 1, timed);
            });
        }
    }
}
