// Stand-in transport for the XNA 4.0 Net stand-in: the host's session core, its messages, the
// loopback TCP connections between game processes and the registry of hosted sessions (files in a
// temp folder) that BeginFind reads.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    #region Messages

    internal enum MessageKind : byte
    {
        Join = 1,
        Welcome,
        Refused,
        GamerJoined,
        GamerLeft,
        State,
        Data,
        AddGamer,
        Ended,
    }

    /// <summary>
    /// A gamer as the host knows it: the requests to join carry only gamertag and PlayerIndex.
    /// </summary>
    internal class GamerInfo
    {
        public byte Id;
        public string Gamertag;
        public int Machine;
        public int PlayerIndex;
        public bool IsHost;

        public static List<GamerInfo> Requests(IEnumerable<SignedInGamer> gamers)
        {
            List<GamerInfo> requests = new List<GamerInfo>();
            foreach (SignedInGamer gamer in gamers)
            {
                requests.Add(new GamerInfo { Gamertag = gamer.Gamertag, PlayerIndex = (int)gamer.PlayerIndex });
            }
            return requests;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write(Gamertag);
            writer.Write(Machine);
            writer.Write(PlayerIndex);
            writer.Write(IsHost);
        }

        public static GamerInfo Read(BinaryReader reader)
        {
            return new GamerInfo
            {
                Id = reader.ReadByte(),
                Gamertag = reader.ReadString(),
                Machine = reader.ReadInt32(),
                PlayerIndex = reader.ReadInt32(),
                IsHost = reader.ReadBoolean(),
            };
        }
    }

    /// <summary>
    /// One message between a machine and the host, written as a length-prefixed frame on TCP.
    /// </summary>
    internal class SessionMessage
    {
        public MessageKind Kind;
        public GamerInfo Gamer;
        public List<GamerInfo> Gamers;
        public byte GamerId;
        public NetworkSessionState State;
        public byte SenderId;
        public byte RecipientId;
        public byte[] Data;
        public int Machine;
        public int MaxGamers;
        public NetworkSessionJoinError JoinError;
        public NetworkSessionEndReason EndReason;

        public SessionMessage(MessageKind kind)
        {
            Kind = kind;
        }

        /// <summary>
        /// The frame: a 4-byte length, then the message.
        /// </summary>
        public byte[] ToFrame()
        {
            MemoryStream stream = new MemoryStream(Data == null ? 64 : Data.Length + 16);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(0);
            writer.Write((byte)Kind);
            switch (Kind)
            {
                case MessageKind.Join:
                    WriteGamers(writer, Gamers);
                    break;
                case MessageKind.Welcome:
                    writer.Write(Machine);
                    writer.Write(MaxGamers);
                    writer.Write((byte)State);
                    WriteGamers(writer, Gamers);
                    break;
                case MessageKind.Refused:
                    writer.Write((byte)JoinError);
                    break;
                case MessageKind.GamerJoined:
                case MessageKind.AddGamer:
                    Gamer.Write(writer);
                    break;
                case MessageKind.GamerLeft:
                    writer.Write(GamerId);
                    break;
                case MessageKind.State:
                    writer.Write((byte)State);
                    break;
                case MessageKind.Data:
                    writer.Write(SenderId);
                    writer.Write(RecipientId);
                    writer.Write(Data.Length);
                    writer.Write(Data);
                    break;
                case MessageKind.Ended:
                    writer.Write((byte)EndReason);
                    break;
            }
            writer.Flush();
            byte[] frame = stream.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(frame, 0, 4), frame.Length - 4);
            return frame;
        }

        public static SessionMessage Read(BinaryReader reader)
        {
            SessionMessage message = new SessionMessage((MessageKind)reader.ReadByte());
            switch (message.Kind)
            {
                case MessageKind.Join:
                    message.Gamers = ReadGamers(reader);
                    break;
                case MessageKind.Welcome:
                    message.Machine = reader.ReadInt32();
                    message.MaxGamers = reader.ReadInt32();
                    message.State = (NetworkSessionState)reader.ReadByte();
                    message.Gamers = ReadGamers(reader);
                    break;
                case MessageKind.Refused:
                    message.JoinError = (NetworkSessionJoinError)reader.ReadByte();
                    break;
                case MessageKind.GamerJoined:
                case MessageKind.AddGamer:
                    message.Gamer = GamerInfo.Read(reader);
                    break;
                case MessageKind.GamerLeft:
                    message.GamerId = reader.ReadByte();
                    break;
                case MessageKind.State:
                    message.State = (NetworkSessionState)reader.ReadByte();
                    break;
                case MessageKind.Data:
                    message.SenderId = reader.ReadByte();
                    message.RecipientId = reader.ReadByte();
                    message.Data = reader.ReadBytes(reader.ReadInt32());
                    break;
                case MessageKind.Ended:
                    message.EndReason = (NetworkSessionEndReason)reader.ReadByte();
                    break;
            }
            return message;
        }

        static void WriteGamers(BinaryWriter writer, List<GamerInfo> gamers)
        {
            writer.Write(gamers.Count);
            foreach (GamerInfo gamer in gamers)
            {
                gamer.Write(writer);
            }
        }

        static List<GamerInfo> ReadGamers(BinaryReader reader)
        {
            int count = reader.ReadInt32();
            List<GamerInfo> gamers = new List<GamerInfo>(count);
            for (int i = 0; i < count; i++)
            {
                gamers.Add(GamerInfo.Read(reader));
            }
            return gamers;
        }
    }

    #endregion

    #region Links

    /// <summary>
    /// The host's ordered channel to one machine.
    /// </summary>
    internal interface IMachineLink
    {
        void Send(SessionMessage message);
        void Close();
    }

    /// <summary>
    /// The host machine's own view, in this process.
    /// </summary>
    internal class LocalLink : IMachineLink
    {
        public NetworkSession Session;

        public void Send(SessionMessage message)
        {
            Session.Enqueue(message);
        }

        public void Close()
        {
        }
    }

    /// <summary>
    /// A loopback TCP connection. Frames are written in order by a writer thread and read by a
    /// reader thread; Close flushes what was sent, then ends the connection.
    /// </summary>
    internal class Connection : IMachineLink
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly BinaryReader reader;
        readonly BlockingCollection<byte[]> outgoing = new BlockingCollection<byte[]>();

        Connection(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
            reader = new BinaryReader(stream);
            Thread writerThread = new Thread(WriteLoop);
            writerThread.IsBackground = true;
            writerThread.Name = "NetworkSession writer";
            writerThread.Start();
        }

        public void Send(SessionMessage message)
        {
            try
            {
                outgoing.Add(message.ToFrame());
            }
            catch (InvalidOperationException)
            {
                // Closed: the message is dropped.
            }
        }

        public void Close()
        {
            try
            {
                outgoing.CompleteAdding();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        void WriteLoop()
        {
            try
            {
                foreach (byte[] frame in outgoing.GetConsumingEnumerable())
                {
                    stream.Write(frame, 0, frame.Length);
                }
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception)
            {
                // The connection is gone; the reader sees that too.
            }
        }

        /// <summary>
        /// Reads the next message, or null when the connection has ended.
        /// </summary>
        SessionMessage Read()
        {
            try
            {
                int length = reader.ReadInt32();
                byte[] frame = reader.ReadBytes(length);
                if (frame.Length < length)
                {
                    return null;
                }
                return SessionMessage.Read(new BinaryReader(new MemoryStream(frame)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Ends the reading side: stops the writer and closes the socket.
        /// </summary>
        void EndRead()
        {
            Close();
            client.Close();
        }

        #region Host side

        /// <summary>
        /// Serves one joining machine for the host until it leaves.
        /// </summary>
        public static void Serve(SessionHost host, TcpClient client)
        {
            Connection connection = new Connection(client);
            Thread thread = new Thread(delegate()
            {
                int machine = 0;
                SessionMessage message = connection.Read();
                if (message != null && message.Kind == MessageKind.Join)
                {
                    machine = host.Join(connection, message.Gamers);
                }
                if (machine == 0)
                {
                    // Refused (the refusal is flushed before the connection ends).
                    connection.Close();
                    while (connection.Read() != null)
                    {
                    }
                    connection.EndRead();
                    return;
                }
                while ((message = connection.Read()) != null)
                {
                    if (message.Kind == MessageKind.Data)
                    {
                        host.RouteData(message.SenderId, message.RecipientId, message.Data);
                    }
                    else if (message.Kind == MessageKind.AddGamer)
                    {
                        message.Gamer.Machine = machine;
                        host.AddGamer(machine, message.Gamer);
                    }
                }
                host.RemoveMachine(machine);
                connection.EndRead();
            });
            thread.IsBackground = true;
            thread.Name = "NetworkSession host reader";
            thread.Start();
        }

        #endregion

        #region Client side

        /// <summary>
        /// Connects to the host of a found session and asks to join; completes the result with the
        /// client's session, or with the join error.
        /// </summary>
        public static void BeginJoin(AvailableNetworkSession available, StubAsyncResult result)
        {
            Thread thread = new Thread(delegate()
            {
                Connection connection;
                try
                {
                    TcpClient client = new TcpClient(AddressFamily.InterNetwork);
                    client.Connect(IPAddress.Loopback, available.Port);
                    connection = new Connection(client);
                }
                catch (Exception)
                {
                    result.Complete(null, new NetworkSessionJoinException(NetworkSessionJoinError.SessionNotFound), false);
                    return;
                }
                List<SignedInGamer> gamers = available.LocalGamers;
                if (gamers == null || gamers.Count == 0)
                {
                    gamers = new List<SignedInGamer> { Gamer.SignedInGamers[PlayerIndex.One] };
                }
                connection.Send(new SessionMessage(MessageKind.Join) { Gamers = GamerInfo.Requests(gamers) });
                SessionMessage message = connection.Read();
                if (message == null || message.Kind != MessageKind.Welcome)
                {
                    NetworkSessionJoinError error = message != null && message.Kind == MessageKind.Refused
                        ? message.JoinError : NetworkSessionJoinError.SessionNotFound;
                    connection.EndRead();
                    result.Complete(null, new NetworkSessionJoinException(error), false);
                    return;
                }
                NetworkSession session = NetworkSession.CreateClient(connection, message);
                result.Complete(session, null, false);
                bool endedByHost = false;
                while ((message = connection.Read()) != null)
                {
                    endedByHost |= message.Kind == MessageKind.Ended;
                    session.Enqueue(message);
                }
                connection.EndRead();
                if (!endedByHost)
                {
                    session.Enqueue(new SessionMessage(MessageKind.Ended) { EndReason = NetworkSessionEndReason.Disconnected });
                }
            });
            thread.IsBackground = true;
            thread.Name = "NetworkSession client reader";
            thread.Start();
        }

        #endregion
    }

    #endregion

    #region Host

    /// <summary>
    /// The host's session: roster, ids, state and packet routing, shared by the host's view and the
    /// connections of the joined machines. Every change happens under one lock and is sent to
    /// every machine in that order.
    /// </summary>
    internal class SessionHost
    {
        readonly object sync = new object();
        readonly NetworkSessionType sessionType;
        readonly int maxGamers;
        readonly List<GamerInfo> roster = new List<GamerInfo>();
        readonly Dictionary<int, IMachineLink> machines = new Dictionary<int, IMachineLink>();
        readonly TcpListener listener;
        readonly string registryFile;
        NetworkSessionState state = NetworkSessionState.Lobby;
        int nextMachine = 1;
        byte lastId;
        bool ended;

        public SessionHost(NetworkSessionType sessionType, int maxGamers)
        {
            this.sessionType = sessionType;
            this.maxGamers = maxGamers;
            if (sessionType != NetworkSessionType.Local)
            {
                // Unlike XNA, where SystemLink sessions are found and joined across the local
                // network and PlayerMatch and Ranked sessions go through Xbox LIVE, every
                // non-Local type in this stub listens only on the loopback address and is listed
                // only in this machine's temp folder, so only game processes on the same computer
                // can find and join it.
                listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                registryFile = SessionRegistry.FileFor(((IPEndPoint)listener.LocalEndpoint).Port);
                Thread thread = new Thread(AcceptLoop);
                thread.IsBackground = true;
                thread.Name = "NetworkSession listener";
                thread.Start();
            }
        }

        void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    Connection.Serve(this, listener.AcceptTcpClient());
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Adds the host machine's gamers (machine 0) and gives its view the roster.
        /// </summary>
        public SessionMessage Start(IMachineLink link, List<GamerInfo> gamers)
        {
            lock (sync)
            {
                machines[0] = link;
                foreach (GamerInfo gamer in gamers)
                {
                    AddToRoster(0, gamer);
                }
                roster[0].IsHost = true;
                return Welcome(0);
            }
        }

        /// <summary>
        /// Lets other processes find the session, once the host's view is ready for messages.
        /// </summary>
        public void Open()
        {
            lock (sync)
            {
                Publish();
            }
        }

        SessionMessage Welcome(int machine)
        {
            return new SessionMessage(MessageKind.Welcome)
            {
                Machine = machine,
                MaxGamers = maxGamers,
                State = state,
                Gamers = new List<GamerInfo>(roster),
            };
        }

        /// <summary>
        /// A machine asks to join with its gamers: refused while Playing or when full, else the
        /// others hear of the new gamers and the machine gets the roster. Returns the machine
        /// number, or 0 when refused.
        /// </summary>
        public int Join(IMachineLink link, List<GamerInfo> gamers)
        {
            lock (sync)
            {
                NetworkSessionJoinError? error = null;
                if (ended)
                {
                    error = NetworkSessionJoinError.SessionNotFound;
                }
                else if (state == NetworkSessionState.Playing)
                {
                    error = NetworkSessionJoinError.SessionNotJoinable;
                }
                else if (gamers == null || gamers.Count == 0 || roster.Count + gamers.Count > maxGamers)
                {
                    error = NetworkSessionJoinError.SessionFull;
                }
                if (error != null)
                {
                    link.Send(new SessionMessage(MessageKind.Refused) { JoinError = error.Value });
                    return 0;
                }
                int machine = nextMachine++;
                foreach (GamerInfo gamer in gamers)
                {
                    GamerInfo added = AddToRoster(machine, gamer);
                    SendToAll(new SessionMessage(MessageKind.GamerJoined) { Gamer = added });
                }
                machines[machine] = link;
                link.Send(Welcome(machine));
                Publish();
                return machine;
            }
        }

        /// <summary>
        /// One more gamer of a machine already in the session, while in the Lobby.
        /// </summary>
        public void AddGamer(int machine, GamerInfo gamer)
        {
            lock (sync)
            {
                if (ended || !machines.ContainsKey(machine) || roster.Count >= maxGamers ||
                    state == NetworkSessionState.Playing)
                {
                    return;
                }
                foreach (GamerInfo other in roster)
                {
                    if (other.Machine == machine && other.PlayerIndex == gamer.PlayerIndex)
                    {
                        return;
                    }
                }
                GamerInfo added = AddToRoster(machine, gamer);
                SendToAll(new SessionMessage(MessageKind.GamerJoined) { Gamer = added });
                Publish();
            }
        }

        /// <summary>
        /// Gives the gamer an unused id (never 0) and a gamertag unique in the session.
        /// </summary>
        GamerInfo AddToRoster(int machine, GamerInfo request)
        {
            byte id = lastId;
            do
            {
                id = (byte)(id == 255 ? 1 : id + 1);
            }
            while (FindGamer(id) != null);
            lastId = id;
            string gamertag = request.Gamertag;
            for (int n = 2; TagTaken(gamertag); n++)
            {
                gamertag = request.Gamertag + " (" + n + ")";
            }
            GamerInfo gamer = new GamerInfo
            {
                Id = id,
                Gamertag = gamertag,
                Machine = machine,
                PlayerIndex = request.PlayerIndex,
            };
            roster.Add(gamer);
            return gamer;
        }

        GamerInfo FindGamer(byte id)
        {
            foreach (GamerInfo gamer in roster)
            {
                if (gamer.Id == id)
                {
                    return gamer;
                }
            }
            return null;
        }

        bool TagTaken(string gamertag)
        {
            foreach (GamerInfo gamer in roster)
            {
                if (gamer.Gamertag == gamertag)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A machine left (or its connection ended): the others see its gamers leave.
        /// </summary>
        public void RemoveMachine(int machine)
        {
            lock (sync)
            {
                IMachineLink link;
                if (!machines.TryGetValue(machine, out link))
                {
                    return;
                }
                machines.Remove(machine);
                link.Close();
                for (int i = 0; i < roster.Count; i++)
                {
                    if (roster[i].Machine == machine)
                    {
                        SendToAll(new SessionMessage(MessageKind.GamerLeft) { GamerId = roster[i].Id });
                        roster.RemoveAt(i--);
                    }
                }
                Publish();
            }
        }

        public void SetState(NetworkSessionState newState)
        {
            lock (sync)
            {
                if (ended)
                {
                    return;
                }
                state = newState;
                SendToAll(new SessionMessage(MessageKind.State) { State = newState });
                Publish();
            }
        }

        /// <summary>
        /// Sends a packet to the machine of the recipient, or to every machine (recipient 0).
        /// </summary>
        public void RouteData(byte senderId, byte recipientId, byte[] data)
        {
            lock (sync)
            {
                SessionMessage message = new SessionMessage(MessageKind.Data)
                {
                    SenderId = senderId,
                    RecipientId = recipientId,
                    Data = data,
                };
                if (recipientId == 0)
                {
                    SendToAll(message);
                }
                else
                {
                    GamerInfo recipient = FindGamer(recipientId);
                    IMachineLink link;
                    if (recipient != null && machines.TryGetValue(recipient.Machine, out link))
                    {
                        link.Send(message);
                    }
                }
            }
        }

        void SendToAll(SessionMessage message)
        {
            foreach (IMachineLink link in machines.Values)
            {
                link.Send(message);
            }
        }

        /// <summary>
        /// The host leaves: every joined machine is told the session ended.
        /// </summary>
        public void Shutdown()
        {
            lock (sync)
            {
                if (ended)
                {
                    return;
                }
                ended = true;
                if (listener != null)
                {
                    listener.Stop();
                }
                SessionRegistry.Remove(registryFile);
                // Host migration is never attempted here: when the host leaves, each joined
                // machine is sent Ended with HostEndedSession. XNA can instead make another
                // machine the host when the session's AllowHostMigration is set.
                foreach (KeyValuePair<int, IMachineLink> pair in machines)
                {
                    if (pair.Key != 0)
                    {
                        pair.Value.Send(new SessionMessage(MessageKind.Ended) { EndReason = NetworkSessionEndReason.HostEndedSession });
                        pair.Value.Close();
                    }
                }
                machines.Clear();
            }
        }

        /// <summary>
        /// Writes what BeginFind shows of this session (hosted types only).
        /// </summary>
        void Publish()
        {
            if (registryFile != null && !ended && roster.Count > 0)
            {
                SessionRegistry.Write(registryFile, sessionType, roster[0].Gamertag, roster.Count, maxGamers, state);
            }
        }
    }

    #endregion

    #region Registry

    /// <summary>
    /// The hosted sessions of this machine: one small file per session in a temp folder, named
    /// after the host's process and port, removed when the session ends.
    /// </summary>
    internal static class SessionRegistry
    {
        static string Folder
        {
            get { return Path.Combine(Path.GetTempPath(), "AvatarBlockWar-sessions"); }
        }

        public static string FileFor(int port)
        {
            Directory.CreateDirectory(Folder);
            return Path.Combine(Folder, Environment.ProcessId + "-" + port + ".session");
        }

        public static void Write(string file, NetworkSessionType sessionType, string hostGamertag, int gamerCount,
                                 int maxGamers, NetworkSessionState state)
        {
            try
            {
                string port = Path.GetFileNameWithoutExtension(file).Split('-')[1];
                string temp = file + ".tmp";
                File.WriteAllLines(temp, new string[]
                {
                    port, sessionType.ToString(), hostGamertag, gamerCount.ToString(CultureInfo.InvariantCulture),
                    maxGamers.ToString(CultureInfo.InvariantCulture), state.ToString(),
                });
                File.Move(temp, file, true);
            }
            catch (IOException)
            {
            }
        }

        public static void Remove(string file)
        {
            if (file != null)
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// The sessions of that type in the Lobby with open slots. Files of ended processes are
        /// removed.
        /// </summary>
        public static List<AvailableNetworkSession> Find(NetworkSessionType sessionType, List<SignedInGamer> localGamers)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            if (sessionType == NetworkSessionType.Local || !Directory.Exists(Folder))
            {
                return found;
            }
            foreach (string file in Directory.GetFiles(Folder, "*.session"))
            {
                try
                {
                    int pid = Int32.Parse(Path.GetFileName(file).Split('-')[0], CultureInfo.InvariantCulture);
                    if (!ProcessIsRunning(pid))
                    {
                        Remove(file);
                        continue;
                    }
                    string[] lines = File.ReadAllLines(file);
                    int port = Int32.Parse(lines[0], CultureInfo.InvariantCulture);
                    NetworkSessionType type = (NetworkSessionType)Enum.Parse(typeof(NetworkSessionType), lines[1]);
                    int gamerCount = Int32.Parse(lines[3], CultureInfo.InvariantCulture);
                    int maxGamers = Int32.Parse(lines[4], CultureInfo.InvariantCulture);
                    NetworkSessionState state = (NetworkSessionState)Enum.Parse(typeof(NetworkSessionState), lines[5]);
                    if (type == sessionType && state == NetworkSessionState.Lobby && gamerCount < maxGamers)
                    {
                        found.Add(new AvailableNetworkSession(port, lines[2], gamerCount, maxGamers - gamerCount,
                                                              localGamers));
                    }
                }
                catch (Exception)
                {
                    // A file being replaced or not ours: skipped.
                }
            }
            return found;
        }

        static bool ProcessIsRunning(int pid)
        {
            try
            {
                using (Process process = Process.GetProcessById(pid))
                {
                    return !process.HasExited;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    #endregion
}
