// Stand-in for the Unity engine: UNet, the high-level networking API (UnityEngine.Networking,
// .Match, .Types): NetworkManager, NetworkMatch (matchmaker), NetworkServer, ClientScene,
// NetworkConnection, PlayerController, NetworkIdentity, NetworkBehaviour, NetworkClient.
//
// Two games on this machine meet as two devices do, each running its own part:
// - The matchmaker is a service (stubs/GameServer/Matchmaker.cs) at EngineSettings.MatchmakerUrl
//   (GAME_MATCHMAKER_URL, the game server's address unless set). NetworkMatch asks it over HTTP; the
//   answer arrives on a later frame through a coroutine of the NetworkMatch component (so it stops when
//   StopMatchMaker destroys it, as in the engine). CreateMatch gives the service this machine's
//   loopback address and a free port, where StartHost(matchInfo) then listens; JoinMatch answers with
//   them and StartClient(matchInfo) connects there.
// - A connection to another game is a loopback TCP link carrying messages of strings: ready,
//   add player, spawn and destroy of a player object (the client instantiates the manager's
//   playerPrefab, kept across scenes as the server's copy is), commands (client to server), client
//   RPCs and synchronised values (server to clients). A reader thread queues what arrives; the frame
//   loop handles it (a hidden "[UNet]" object) and hears of a link that closed (OnServerDisconnect /
//   OnClientDisconnect). The host's own client is a local pair of connections in one process whose
//   messages arrive on a later frame (StandInDispatch); the host's objects are the ones its client
//   sees, so nothing is sent to it.
// - A spawned object's flags are its own game's view: on the server isServer and isClient (the host is
//   a client), isLocalPlayer and hasAuthority for the host's own player; on a joining game isClient,
//   and isLocalPlayer and hasAuthority for its own player.
// - The UNet code generator's calls take a plain form here: a NetworkBehaviour sends a command with
//   SendCommand(name, args) and a client RPC with SendRpc(name, args) (the generated SendCommandInternal
//   and SendRPCInternal); the receiving game runs the method of that name with the arguments (strings,
//   numbers, enums). SetDirtyBit on the server sends the object's [SyncVar] fields to the clients, which
//   set them through the generated "Network<field>" property (its hook) where there is one.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address { get; internal set; }
        public int port { get; internal set; }
        public int domain { get; internal set; }
        public NetworkID networkId { get; internal set; } = NetworkID.Invalid;
        public NodeID nodeId { get; internal set; } = NodeID.Invalid;
        public override string ToString() => string.Format("{0} @ {1}:{2} [{3}]", networkId, address, port, nodeId);
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public NodeID hostNodeId { get; internal set; }
        public string name { get; internal set; }
        public int averageEloScore { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
        public bool isPrivate { get; internal set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        public Uri baseUri { get; set; }

        // The service's answer, on a later frame from this component's coroutine.
        private Coroutine Ask(string call, Action<bool, string, JsonObject> deliver, params object[] query)
        {
            var q = new List<string>();
            for (int i = 0; i < query.Length; i += 2)
                q.Add(query[i] + "=" + Uri.EscapeDataString(query[i + 1] is bool b ? (b ? "true" : "false") : Convert.ToString(query[i + 1], CultureInfo.InvariantCulture)));
            return StartCoroutine(Answer(WebFetch.Start(new Uri(baseUri, "match/" + call + "?" + string.Join("&", q)).ToString(), "GET", null, null), deliver));
        }

        private static IEnumerator Answer(WebFetch fetch, Action<bool, string, JsonObject> deliver)
        {
            while (!fetch.isDone) yield return null;
            JsonObject answer = null;
            try { if (!fetch.networkError && fetch.responseCode == 200) answer = JsonNode.Parse(fetch.data) as JsonObject; } catch (Exception) { }
            if (answer == null) deliver(false, fetch.networkErrorText ?? "Matchmaker answered " + fetch.responseCode, null);
            else deliver((bool)answer["success"], (string)answer["extendedInfo"] ?? "", answer);
        }

        private static MatchInfo Info(JsonObject a) => new MatchInfo
        {
            networkId = (NetworkID)(ulong)a["id"], nodeId = (NodeID)(ushort)a["node"], domain = (int)a["domain"], address = (string)a["address"], port = (int)a["port"]
        };

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return Ask("create", (ok, info, a) => callback?.Invoke(ok, info, ok ? Info(a) : null), "name", matchName ?? "", "size", matchSize,
                "advertise", matchAdvertise, "password", matchPassword ?? "", "elo", eloScoreForMatch, "domain", requestDomain, "address", "127.0.0.1", "port", port);
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback) =>
            Ask("join", (ok, info, a) => callback?.Invoke(ok, info, ok ? Info(a) : null), "id", (ulong)netId, "password", matchPassword ?? "");

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback) =>
            Ask("list", (ok, info, a) => callback?.Invoke(ok, info, !ok ? null : a["matches"].AsArray().Select(m => new MatchInfoSnapshot
            {
                networkId = (NetworkID)(ulong)m["id"], hostNodeId = (NodeID)(ushort)m["hostNode"], name = (string)m["name"], maxSize = (int)m["size"],
                currentSize = (int)m["current"], isPrivate = (bool)m["private"], averageEloScore = (int)m["elo"]
            }).ToList()), "page", startPageNumber, "pageSize", resultPageSize, "filter", matchNameFilter ?? "", "noPrivate", filterOutPrivateMatchesFromResults, "domain", requestDomain);

        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback) =>
            Ask("attributes", (ok, info, a) => callback?.Invoke(ok, info), "id", (ulong)networkId, "listed", isListed);

        public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback) =>
            Ask("drop", (ok, info, a) => callback?.Invoke(ok, info), "id", (ulong)netId, "node", (ushort)dropNodeId);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Only two values exist in this stub; Unity's NetworkError has many more, and the code here
    /// only ever sets Ok, or Timeout for a link that closed before it ever connected.
    /// </summary>
    public enum NetworkError { Ok, Timeout }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }

    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        private readonly uint m_Value;
        public NetworkInstanceId(uint value) { m_Value = value; }
        public uint Value => m_Value;
        public bool IsEmpty() => m_Value == 0;
        public static NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        public bool Equals(NetworkInstanceId other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId o && Equals(o);
        public override int GetHashCode() => (int)m_Value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value == b.m_Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value != b.m_Value;
        public override string ToString() => m_Value.ToString();
    }

    public class PlayerController
    {
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
        public PlayerController() { }
        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go.GetComponent<NetworkIdentity>();
            this.playerControllerId = playerControllerId;
        }
        public bool IsValid => playerControllerId != -1;
    }

    // A loopback TCP link to the other game: each message a count of strings, then the strings.
    internal sealed class Link
    {
        private readonly TcpClient m_Tcp;
        private BinaryWriter m_Writer;
        internal readonly ConcurrentQueue<string[]> inbox = new ConcurrentQueue<string[]>();
        internal volatile bool connected, closed;

        internal Link(TcpClient tcp) { m_Tcp = tcp; if (tcp.Connected) Begin(); }

        internal static Link Connect(string address, int port)
        {
            var link = new Link(new TcpClient(AddressFamily.InterNetwork));
            Task.Run(async () =>
            {
                try { await link.m_Tcp.ConnectAsync(address == "localhost" ? "127.0.0.1" : address, port); link.Begin(); }
                catch (Exception) { link.closed = true; }
            });
            return link;
        }

        private void Begin()
        {
            m_Tcp.NoDelay = true;
            m_Writer = new BinaryWriter(m_Tcp.GetStream());
            connected = true;
            new Thread(Read) { IsBackground = true, Name = "UNet link" }.Start();
        }

        private void Read()
        {
            try
            {
                var reader = new BinaryReader(m_Tcp.GetStream());
                while (true)
                {
                    var message = new string[reader.ReadInt32()];
                    for (int i = 0; i < message.Length; i++) message[i] = reader.ReadString();
                    inbox.Enqueue(message);
                }
            }
            catch (Exception) { }
            closed = true;
        }

        internal void Send(string[] message)
        {
            lock (this)
            {
                try { m_Writer.Write(message.Length); foreach (string s in message) m_Writer.Write(s); m_Writer.Flush(); }
                catch (Exception) { closed = true; }
            }
        }

        internal void Close() { closed = true; try { m_Tcp.Close(); } catch (Exception) { } }
    }

    public class NetworkConnection
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        public NetworkError lastError;
        private readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();
        internal NetworkManager m_Manager;
        internal bool m_Connected = true, m_Announced;
        internal NetworkConnection m_Peer;      // the other half of the host's own (local) connection
        internal Link m_Link;                   // or the link to the other game

        public List<PlayerController> playerControllers => m_PlayerControllers;
        public bool isConnected => m_Connected;

        internal void SetPlayerController(PlayerController pc)
        {
            while (m_PlayerControllers.Count <= pc.playerControllerId) m_PlayerControllers.Add(new PlayerController());
            m_PlayerControllers[pc.playerControllerId] = pc;
        }

        internal void RemovePlayer(GameObject go)
        {
            for (int i = 0; i < m_PlayerControllers.Count; i++)
                if (m_PlayerControllers[i].gameObject == go) m_PlayerControllers[i] = new PlayerController();
        }

        public void Disconnect()
        {
            m_Connected = false;
            m_Link?.Close();
            if (m_Peer != null) { m_Peer.m_Connected = false; NetworkServer.s_Connections.Remove(m_Peer); }
        }

        // A message to the other side: over the link, or through the local pair on a later frame.
        internal void Send(params string[] message)
        {
            if (m_Link != null) { m_Link.Send(message); return; }
            var peer = m_Peer;
            if (peer != null) StandInDispatch.Post(() => { if (peer.m_Connected) peer.Receive(message); });
        }

        internal void Receive(string[] m)
        {
            NetworkIdentity identity = m.Length > 1 && uint.TryParse(m[1], out uint id) ? NetworkServer.Find(id) : null;
            switch (m[0])
            {
                case "ready": if (m_Manager != null) m_Manager.OnServerReady(this); break;
                case "add": if (m_Manager != null) m_Manager.OnServerAddPlayer(this, short.Parse(m[1])); break;
                case "spawn": ClientScene.Spawn(this, uint.Parse(m[1]), m[2] == "1", short.Parse(m[3])); break;
                case "destroy": if (identity != null) { NetworkServer.UnSpawn(identity); RemovePlayer(identity.gameObject); Object.Destroy(identity.gameObject); } break;
                // A command runs on the server's copy of the client's own object only.
                case "cmd": if (identity != null && identity.m_ConnectionToClient == this) NetworkBehaviour.Run(identity, m[2], m.Skip(3).ToArray()); break;
                case "rpc": if (identity != null) NetworkBehaviour.Run(identity, m[2], m.Skip(3).ToArray()); break;
                case "sync": if (identity != null) NetworkBehaviour.Apply(identity, m.Skip(2).ToArray()); break;
            }
        }
    }

    public class NetworkClient
    {
        internal static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
        public NetworkConnection connection { get; internal set; }
        public bool isConnected => connection != null && connection.isConnected;

        // The frame loop's part of a joining game's link: connected, messages, closed.
        internal static void Poll()
        {
            foreach (var client in s_Clients.ToArray())
            {
                var conn = client.connection;
                var link = conn?.m_Link;
                if (link == null || !conn.m_Connected || conn.m_Manager == null) continue;
                if (!conn.m_Announced && link.connected) { conn.m_Announced = true; conn.m_Manager.OnClientConnect(conn); }
                while (conn.m_Connected && link.inbox.TryDequeue(out var message)) NetworkServer.Handle(conn, message);
                if (conn.m_Connected && link.closed && link.inbox.IsEmpty)
                {
                    conn.m_Connected = false;
                    conn.lastError = conn.m_Announced ? NetworkError.Ok : NetworkError.Timeout;
                    conn.m_Manager.OnClientDisconnect(conn);
                }
            }
        }
    }

    public static class NetworkServer
    {
        internal static NetworkManager s_Manager;
        private static TcpListener s_Listener;
        private static readonly ConcurrentQueue<TcpClient> s_Accepted = new ConcurrentQueue<TcpClient>();
        internal static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        internal static readonly Dictionary<uint, NetworkIdentity> s_Objects = new Dictionary<uint, NetworkIdentity>();
        private static uint s_NextNetId = 1;
        private static int s_NextConnectionId = 1;

        // The server is gone with its manager (EngineLoop.Reset destroys it).
        public static bool active => s_Manager != null;

        internal static NetworkIdentity Find(uint netId) => s_Objects.TryGetValue(netId, out var id) && id != null ? id : null;

        internal static bool Start(NetworkManager mgr, int port)
        {
            if (active) { Debug.LogError("NetworkServer is already active (one server per process)."); return false; }
            Shutdown();
            var listener = new TcpListener(IPAddress.Loopback, port);
            try { listener.Start(); }
            catch (SocketException e) { Debug.LogError("NetworkServer could not listen on port " + port + ": " + e.Message); return false; }
            s_Listener = listener;
            Task.Run(async () =>
            {
                try { while (true) s_Accepted.Enqueue(await listener.AcceptTcpClientAsync()); }
                catch (Exception) { }
            });
            s_Manager = mgr;
            NetworkPump.Ensure();
            return true;
        }

        // The host's own client: OnServerConnect, then OnClientConnect, on a later frame.
        internal static NetworkConnection ConnectLocal(NetworkManager clientMgr)
        {
            var serverMgr = s_Manager;
            var s = new NetworkConnection { connectionId = 0, address = "localClient", m_Manager = serverMgr };
            var c = new NetworkConnection { connectionId = 0, address = "localServer", m_Manager = clientMgr, m_Announced = true };
            s.m_Peer = c; c.m_Peer = s;
            s_Connections.Add(s);
            StandInDispatch.Post(() =>
            {
                if (s.m_Connected && serverMgr != null) serverMgr.OnServerConnect(s);
                if (c.m_Connected && clientMgr != null) clientMgr.OnClientConnect(c);
            });
            return c;
        }

        // The frame loop's part of the server: new links, their messages, links that closed.
        internal static void Poll()
        {
            if (!active) return;
            while (s_Accepted.TryDequeue(out var tcp))
            {
                var conn = new NetworkConnection { connectionId = s_NextConnectionId++, hostId = 0, address = "127.0.0.1", m_Manager = s_Manager, m_Link = new Link(tcp), m_Announced = true };
                s_Connections.Add(conn);
                s_Manager.OnServerConnect(conn);
            }
            foreach (var conn in s_Connections.Where(c => c.m_Link != null).ToArray())
            {
                while (active && conn.m_Connected && conn.m_Link.inbox.TryDequeue(out var message)) Handle(conn, message);
                if (active && conn.m_Connected && conn.m_Link.closed && conn.m_Link.inbox.IsEmpty)
                {
                    conn.m_Connected = false;
                    s_Connections.Remove(conn);
                    s_Manager.OnServerDisconnect(conn);
                }
            }
        }

        internal static void Handle(NetworkConnection conn, string[] message)
        {
            try { conn.Receive(message); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
        }

        internal static void Shutdown()
        {
            foreach (var c in s_Connections) { c.m_Connected = false; c.m_Link?.Close(); if (c.m_Peer != null) c.m_Peer.m_Connected = false; }
            s_Connections.Clear();
            s_Objects.Clear();
            s_Listener?.Stop();
            s_Listener = null;
            while (s_Accepted.TryDequeue(out var tcp)) tcp.Close();
            s_Manager = null;
        }

        // To each ready client in another game.
        internal static void SendToClients(params string[] message)
        {
            foreach (var c in s_Connections) if (c.m_Link != null && c.isReady && c.m_Connected) c.Send(message);
        }

        private static string[] SpawnMessage(NetworkIdentity identity, NetworkConnection to) =>
            new[] { "spawn", identity.m_NetId.ToString(), identity.m_ConnectionToClient == to ? "1" : "0", identity.m_PlayerControllerId.ToString() };

        // The client is ready: its game is sent the objects there are.
        internal static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            if (conn.m_Peer != null) conn.m_Peer.isReady = true;
            if (conn.m_Link != null) foreach (var identity in s_Objects.Values.ToArray()) conn.Send(SpawnMessage(identity, conn));
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (!active) { Debug.LogError("AddPlayer: the server is not active."); return false; }
            var identity = player != null ? player.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity: " + player); return false; }
            var pc = new PlayerController(player, playerControllerId);
            conn.SetPlayerController(pc);
            conn.m_Peer?.SetPlayerController(pc);
            identity.m_PlayerControllerId = playerControllerId;
            identity.m_ConnectionToClient = conn;
            identity.m_ConnectionToServer = conn.m_Peer;
            identity.m_NetId = new NetworkInstanceId(s_NextNetId++);
            s_Objects[identity.m_NetId.Value] = identity;
            bool own = conn.m_Peer != null;      // the host's own player
            identity.SetFlags(true, true, own);
            foreach (var c in s_Connections) if (c.m_Link != null && c.isReady && c.m_Connected) c.Send(SpawnMessage(identity, c));
            foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnStartServer();
            identity.Started();
            return true;
        }

        internal static void UnSpawn(NetworkIdentity identity)
        {
            s_Objects.Remove(identity.m_NetId.Value);
            foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnNetworkDestroy();
            identity.SetFlags(false, false, false);
        }

        // Destroys the object here and in the clients' games.
        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null && Find(identity.m_NetId.Value) == identity)
            {
                SendToClients("destroy", identity.m_NetId.ToString());
                UnSpawn(identity);
                foreach (var c in s_Connections) { c.RemovePlayer(obj); c.m_Peer?.RemovePlayer(obj); }
            }
            Object.Destroy(obj);
        }

        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers.ToArray())
                if (pc.IsValid && pc.gameObject != null) Destroy(pc.gameObject);
        }
    }

    public static class ClientScene
    {
        internal static NetworkConnection s_ReadyConnection;

        // Tells the server this client is ready: OnServerReady on the server's manager.
        public static bool Ready(NetworkConnection conn)
        {
            s_ReadyConnection = conn;
            conn.isReady = true;
            conn.Send("ready");
            return true;
        }

        // Asks the server for a player object: OnServerAddPlayer on the server's manager.
        public static bool AddPlayer(short playerControllerId)
        {
            // Unlike Unity, this stub doesn't reject a negative or too-large playerControllerId,
            // or an id already in use on the connection; it only checks for a ready connection.
            if (s_ReadyConnection == null) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
            s_ReadyConnection.Send("add", playerControllerId.ToString());
            return true;
        }

        // The server spawned a player object: this game's copy of it.
        internal static void Spawn(NetworkConnection conn, uint netId, bool own, short playerControllerId)
        {
            // Unlike Unity, which spawns the prefab registered under the object's asset id, this
            // stub always instantiates the manager's playerPrefab, whatever object the server
            // spawned, and keeps it across scene loads.
            var prefab = conn.m_Manager != null ? conn.m_Manager.playerPrefab : null;
            if (prefab == null) { Debug.LogError("Failed to spawn server object, no playerPrefab on the NetworkManager"); return; }
            var go = Object.Instantiate(prefab);
            Object.DontDestroyOnLoad(go);
            var identity = go.GetComponent<NetworkIdentity>();
            identity.m_NetId = new NetworkInstanceId(netId);
            identity.m_PlayerControllerId = playerControllerId;
            identity.m_ConnectionToServer = conn;
            NetworkServer.s_Objects[netId] = identity;
            if (own) conn.SetPlayerController(new PlayerController(go, playerControllerId));
            identity.SetFlags(false, true, own);
            identity.Started();
        }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        [NonSerialized] internal NetworkInstanceId m_NetId;
        [NonSerialized] internal bool m_IsServer, m_IsClient, m_IsLocalPlayer;
        [NonSerialized] internal short m_PlayerControllerId = -1;
        [NonSerialized] internal NetworkConnection m_ConnectionToClient, m_ConnectionToServer;

        public bool isServer => m_IsServer;
        public bool isClient => m_IsClient;
        public bool isLocalPlayer => m_IsLocalPlayer;
        /// <summary>
        /// Here hasAuthority is always the same as isLocalPlayer; in Unity it can differ, depending
        /// on localPlayerAuthority and on authority given to a client for other objects.
        /// </summary>
        public bool hasAuthority => m_IsLocalPlayer;
        public NetworkInstanceId netId => m_NetId;
        public NetworkConnection connectionToClient => m_ConnectionToClient;
        public NetworkConnection connectionToServer => m_ConnectionToServer;
        public short playerControllerId => m_PlayerControllerId;

        internal void SetFlags(bool isServer, bool isClient, bool isLocalPlayer) { m_IsServer = isServer; m_IsClient = isClient; m_IsLocalPlayer = isLocalPlayer; }

        internal void Started()
        {
            foreach (var b in GetComponents<NetworkBehaviour>()) b.OnStartClient();
            if (!m_IsLocalPlayer) return;
            foreach (var b in GetComponents<NetworkBehaviour>()) b.OnStartAuthority();
            foreach (var b in GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool hasAuthority => netIdentity != null && netIdentity.hasAuthority;
        public NetworkInstanceId netId => netIdentity != null ? netIdentity.netId : NetworkInstanceId.Invalid;
        public NetworkConnection connectionToServer => netIdentity?.connectionToServer;
        public NetworkConnection connectionToClient => netIdentity?.connectionToClient;
        public short playerControllerId => netIdentity != null ? netIdentity.playerControllerId : (short)-1;

        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private FieldInfo[] SyncVars() => GetType().GetFields(Members).Where(f => f.IsDefined(typeof(SyncVarAttribute))).ToArray();

        private static string Text(object value) => Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";

        private static object Value(string text, Type type) => type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

        // On the server: the [SyncVar] fields of the dirty bits (the first field is bit 1) go to the clients.
        public void SetDirtyBit(uint dirtyBit)
        {
            // Unlike Unity, where SetDirtyBit only marks fields for the next serialisation, this
            // stub sends the chosen fields at once, and only to ready clients in another game. On
            // a client it does nothing.
            if (!isServer) return;
            var message = new List<string> { "sync", netId.ToString() };
            FieldInfo[] fields = SyncVars();
            for (int i = 0; i < fields.Length && i < 32; i++)
                if ((dirtyBit & (1u << i)) != 0) { message.Add(fields[i].Name); message.Add(Text(fields[i].GetValue(this))); }
            NetworkServer.SendToClients(message.ToArray());
        }

        /// <summary>The generated code's SendCommandInternal: runs cmdName(args) on the server's copy of this object.</summary>
        protected void SendCommand(string cmdName, params object[] args)
        {
            var conn = connectionToServer;
            if (conn == null || !conn.isConnected) { Debug.LogError("Command " + cmdName + " sent with no connection to the server"); return; }
            conn.Send(new[] { "cmd", netId.ToString(), cmdName }.Concat(args.Select(Text)).ToArray());
        }

        /// <summary>The generated code's SendRPCInternal: runs rpcName(args) on the copies of this object in the clients' games.</summary>
        protected void SendRpc(string rpcName, params object[] args)
        {
            if (!isServer) { Debug.LogError("RPC " + rpcName + " called on a client"); return; }
            NetworkServer.SendToClients(new[] { "rpc", netId.ToString(), rpcName }.Concat(args.Select(Text)).ToArray());
        }

        internal static void Run(NetworkIdentity identity, string method, string[] args)
        {
            foreach (var b in identity.GetComponents<NetworkBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethod(method, Members);
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                m.Invoke(b, ps.Select((p, i) => Value(args[i], p.ParameterType)).ToArray());
                return;
            }
            Debug.LogError("Found no method " + method + " on " + identity.name);
        }

        internal static void Apply(NetworkIdentity identity, string[] pairs)
        {
            foreach (var b in identity.GetComponents<NetworkBehaviour>())
                for (int i = 0; i + 1 < pairs.Length; i += 2)
                {
                    FieldInfo f = b.GetType().GetField(pairs[i], Members);
                    if (f == null) continue;
                    object value = Value(pairs[i + 1], f.FieldType);
                    PropertyInfo hook = b.GetType().GetProperty("Network" + f.Name, Members);
                    if (hook != null) hook.SetValue(b, value); else f.SetValue(b, value);
                }
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }
    }

    // The frame loop's part of the links (see the top of this file).
    internal sealed class NetworkPump : MonoBehaviour
    {
        private static NetworkPump s_Pump;

        internal static void Ensure()
        {
            if (s_Pump != null) return;
            var go = new GameObject("[UNet]");
            DontDestroyOnLoad(go);
            s_Pump = go.AddComponent<NetworkPump>();
        }

        private void Update()
        {
            NetworkServer.Poll();
            NetworkClient.Poll();
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public bool dontDestroyOnLoad = true;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;

        [NonSerialized] public NetworkMatch matchMaker;
        [NonSerialized] public MatchInfo matchInfo;
        [NonSerialized] public List<MatchInfoSnapshot> matches;
        [NonSerialized] public NetworkClient client;
        [NonSerialized] public bool isNetworkActive;

        // ---- matchmaker ----

        public void StartMatchMaker()
        {
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
            matchMaker.baseUri = new Uri(EngineSettings.MatchmakerUrl);
        }

        public void StopMatchMaker()
        {
            if (matchMaker != null && matchInfo != null && matchInfo.networkId != NetworkID.Invalid && matchInfo.nodeId != NodeID.Invalid)
                matchMaker.DropConnection(matchInfo.networkId, matchInfo.nodeId, matchInfo.domain, OnDropConnection);
            if (matchMaker != null) Destroy(matchMaker);
            matchMaker = null;
            matchInfo = null;
            matches = null;
        }

        // ---- server / host / client ----

        public bool StartServer(MatchInfo info)
        {
            if (!NetworkServer.Start(this, info != null ? info.port : networkPort)) return false;
            if (info != null) matchInfo = info;
            isNetworkActive = true;
            OnStartServer();
            return true;
        }

        public virtual NetworkClient StartHost(MatchInfo info)
        {
            OnStartHost();
            if (!StartServer(info)) return null;
            client = new NetworkClient();
            NetworkClient.s_Clients.Add(client);
            client.connection = NetworkServer.ConnectLocal(this);
            OnStartClient(client);
            return client;
        }

        public NetworkClient StartClient(MatchInfo info)
        {
            if (info != null) matchInfo = info;
            isNetworkActive = true;
            string address = info != null ? info.address : networkAddress;
            int port = info != null ? info.port : networkPort;
            client = new NetworkClient { connection = new NetworkConnection { address = address, m_Manager = this, m_Link = Link.Connect(address, port) } };
            NetworkClient.s_Clients.Add(client);
            NetworkPump.Ensure();
            OnStartClient(client);
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active || !ReferenceEquals(NetworkServer.s_Manager, this)) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = client != null;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.connection?.Disconnect();
                if (ReferenceEquals(ClientScene.s_ReadyConnection, client.connection)) ClientScene.s_ReadyConnection = null;
                NetworkClient.s_Clients.Remove(client);
                client = null;
            }
            isNetworkActive = NetworkServer.active && ReferenceEquals(NetworkServer.s_Manager, this);
        }

        // ---- server callbacks ----

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);
        public virtual void OnServerReady(NetworkConnection conn) => NetworkServer.SetClientReady(conn);
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            // Unity's default uses a registered start position when there is one, but this stub
            // always places the new player at the origin.
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab, Vector3.zero, Quaternion.identity), playerControllerId);
        }
        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
        }
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }

        // ---- client callbacks ----

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (autoCreatePlayer) ClientScene.AddPlayer(0);
        }
        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
            if (conn.lastError != NetworkError.Ok) Debug.LogError("ClientDisconnected due to error: " + conn.lastError);
        }
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }

        // ---- start/stop callbacks ----

        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }

        // ---- matchmaker callbacks ----

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) { this.matchInfo = matchInfo; StartHost(matchInfo); }
            else Debug.LogError("Create Failed:" + extendedInfo);
        }
        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) { this.matchInfo = matchInfo; StartClient(matchInfo); }
            else Debug.LogError("Join Failed:" + extendedInfo);
        }
        public virtual void OnDropConnection(bool success, string extendedInfo) { }
    }
}
