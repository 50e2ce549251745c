/*
 * Tests the audio, path and logging helpers. The audio tests build silent sounds in memory or as a
 * content file and pump Audio.update on the game thread. The Catmull-Rom tests step the path
 * modifier in real time and record the waypoints it lands on exactly. The logger test redirects
 * standard error and swaps the exit target. Tests that replace shared state, the audio content
 * manager and the logger's exit call, restore the game's own in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GE.Interface;
using GE.SceneGraph;
using GE.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace GE.Tests
{
    public class SupportTests
    {
        /// <summary>
        /// Returns bytes of 16-bit mono PCM at 22050 Hz: 100 ms gives 22050 * 100 / 1000 = 2205
        /// samples, or 4410 bytes.
        /// </summary>
        static byte[] silence(int ms) { return new byte[22050 * ms / 1000 * 2]; }

        [Fact]
        public void playlistPlaysItsSoundsOneAfterTheOther()
        {
            GameThread.run(() =>
            {
                SoundEffectInstance first = new SoundEffect(silence(100), 22050, AudioChannels.Mono).CreateInstance();
                SoundEffectInstance second = new SoundEffect(silence(100), 22050, AudioChannels.Mono).CreateInstance();
                Playlist playlist = Audio.Audio.Instance.createPlaylist();
                playlist.addSound(first);
                playlist.addSound(second);
                playlist.play();
                Assert.Equal(SoundState.Playing, first.State);
                Stopwatch watch = Stopwatch.StartNew();
                // While the first sound plays, each update must leave the second one stopped. The
                // 2-second cap ends the loop if the first never stops.
                while (first.State != SoundState.Stopped && watch.ElapsedMilliseconds < 2000)
                {
                    Assert.Equal(SoundState.Stopped, second.State);
                    Audio.Audio.Instance.update();
                    Thread.Sleep(5);
                }
                // One more update after the first has stopped is what starts the second.
                Audio.Audio.Instance.update();
                Assert.Equal(SoundState.Playing, second.State);
            });
        }

        [Fact]
        public void playSoundRestartsASoundAlreadyPlaying()
        {
            GameThread.run(() =>
            {
                // A SoundEffect .xnb: 300 ms of silence, PCM 22050 Hz mono 16 bits.
                string dir = Directory.CreateTempSubdirectory("ge_sound").FullName;
                byte[] pcm = silence(300);
                MemoryStream body = new MemoryStream();
                BinaryWriter w = new BinaryWriter(body);
                w.Write((byte)1); w.Write("Microsoft.Xna.Framework.Content.SoundEffectReader"); w.Write(0);
                w.Write((byte)0); w.Write((byte)1);
                w.Write(18); w.Write((short)1); w.Write((short)1); w.Write(22050); w.Write(44100);
                w.Write((short)2); w.Write((short)16); w.Write((short)0);
                w.Write(pcm.Length); w.Write(pcm); w.Write(0); w.Write(pcm.Length / 2); w.Write(300);
                using (BinaryWriter f = new BinaryWriter(File.Create(Path.Combine(dir, "tone.xnb"))))
                {
                    f.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'w', 5, 0 });
                    // The stored length is the body plus 10 bytes: the six header bytes and this
                    // four-byte length field itself.
                    f.Write((int)body.Length + 10);
                    f.Write(body.ToArray());
                }
                // A content manager rooted at the temporary folder makes the asset name tone
                // resolve to the file just written.
                Audio.Audio.Instance.init(new ContentManager(GameThread.Game.Services, dir));
                try
                {
                    // The instance is kept to read its state; playSound addresses the sound by the
                    // key given as the first argument.
                    SoundEffectInstance sound = Audio.Audio.Instance.loadSound("test_tone", "tone");
                    Audio.Audio.Instance.playSound("test_tone");
                    Thread.Sleep(200);
                    Audio.Audio.Instance.playSound("test_tone");
                    Thread.Sleep(200);
                    // 400 ms after its first start the sound still plays only if it restarted.
                    Assert.Equal(SoundState.Playing, sound.State);
                }
                finally
                {
                    // Puts the game's own content manager back, so later loads come from the build
                    // output.
                    Audio.Audio.Instance.init(GameThread.Game.Content);
                    Directory.Delete(dir, true);
                }
            });
        }

        /// <summary>
        /// Three waypoints at (0, 0), (100, 0) and (100, 100), each with a time of 60.
        /// </summary>
        static List<TimePosPair> path()
        {
            return new List<TimePosPair> { new TimePosPair(60, new Vector2(0, 0)),
                new TimePosPair(60, new Vector2(100, 0)), new TimePosPair(60, new Vector2(100, 100)) };
        }

        /// <summary>
        /// Updates the modifier until it has reached count waypoints or is over; returns the indices
        /// of the waypoints reached (it snaps exactly onto each one a segment ends on).
        /// </summary>
        static List<int> reached(ModCatmullRom mod, List<TimePosPair> waypoints, int count)
        {
            List<int> list = new List<int>();
            // The first update runs before the loop and its position is never checked, so the
            // starting point is not recorded.
            mod.update();
            Stopwatch watch = Stopwatch.StartNew();
            while (list.Count < count && !mod.isPathOver && watch.ElapsedMilliseconds < 2000)
            {
                Thread.Sleep(2);
                mod.update();
                Assert.False(float.IsNaN(mod.Position.X) || float.IsNaN(mod.Position.Y));
                // Only an exact match counts. An index equal to the last one recorded is not added
                // again, so a waypoint held over several updates appears once.
                int i = waypoints.FindIndex(w => w.m_position == mod.Position);
                if (i >= 0 && (list.Count == 0 || list[list.Count - 1] != i))
                    list.Add(i);
            }
            return list;
        }

        [Fact]
        public void catmullRomSinglePassEndsOnItsLastWaypoint()
        {
            List<TimePosPair> waypoints = path();
            ModCatmullRom mod = new ModCatmullRom();
            mod.Path = waypoints;
            // Only the first entry is checked here. At the end of the pass, the position must be
            // within 25 units of the last waypoint rather than exactly on it.
            Assert.Equal(1, reached(mod, waypoints, 4)[0]);
            Assert.True(mod.isPathOver);
            Assert.InRange(Vector2.Distance(mod.Position, waypoints[2].m_position), 0f, 25f);

            // A two-waypoint path has a single segment and must also finish near its second point.
            List<TimePosPair> two = waypoints.GetRange(0, 2);
            mod = new ModCatmullRom();
            mod.Path = two;
            reached(mod, two, 4);
            Assert.True(mod.isPathOver);
            Assert.InRange(Vector2.Distance(mod.Position, two[1].m_position), 0f, 25f);
        }

        [Fact]
        public void catmullRomLoopWrapsAndBackAndForthTurns()
        {
            List<TimePosPair> waypoints = path();
            ModCatmullRom loop = new ModCatmullRom();
            loop.Path = waypoints;
            loop.Loop = true;
            // Looping wraps from the last waypoint back to the first, and the path never reports
            // itself over.
            Assert.Equal(new List<int> { 1, 2, 0, 1 }, reached(loop, waypoints, 4));
            Assert.False(loop.isPathOver);
            List<TimePosPair> two = waypoints.GetRange(0, 2);
            loop = new ModCatmullRom();
            loop.Path = two;
            loop.Loop = true;
            Assert.Equal(new List<int> { 1, 0, 1 }, reached(loop, two, 3));

            ModCatmullRom turn = new ModCatmullRom();
            turn.Path = waypoints;
            turn.BackAndForth = true;
            // No segment ends on the first waypoint going forward, so its time is 0; going back,
            // each segment takes the time of the waypoint it left.
            waypoints[0].m_time = 0;
            // Back and forth, the order turns at each end: 1 and 2 forward, 1 and 0 back, then 1
            // again.
            Assert.Equal(new List<int> { 1, 2, 1, 0, 1 }, reached(turn, waypoints, 5));
        }

        /// <summary>
        /// Receives the logger's exit call and only records that it happened.
        /// </summary>
        class ExitProbe
        {
            public bool m_exited;
            public void exit() { m_exited = true; }
        }

        [Fact]
        public void loggerErrorShowsTheCauseAndExitsTheGame()
        {
            GameThread.run(() =>
            {
                ExitProbe probe = new ExitProbe();
                TextWriter stderr = Console.Error;
                StringWriter output = new StringWriter();
                // The logger is given a target object and the method to invoke on it to exit.
                Logger.Instance.init(probe, typeof(ExitProbe).GetMethod("exit"));
                Console.SetError(output);
                try
                {
                    Logger.Instance.error(probe, new FileNotFoundException("no input.xml"), "Control file not found.");
                }
                finally
                {
                    Console.SetError(stderr);
                    // Restores the game as target with its parameterless Exit overload, picked by
                    // Type.EmptyTypes.
                    Logger.Instance.init(GameThread.Game, typeof(Game).GetMethod("Exit", Type.EmptyTypes));
                }
                Assert.True(probe.m_exited);
                // The expected line holds the sender's type name, the message and, in parentheses,
                // the exception's message.
                Assert.Contains("ExitProbe: Control file not found. (no input.xml)", output.ToString());
            });
        }
    }
}
