using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GE.Tests
{
    /// <summary>
    /// Runs test code on the one thread that owns the program's Game (MonoGame binds its device to
    /// the thread that made it). The game is made and initialised on first use, as the program
    /// starts it, with the working directory set to the build output.
    /// </summary>
    static class GameThread
    {
        private static BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        private static GameEngine m_game;
        private static Exception m_startError;

        public static GameEngine Game { get { return m_game; } }

        static GameThread()
        {
            Thread thread = new Thread(loop);
            thread.IsBackground = true;
            thread.Start();
        }

        private static void loop()
        {
            System.IO.Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            try
            {
                m_game = new GameEngine();
                m_game.RunOneFrame();
            }
            catch (Exception e)
            {
                m_startError = e;
            }
            foreach (Action a in m_queue.GetConsumingEnumerable())
                a();
        }

        public static void run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                m_queue.Add(() =>
                {
                    try
                    {
                        if (m_startError != null)
                            throw new InvalidOperationException("The game did not start.", m_startError);
                        action();
                    }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
