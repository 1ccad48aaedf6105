// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net: the gamers, found sessions, enums, event
// arguments and exceptions of the network session stand-in (NetworkSession.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    #region Enums

    /// <summary>
    /// Local sessions live in this process; the others are hosted over loopback.
    /// </summary>
    public enum NetworkSessionType
    {
        Local,
        SystemLink,
        PlayerMatch,
    }

    /// <summary>
    /// The state of a session; on every machine it follows the host's.
    /// </summary>
    public enum NetworkSessionState
    {
        Lobby,
        Playing,
        /// <summary>
        /// The session has ended (the host left, or the connection was lost).
        /// </summary>
        Ended,
    }

    /// <summary>
    /// How a packet is sent (the stand-in always delivers reliably and in order).
    /// </summary>
    public enum SendDataOptions
    {
        InOrder,
    }

    /// <summary>
    /// Why a join was refused.
    /// </summary>
    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionNotJoinable,
        SessionFull,
    }

    /// <summary>
    /// Why a session ended, given to SessionEnded.
    /// </summary>
    public enum NetworkSessionEndReason
    {
        ClientSignedOut,
        HostEndedSession,
        RemovedByHost,
        Disconnected,
    }

    #endregion

    #region Gamers

    /// <summary>
    /// A gamer in a network session. Every machine has its own instance of each gamer; the Id is
    /// the same on every machine.
    /// </summary>
    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost)
        {
            Session = session;
            Id = id;
            Gamertag = gamertag;
            IsHost = isHost;
        }

        public byte Id { get; private set; }
        public bool IsHost { get; private set; }
        internal bool HasLeftSession { get; set; }
        internal NetworkSession Session { get; private set; }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }
    }

    /// <summary>
    /// A gamer of this machine in a network session: sends and receives packets.
    /// </summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> incoming = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost,
                                   SignedInGamer signedInGamer)
            : base(session, id, gamertag, isHost)
        {
            SignedInGamer = signedInGamer;
        }

        public SignedInGamer SignedInGamer { get; private set; }

        /// <summary>
        /// True while a received packet waits to be read.
        /// </summary>
        public bool IsDataAvailable
        {
            get { return incoming.Count > 0; }
        }

        /// <summary>
        /// Sends the packet to every gamer in the session, this one included, and clears the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.Send(this, 0, data.TakeBytes());
        }

        /// <summary>
        /// Sends the packet to one gamer and clears the writer.
        /// </summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException("recipient");
            }
            Session.Send(this, recipient.Id, data.TakeBytes());
        }

        /// <summary>
        /// Replaces the reader's content with the next packet and gives its sender (this
        /// machine's instance). Returns the packet's size, or 0 when there is none.
        /// </summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (incoming.Count == 0)
            {
                data.SetBytes(new byte[0]);
                sender = null;
                return 0;
            }
            KeyValuePair<NetworkGamer, byte[]> packet = incoming.Dequeue();
            data.SetBytes(packet.Value);
            sender = packet.Key;
            return packet.Value.Length;
        }

        /// <summary>
        /// Queues a received packet (game thread, from NetworkSession.Update).
        /// </summary>
        internal void Deliver(NetworkGamer sender, byte[] bytes)
        {
            incoming.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, bytes));
        }
    }

    #endregion

    #region Found sessions

    /// <summary>
    /// A session found by NetworkSession.BeginFind.
    /// </summary>
    public sealed class AvailableNetworkSession
    {
        internal AvailableNetworkSession(int port, string hostGamertag, int currentGamerCount,
                                         int openPublicGamerSlots, List<SignedInGamer> localGamers)
        {
            Port = port;
            HostGamertag = hostGamertag;
            CurrentGamerCount = currentGamerCount;
            OpenPublicGamerSlots = openPublicGamerSlots;
            LocalGamers = localGamers;
        }

        public string HostGamertag { get; private set; }
        public int CurrentGamerCount { get; private set; }
        public int OpenPublicGamerSlots { get; private set; }

        internal int Port { get; private set; }
        internal List<SignedInGamer> LocalGamers { get; private set; }
    }

    /// <summary>
    /// The sessions found by NetworkSession.BeginFind.
    /// </summary>
    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list)
            : base(list)
        {
        }

        /// <summary>
        /// Nothing to release: the found sessions are plain descriptions.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Session properties (unused by the stand-in: searches match on the session type only).
    /// </summary>
    public class NetworkSessionProperties
    {
    }

    #endregion

    #region Event arguments

    /// <summary>
    /// Arguments of NetworkSession.GamerJoined.
    /// </summary>
    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    /// <summary>
    /// Arguments of NetworkSession.GamerLeft.
    /// </summary>
    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    /// <summary>
    /// Arguments of NetworkSession.SessionEnded.
    /// </summary>
    public class NetworkSessionEndedEventArgs : EventArgs
    {
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            EndReason = endReason;
        }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    #endregion

    #region Exceptions

    /// <summary>
    /// A network operation failed; the base of the more specific network exceptions.
    /// </summary>
    public class NetworkException : Exception
    {
        public NetworkException(string message)
            : base(message)
        {
        }

        public NetworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A session could not be hosted or searched for.
    /// </summary>
    public class NetworkNotAvailableException : NetworkException
    {
        public NetworkNotAvailableException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The host refused the join, or the session was gone.
    /// </summary>
    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError)
            : base("The session could not be joined: " + joinError + ".")
        {
            JoinError = joinError;
        }

        public NetworkSessionJoinError JoinError { get; private set; }
    }

    #endregion
}
