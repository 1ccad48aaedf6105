using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using AvatarBlockWar;
using Xunit;

namespace AvatarBlockWar.Tests
{
    /// <summary>
    /// Runs the one GameEngine that MonoGame allows per process on a thread of its own, which owns
    /// the graphics context; tests hand their work to that thread and step the game frame by frame.
    /// Maps are stored under a temporary data folder.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        #region Fields

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread gameThread;

        public GameEngine Game;
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "abw-tests-" + Guid.NewGuid().ToString("N"));

        #endregion


        #region Initialization

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            gameThread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            gameThread.IsBackground = true;
            gameThread.Start();

            Run(() =>
            {
                Game = new GameEngine();
                // Frames run back to back, whether or not the window has the focus.
                Game.IsFixedTimeStep = false;
                Game.InactiveSleepTime = TimeSpan.Zero;
                Game.RunOneFrame();
            });
        }

        #endregion


        #region Methods

        /// <summary>
        /// Runs the action on the game thread and waits for it; its exception is thrown here.
        /// </summary>
        public void Run(Action action)
        {
            Run<object>(() => { action(); return null; });
        }

        public T Run<T>(Func<T> function)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { result = function(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new Exception("On the game thread: " + error.Message, error);
            return result;
        }

        /// <summary>
        /// Runs the given number of game frames (update and draw).
        /// </summary>
        public void Frames(int count)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                    Game.RunOneFrame();
            });
        }

        /// <summary>
        /// Runs frames until the condition holds, at most the given number.
        /// </summary>
        public bool FramesUntil(Func<bool> condition, int maxFrames = 600)
        {
            return Run(() =>
            {
                for (int i = 0; i < maxFrames && !condition(); i++)
                    Game.RunOneFrame();
                return condition();
            });
        }

        public void Dispose()
        {
            work.CompleteAdding();
        }

        #endregion
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
