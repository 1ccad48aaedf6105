// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (gamers, profiles and the component
// that pumps the stand-ins), which MonoGame does not have. Four local profiles are always signed in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region Gamers

    /// <summary>
    /// A player: a signed-in profile on this machine, or a member of a network session.
    /// </summary>
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = SignedInGamerCollection.CreateDefault();

        /// <summary>
        /// The gamers signed in on this machine, one per PlayerIndex.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>
        /// The gamer's name.
        /// </summary>
        public string Gamertag { get; internal set; }

        /// <summary>
        /// A slot the game may use to keep its own object on this gamer.
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// A profile signed in on this machine.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Gamertag = "Player " + ((int)playerIndex + 1);
        }

        /// <summary>
        /// The controller of this gamer.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }
    }

    /// <summary>
    /// A read-only list of gamers.
    /// </summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list)
            : base(list)
        {
        }
    }

    /// <summary>
    /// The signed-in gamers, indexable by PlayerIndex.
    /// </summary>
    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        SignedInGamerCollection(IList<SignedInGamer> list)
            : base(list)
        {
        }

        internal static SignedInGamerCollection CreateDefault()
        {
            List<SignedInGamer> list = new List<SignedInGamer>();
            for (int i = 0; i < 4; i++)
            {
                list.Add(new SignedInGamer((PlayerIndex)i));
            }
            return new SignedInGamerCollection(list);
        }

        /// <summary>
        /// The gamer signed in at that index (always the same instance), or null.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }
    }

    #endregion

    #region Exceptions and event arguments

    /// <summary>
    /// Thrown when a gamer lacks the privilege for an operation (never thrown by the stand-in).
    /// </summary>
    public class GamerPrivilegeException : Exception
    {
    }

    /// <summary>
    /// Arguments of NetworkSession.InviteAccepted (never raised by the stand-in).
    /// </summary>
    public class InviteAcceptedEventArgs : EventArgs
    {
    }

    #endregion

    #region Component

    /// <summary>
    /// Pumps the stand-ins each frame on the game thread: runs the callbacks of completed
    /// asynchronous operations and the keyboard entry of the Guide.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        static readonly ConcurrentQueue<Action> gameThreadActions = new ConcurrentQueue<Action>();

        public GamerServicesComponent(Game game)
            : base(game)
        {
            Guide.game = game;
        }

        /// <summary>
        /// Queues an action (an async callback) to run on the game thread in the next Update.
        /// </summary>
        internal static void RunOnGameThread(Action action)
        {
            gameThreadActions.Enqueue(action);
        }

        public override void Update(GameTime gameTime)
        {
            Guide.Update();
            Action action;
            int count = gameThreadActions.Count;
            while (count-- > 0 && gameThreadActions.TryDequeue(out action))
            {
                action();
            }
            base.Update(gameTime);
        }
    }

    /// <summary>
    /// An IAsyncResult completed by the stand-ins. The callback runs on the game thread (from
    /// GamerServicesComponent.Update) or, if asked, at once on the completing thread.
    /// </summary>
    internal class StubAsyncResult : IAsyncResult
    {
        readonly AsyncCallback callback;
        readonly bool callbackOnGameThread;
        readonly ManualResetEvent waitHandle = new ManualResetEvent(false);
        volatile bool isCompleted;

        public StubAsyncResult(AsyncCallback callback, object state, bool callbackOnGameThread)
        {
            this.callback = callback;
            this.callbackOnGameThread = callbackOnGameThread;
            AsyncState = state;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return waitHandle; }
        }

        public bool CompletedSynchronously { get; private set; }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }

        /// <summary>
        /// The operation's result, or the exception that End* rethrows.
        /// </summary>
        public object Result { get; private set; }
        public Exception Error { get; private set; }

        public void Complete(object result, Exception error, bool synchronously)
        {
            Result = result;
            Error = error;
            CompletedSynchronously = synchronously;
            isCompleted = true;
            try
            {
                waitHandle.Set();
            }
            catch (ObjectDisposedException)
            {
            }
            if (callback != null)
            {
                if (callbackOnGameThread)
                {
                    GamerServicesComponent.RunOnGameThread(delegate { callback(this); });
                }
                else
                {
                    callback(this);
                }
            }
        }

        /// <summary>
        /// Waits for completion and gives the result, rethrowing a failure.
        /// </summary>
        public static T End<T>(IAsyncResult result)
        {
            StubAsyncResult stub = result as StubAsyncResult;
            if (stub == null)
            {
                throw new ArgumentException("The IAsyncResult did not come from this operation.");
            }
            if (!stub.isCompleted)
            {
                stub.waitHandle.WaitOne();
            }
            if (stub.Error != null)
            {
                throw stub.Error;
            }
            return (T)stub.Result;
        }
    }

    #endregion
}
