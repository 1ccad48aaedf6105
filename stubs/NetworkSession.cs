// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net.NetworkSession: Local sessions live in this
// process; SystemLink and PlayerMatch sessions are hosted over loopback TCP (LoopbackTransport.cs)
// so that other game processes on this machine can find and join them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// This machine's view of a network session. The host's roster, state and routing live in a
    /// SessionHost; each machine's view follows it through an ordered message channel, applied on
    /// the game thread in Update().
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        #region Fields

        readonly SessionHost host;
        readonly IMachineLink link;
        readonly int machine;
        readonly ConcurrentQueue<SessionMessage> inbox = new ConcurrentQueue<SessionMessage>();

        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly GamerCollection<NetworkGamer> allGamersCollection;
        readonly GamerCollection<LocalNetworkGamer> localGamersCollection;

        NetworkSessionState sessionState;
        bool ended;

        #endregion

        #region Events

        /// <summary>
        /// Never raised by the stand-in (there are no invites).
        /// </summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted
        {
            add { }
            remove { }
        }

        // The session events are raised in Update, on the game thread.
        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        #endregion

        #region Initialization

        NetworkSession(int maxGamers, SessionHost host, IMachineLink link, SessionMessage welcome)
        {
            MaxGamers = maxGamers;
            this.host = host;
            this.link = link;
            machine = welcome.Machine;
            sessionState = welcome.State;
            allGamersCollection = new GamerCollection<NetworkGamer>(allGamers);
            localGamersCollection = new GamerCollection<LocalNetworkGamer>(localGamers);
            // The gamers already in the session exist at once; GamerJoined is raised for each of
            // them in the first Update, as XNA does.
            foreach (GamerInfo info in welcome.Gamers)
            {
                AddGamer(info);
                inbox.Enqueue(new SessionMessage(MessageKind.GamerJoined) { Gamer = info });
            }
        }

        /// <summary>
        /// Makes the view of a client: called on the connection's reader thread on Welcome.
        /// </summary>
        internal static NetworkSession CreateClient(IMachineLink link, SessionMessage welcome)
        {
            return new NetworkSession(welcome.MaxGamers, null, link, welcome);
        }

        /// <summary>
        /// Queues a message from the host (any thread); it is applied in Update.
        /// </summary>
        internal void Enqueue(SessionMessage message)
        {
            inbox.Enqueue(message);
        }

        #endregion

        #region Create, find and join

        /// <summary>
        /// Hosts a session. Local sessions live in this process; the other types can be found and
        /// joined by the game processes of this machine.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                               int maxGamers, int privateGamerSlots,
                                               NetworkSessionProperties sessionProperties,
                                               AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = GamersOrDefault(localGamers);
            StubAsyncResult result = new StubAsyncResult(callback, asyncState, true);
            NetworkSession session = null;
            Exception error = null;
            try
            {
                session = Create(sessionType, gamers, maxGamers);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            result.Complete(session, error, true);
            return result;
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return StubAsyncResult.End<NetworkSession>(result);
        }

        static NetworkSession Create(NetworkSessionType sessionType, List<SignedInGamer> gamers, int maxGamers)
        {
            SessionHost sessionHost;
            try
            {
                sessionHost = new SessionHost(sessionType, maxGamers);
            }
            catch (SocketException ex)
            {
                throw new NetworkNotAvailableException("The session could not be hosted.", ex);
            }
            LocalLink localLink = new LocalLink();
            SessionMessage welcome = sessionHost.Start(localLink, GamerInfo.Requests(gamers));
            NetworkSession session = new NetworkSession(maxGamers, sessionHost, localLink, welcome);
            localLink.Session = session;
            sessionHost.Open();
            return session;
        }

        /// <summary>
        /// Finds the sessions of that type hosted on this machine that are in the lobby with open
        /// slots. Local sessions are never found.
        /// </summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
                                             NetworkSessionProperties searchProperties,
                                             AsyncCallback callback, object asyncState)
        {
            List<SignedInGamer> gamers = GamersOrDefault(localGamers);
            StubAsyncResult result = new StubAsyncResult(callback, asyncState, true);
            Task.Run(delegate
            {
                AvailableNetworkSessionCollection found = null;
                Exception error = null;
                try
                {
                    found = new AvailableNetworkSessionCollection(SessionRegistry.Find(sessionType, gamers));
                }
                catch (Exception ex)
                {
                    error = new NetworkException("The search failed.", ex);
                }
                result.Complete(found, error, false);
            });
            return result;
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return StubAsyncResult.End<AvailableNetworkSessionCollection>(result);
        }

        /// <summary>
        /// Joins a found session with the local gamers given to BeginFind.
        /// </summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback,
                                             object asyncState)
        {
            if (availableSession == null)
            {
                throw new ArgumentNullException("availableSession");
            }
            StubAsyncResult result = new StubAsyncResult(callback, asyncState, true);
            Connection.BeginJoin(availableSession, result);
            return result;
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return StubAsyncResult.End<NetworkSession>(result);
        }

        static List<SignedInGamer> GamersOrDefault(IEnumerable<SignedInGamer> localGamers)
        {
            List<SignedInGamer> gamers = new List<SignedInGamer>();
            if (localGamers != null)
            {
                foreach (SignedInGamer gamer in localGamers)
                {
                    if (gamer != null && !gamers.Contains(gamer))
                    {
                        gamers.Add(gamer);
                    }
                }
            }
            if (gamers.Count == 0)
            {
                gamers.Add(Gamer.SignedInGamers[PlayerIndex.One]);
            }
            return gamers;
        }

        #endregion

        #region Properties

        public int MaxGamers { get; private set; }
        public bool IsDisposed { get; private set; }

        public NetworkSessionState SessionState
        {
            get { return sessionState; }
        }

        public bool IsHost
        {
            get { return host != null; }
        }

        public GamerCollection<NetworkGamer> AllGamers
        {
            get { return allGamersCollection; }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get { return localGamersCollection; }
        }

        /// <summary>
        /// The hosting gamer; on the host machine, its LocalNetworkGamer.
        /// </summary>
        public NetworkGamer Host
        {
            get
            {
                foreach (NetworkGamer gamer in allGamers)
                {
                    if (gamer.IsHost)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            foreach (NetworkGamer gamer in allGamers)
            {
                if (gamer.Id == gamerId)
                {
                    return gamer;
                }
            }
            return null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds another signed-in gamer of this machine; it appears (GamerJoined) in a later Update.
        /// </summary>
        public void AddLocalGamer(SignedInGamer gamer)
        {
            if (gamer == null)
            {
                throw new ArgumentNullException("gamer");
            }
            if (IsDisposed || ended)
            {
                throw new ObjectDisposedException("NetworkSession");
            }
            if (allGamers.Count >= MaxGamers)
            {
                throw new NetworkSessionJoinException(NetworkSessionJoinError.SessionFull);
            }
            GamerInfo request = GamerInfo.Requests(new SignedInGamer[] { gamer })[0];
            if (host != null)
            {
                host.AddGamer(machine, request);
            }
            else
            {
                link.Send(new SessionMessage(MessageKind.AddGamer) { Gamer = request });
            }
        }

        /// <summary>
        /// Host only: moves the session (on every machine) from Lobby to Playing.
        /// </summary>
        public void StartGame()
        {
            SetState(NetworkSessionState.Playing);
        }

        /// <summary>
        /// Host only: returns the session (on every machine) to Lobby.
        /// </summary>
        public void EndGame()
        {
            SetState(NetworkSessionState.Lobby);
        }

        void SetState(NetworkSessionState state)
        {
            if (host == null)
            {
                throw new InvalidOperationException("Only the host can change the session state.");
            }
            if (IsDisposed || ended || sessionState == state)
            {
                return;
            }
            sessionState = state;
            host.SetState(state);
        }

        /// <summary>
        /// Sends a packet through the host, which routes it; recipient 0 means every gamer, this
        /// machine's included. It is delivered in the receivers' Update.
        /// </summary>
        internal void Send(LocalNetworkGamer sender, byte recipientId, byte[] bytes)
        {
            if (IsDisposed || ended || sender.HasLeftSession)
            {
                return;
            }
            if (host != null)
            {
                host.RouteData(sender.Id, recipientId, bytes);
            }
            else
            {
                link.Send(new SessionMessage(MessageKind.Data)
                {
                    SenderId = sender.Id,
                    RecipientId = recipientId,
                    Data = bytes,
                });
            }
        }

        /// <summary>
        /// Applies what arrived from the host: gamers joining and leaving, state changes and
        /// packets, raising the events on this (the game) thread.
        /// </summary>
        public void Update()
        {
            int count = inbox.Count;
            SessionMessage message;
            while (count-- > 0 && !IsDisposed && inbox.TryDequeue(out message))
            {
                Apply(message);
            }
        }

        void Apply(SessionMessage message)
        {
            switch (message.Kind)
            {
                case MessageKind.GamerJoined:
                    {
                        NetworkGamer gamer = FindGamerById(message.Gamer.Id) ?? AddGamer(message.Gamer);
                        if (GamerJoined != null)
                        {
                            GamerJoined(this, new GamerJoinedEventArgs(gamer));
                        }
                        break;
                    }
                case MessageKind.GamerLeft:
                    {
                        NetworkGamer gamer = FindGamerById(message.GamerId);
                        if (gamer != null)
                        {
                            RemoveGamer(gamer);
                            if (GamerLeft != null)
                            {
                                GamerLeft(this, new GamerLeftEventArgs(gamer));
                            }
                        }
                        break;
                    }
                case MessageKind.State:
                    // The host's own state changed when it called StartGame or EndGame.
                    if (host == null)
                    {
                        sessionState = message.State;
                    }
                    break;
                case MessageKind.Data:
                    {
                        NetworkGamer sender = FindGamerById(message.SenderId);
                        if (sender == null)
                        {
                            break;
                        }
                        foreach (LocalNetworkGamer gamer in localGamers)
                        {
                            if (message.RecipientId == 0 || message.RecipientId == gamer.Id)
                            {
                                gamer.Deliver(sender, message.Data);
                            }
                        }
                        break;
                    }
                case MessageKind.Ended:
                    if (!ended)
                    {
                        ended = true;
                        sessionState = NetworkSessionState.Ended;
                        if (SessionEnded != null)
                        {
                            SessionEnded(this, new NetworkSessionEndedEventArgs(message.EndReason));
                        }
                    }
                    break;
            }
        }

        NetworkGamer AddGamer(GamerInfo info)
        {
            NetworkGamer gamer;
            if (info.Machine == machine)
            {
                LocalNetworkGamer local = new LocalNetworkGamer(this, info.Id, info.Gamertag, info.IsHost,
                                                                Gamer.SignedInGamers[(PlayerIndex)info.PlayerIndex]);
                localGamers.Add(local);
                gamer = local;
            }
            else
            {
                gamer = new NetworkGamer(this, info.Id, info.Gamertag, info.IsHost);
            }
            allGamers.Add(gamer);
            return gamer;
        }

        void RemoveGamer(NetworkGamer gamer)
        {
            gamer.HasLeftSession = true;
            allGamers.Remove(gamer);
            LocalNetworkGamer local = gamer as LocalNetworkGamer;
            if (local != null)
            {
                localGamers.Remove(local);
            }
        }

        /// <summary>
        /// Leaves the session; when the host leaves, the session ends for every machine.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            if (host != null)
            {
                host.Shutdown();
            }
            else
            {
                link.Close();
            }
            ended = true;
            sessionState = NetworkSessionState.Ended;
            foreach (NetworkGamer gamer in allGamers)
            {
                gamer.HasLeftSession = true;
            }
        }

        #endregion
    }
}
