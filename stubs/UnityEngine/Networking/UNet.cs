// Stand-in for the Unity engine: UNet, the high-level networking API (UnityEngine.Networking,
// .Match, .Types): NetworkManager, NetworkMatch (matchmaker), NetworkServer, ClientScene,
// NetworkConnection, PlayerController, NetworkIdentity, NetworkBehaviour, NetworkClient.
//
// ONE PROCESS, NO SOCKETS. Everything lives in this process:
// - The matchmaker is a list of the matches created in this process (CreateMatch adds, ListMatches
//   lists the listed, non-full ones in creation order, JoinMatch takes a place, SetMatchAttributes
//   lists/unlists, DestroyMatch/DropConnection of the host removes; a host's StopServer removes its
//   matches too, as the service does when a host leaves). The match list changes at once; the
//   callbacks arrive on a later frame through a coroutine of the NetworkMatch component (so they
//   stop when StopMatchMaker destroys it, as in the engine). MatchInfo.address is "localhost".
// - NetworkServer is static, as in the engine: one server per process, run by the NetworkManager that
//   called StartHost/StartServer. StartClient on another NetworkManager (after JoinMatch, or with the
//   server's address) connects to that server over "loopback": a pair of NetworkConnection objects
//   (server side, client side). Connect/ready/add-player/disconnect messages are delivered on a later
//   frame (StandInDispatch): OnServerConnect then OnClientConnect; ClientScene.Ready/AddPlayer lead to
//   OnServerReady and OnServerAddPlayer(conn, playerControllerId) on the server's manager.
// - Player objects are NOT duplicated per side: the one object the server's manager spawns stands for
//   the player on the host and on the client. Its flags are set from the host's point of view by
//   NetworkServer.AddPlayerForConnection / Spawn: every spawned object has isServer and isClient
//   (the host is a client too); the host's own player (local connection) also has isLocalPlayer and
//   hasAuthority; a remote client's player on the host has isServer only (no isLocalPlayer).
//   OnStartServer, OnStartClient and (host player) OnStartLocalPlayer/OnStartAuthority are called on
//   its NetworkBehaviours. NetworkIdentity.StandInSetFlags (stand-in only) lets a test or the game's
//   own player class look at an object from the other side. Commands/RPCs are not routed here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
    public enum NodeID : ushort { Invalid = 0 }
    public enum SourceID : ulong { Invalid = ulong.MaxValue }
    public enum AppID : ulong { Invalid = ulong.MaxValue }

    public class NetworkAccessToken
    {
        private readonly byte[] m_Bytes;
        public NetworkAccessToken() { m_Bytes = new byte[64]; }
        public NetworkAccessToken(byte[] array) { m_Bytes = array ?? new byte[64]; }
        public NetworkAccessToken(string strArray) { m_Bytes = string.IsNullOrEmpty(strArray) ? new byte[64] : Convert.FromBase64String(strArray); }
        public byte[] array => m_Bytes;
        public string GetByteString() => Convert.ToBase64String(m_Bytes);
        public bool IsValid() => m_Bytes.Any(b => b != 0);
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public MatchInfo() { }
        public string address { get; internal set; }
        public int port { get; internal set; }
        public int domain { get; internal set; }
        public NetworkID networkId { get; internal set; } = NetworkID.Invalid;
        public NetworkAccessToken accessToken { get; internal set; } = new NetworkAccessToken();
        public NodeID nodeId { get; internal set; } = NodeID.Invalid;
        public bool usingRelay { get; internal set; }
        public override string ToString() => string.Format("{0} @ {1}:{2} [{3},{4}]", networkId, address, port, nodeId, usingRelay);
    }

    public class MatchInfoDirectConnectSnapshot
    {
        public NodeID nodeId { get; internal set; }
        public string publicAddress { get; internal set; }
        public string privateAddress { get; internal set; }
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
        public Dictionary<string, long> matchAttributes { get; internal set; } = new Dictionary<string, long>();
        public List<MatchInfoDirectConnectSnapshot> directConnectInfos { get; internal set; } = new List<MatchInfoDirectConnectSnapshot>();
    }

    // The in-process matchmaking service.
    internal static class MatchRegistry
    {
        internal sealed class Record
        {
            public NetworkID id;
            public string name, password;
            public uint size;
            public bool listed;
            public int elo, domain;
            public NodeID hostNode;
            public NetworkManager host;
            public readonly List<NodeID> nodes = new List<NodeID>();
        }
        internal static readonly List<Record> s_Matches = new List<Record>();
        private static ulong s_NextId = 1;
        private static ushort s_NextNode = 1;

        internal static NodeID NewNode() { if (s_NextNode == 0) s_NextNode = 1; return (NodeID)s_NextNode++; }
        internal static NetworkID NewId() => (NetworkID)(s_NextId++);
        internal static Record Find(NetworkID id) => s_Matches.FirstOrDefault(m => m.id == id);
        internal static void RemoveHostedBy(NetworkManager mgr) => s_Matches.RemoveAll(m => ReferenceEquals(m.host, mgr) || m.host == null);
        internal static MatchInfo Info(Record r, NodeID node) =>
            new MatchInfo { address = "localhost", port = 7777, domain = r.domain, networkId = r.id, nodeId = node, usingRelay = true, accessToken = new NetworkAccessToken(Guid.NewGuid().ToByteArray().Concat(new byte[48]).ToArray()) };
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        public Uri baseUri { get; set; } = new Uri("https://mm.unet.unity3d.com");
        public void SetProgramAppID(AppID programAppID) { }

        // The answer arrives on a later frame, from this component's coroutine.
        private Coroutine Answer(Action deliver)
        {
            if (!gameObject.activeInHierarchy) { StandInDispatch.Post(deliver); return null; }
            return StartCoroutine(Later(deliver));
        }
        private static IEnumerator Later(Action deliver) { yield return null; deliver(); }

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            var r = new MatchRegistry.Record
            {
                id = MatchRegistry.NewId(), name = matchName ?? "", password = matchPassword ?? "", size = matchSize, listed = matchAdvertise,
                elo = eloScoreForMatch, domain = requestDomain, hostNode = MatchRegistry.NewNode(), host = GetComponent<NetworkManager>()
            };
            r.nodes.Add(r.hostNode);
            MatchRegistry.s_Matches.Add(r);
            var info = MatchRegistry.Info(r, r.hostNode);
            return Answer(() => callback?.Invoke(true, "", info));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            var r = MatchRegistry.Find(netId);
            string failure = r == null ? "Match not found" : r.nodes.Count >= r.size ? "Match is full"
                : r.password != (matchPassword ?? "") ? "Incorrect password" : null;
            if (failure != null) return Answer(() => callback?.Invoke(false, failure, null));
            var node = MatchRegistry.NewNode();
            r.nodes.Add(node);
            var info = MatchRegistry.Info(r, node);
            return Answer(() => callback?.Invoke(true, "", info));
        }

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            var list = MatchRegistry.s_Matches
                .Where(m => m.listed && m.domain == requestDomain && m.nodes.Count < m.size && m.host != null
                    && (string.IsNullOrEmpty(matchNameFilter) || m.name.IndexOf(matchNameFilter, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (!filterOutPrivateMatchesFromResults || m.password.Length == 0))
                .Skip(Math.Max(0, startPageNumber) * Math.Max(1, resultPageSize)).Take(Math.Max(1, resultPageSize))
                .Select(m => new MatchInfoSnapshot
                {
                    networkId = m.id, hostNodeId = m.hostNode, name = m.name, averageEloScore = m.elo, maxSize = (int)m.size,
                    currentSize = m.nodes.Count, isPrivate = m.password.Length > 0
                }).ToList();
            return Answer(() => callback?.Invoke(true, "", list));
        }

        public Coroutine SetMatchAttributes(NetworkID networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
        {
            var r = MatchRegistry.Find(networkId);
            if (r != null) r.listed = isListed;
            return Answer(() => callback?.Invoke(r != null, r != null ? "" : "Match not found"));
        }

        public Coroutine DestroyMatch(NetworkID networkId, int requestDomain, BasicResponseDelegate callback)
        {
            var r = MatchRegistry.Find(networkId);
            if (r != null) MatchRegistry.s_Matches.Remove(r);
            return Answer(() => callback?.Invoke(r != null, r != null ? "" : "Match not found"));
        }

        public Coroutine DropConnection(NetworkID netId, NodeID dropNodeId, int requestDomain, BasicResponseDelegate callback)
        {
            var r = MatchRegistry.Find(netId);
            bool ok = r != null && r.nodes.Remove(dropNodeId);
            if (ok && dropNodeId == r.hostNode) MatchRegistry.s_Matches.Remove(r);
            return Answer(() => callback?.Invoke(ok, ok ? "" : "Connection not found"));
        }
    }
}

namespace UnityEngine.Networking
{
    public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError }

    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        private readonly uint m_Value;
        public NetworkInstanceId(uint value) { m_Value = value; }
        public uint Value => m_Value;
        public bool IsEmpty() => m_Value == 0;
        public static NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        public static NetworkInstanceId Zero = new NetworkInstanceId(0);
        public bool Equals(NetworkInstanceId other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId o && Equals(o);
        public override int GetHashCode() => (int)m_Value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value == b.m_Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value != b.m_Value;
        public override string ToString() => m_Value.ToString();
    }

    public class PlayerController
    {
        internal const short MaxPlayersPerClient = 32;
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
        public PlayerController() { }
        internal PlayerController(GameObject go, short playerControllerId)
        {
            gameObject = go;
            unetView = go != null ? go.GetComponent<NetworkIdentity>() : null;
            this.playerControllerId = playerControllerId;
        }
        public bool IsValid => playerControllerId != -1;
        public override string ToString() => string.Format("ID={0} NetworkIdentity NetID={1} Player={2}", playerControllerId,
            unetView != null ? unetView.netId.ToString() : "null", gameObject != null ? gameObject.name : "null");
    }

    public class NetworkConnection : IDisposable
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        public float lastMessageTime;
        public NetworkError lastError;
        public bool logNetworkMessages;
        private readonly List<PlayerController> m_PlayerControllers = new List<PlayerController>();

        // Stand-in: the other end of the loopback pair, which side this is, and its manager.
        internal NetworkConnection m_Peer;
        internal bool m_ServerSide;
        internal bool m_Local;
        internal NetworkManager m_Manager;
        internal bool m_Connected = true;

        public List<PlayerController> playerControllers => m_PlayerControllers;
        public HashSet<NetworkIdentity> clientOwnedObjects { get; } = new HashSet<NetworkIdentity>();
        public bool isConnected => m_Connected;

        internal void SetPlayerController(PlayerController player)
        {
            while (player.playerControllerId >= m_PlayerControllers.Count) m_PlayerControllers.Add(new PlayerController());
            m_PlayerControllers[player.playerControllerId] = player;
        }
        internal void RemovePlayerController(short id)
        {
            if (id >= 0 && id < m_PlayerControllers.Count) m_PlayerControllers[id] = new PlayerController();
        }
        public bool GetPlayerController(short playerControllerId, out PlayerController playerController)
        {
            playerController = playerControllerId >= 0 && playerControllerId < m_PlayerControllers.Count && m_PlayerControllers[playerControllerId].IsValid
                ? m_PlayerControllers[playerControllerId] : null;
            return playerController != null;
        }

        public void Disconnect()
        {
            if (!m_Connected) return;
            if (m_ServerSide) NetworkServer.DisconnectConnection(this);
            else NetworkClient.DisconnectConnection(this);
        }
        public void Dispose() { }
        public override string ToString() => string.Format("hostId: {0} connectionId: {1} isReady: {2}", hostId, connectionId, isReady);
    }

    public class NetworkClient
    {
        internal static readonly List<NetworkClient> s_Clients = new List<NetworkClient>();
        public NetworkConnection connection { get; internal set; }
        public bool isConnected => connection != null && connection.isConnected;
        public string serverIp { get; internal set; } = "";
        public int serverPort { get; internal set; }
        public static bool active => s_Clients.Count > 0;
        public static List<NetworkClient> allClients => new List<NetworkClient>(s_Clients);
        public void Disconnect() { if (connection != null) connection.Disconnect(); }
        public void Shutdown() { Disconnect(); s_Clients.Remove(this); }

        // The client side closes: the server's manager hears of it on a later frame.
        internal static void DisconnectConnection(NetworkConnection clientSide)
        {
            clientSide.m_Connected = false;
            var serverSide = clientSide.m_Peer;
            if (serverSide == null || !serverSide.m_Connected) return;
            serverSide.m_Connected = false;
            NetworkServer.s_Connections.Remove(serverSide);
            var mgr = serverSide.m_Manager;
            StandInDispatch.Post(() => { if (mgr != null) mgr.OnServerDisconnect(serverSide); });
        }
    }

    public static class NetworkServer
    {
        internal static NetworkManager s_Manager;
        internal static bool s_Active;
        internal static readonly List<NetworkConnection> s_Connections = new List<NetworkConnection>();
        internal static readonly Dictionary<NetworkInstanceId, NetworkIdentity> s_Objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static uint s_NextNetId = 1;
        private static int s_NextConnectionId = 1;

        // The server is gone with its manager (EngineLoop.Reset destroys it).
        public static bool active => s_Active && s_Manager != null;
        public static bool localClientActive => active && s_Connections.Any(c => c.m_Local);
        public static ReadOnlyCollection<NetworkConnection> connections => s_Connections.AsReadOnly();
        public static ReadOnlyCollection<NetworkConnection> localConnections => s_Connections.Where(c => c.m_Local).ToList().AsReadOnly();
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects => s_Objects;
        public static bool dontListen { get; set; }
        public static int listenPort { get; internal set; }

        internal static bool Start(NetworkManager mgr, int port)
        {
            if (active) { Debug.LogError("NetworkServer is already active (one server per process)."); return false; }
            s_Manager = mgr; s_Active = true; listenPort = port;
            s_Connections.Clear(); s_Objects.Clear();
            ClientScene.s_ReadyConnection = null;       // left over from a server that is gone
            NetworkClient.s_Clients.Clear();
            return true;
        }

        // A new loopback connection pair: the server's manager hears OnServerConnect and the client's
        // OnClientConnect, on a later frame.
        internal static NetworkConnection Connect(NetworkManager clientMgr, bool local)
        {
            var serverMgr = s_Manager;
            int id = local ? 0 : s_NextConnectionId++;
            var s = new NetworkConnection { connectionId = id, hostId = local ? -1 : 0, address = local ? "localClient" : "localhost", m_ServerSide = true, m_Local = local, m_Manager = serverMgr };
            var c = new NetworkConnection { connectionId = id, hostId = local ? -1 : 0, address = local ? "localServer" : "localhost", m_ServerSide = false, m_Local = local, m_Manager = clientMgr };
            s.m_Peer = c; c.m_Peer = s;
            s_Connections.Add(s);
            StandInDispatch.Post(() =>
            {
                if (s.m_Connected && serverMgr != null) serverMgr.OnServerConnect(s);
                if (c.m_Connected && clientMgr != null) clientMgr.OnClientConnect(c);
            });
            return c;
        }

        internal static void DisconnectConnection(NetworkConnection serverSide)
        {
            serverSide.m_Connected = false;
            s_Connections.Remove(serverSide);
            var clientSide = serverSide.m_Peer;
            if (clientSide == null || !clientSide.m_Connected) return;
            clientSide.m_Connected = false;
            var mgr = clientSide.m_Manager;
            StandInDispatch.Post(() => { if (mgr != null) mgr.OnClientDisconnect(clientSide); });
        }

        public static void DisconnectAll()
        {
            foreach (var c in s_Connections.ToArray()) if (!c.m_Local) DisconnectConnection(c);
        }

        public static void Shutdown()
        {
            DisconnectAll();
            foreach (var c in s_Connections.ToArray()) { c.m_Connected = false; if (c.m_Peer != null) c.m_Peer.m_Connected = false; }
            s_Connections.Clear();
            s_Objects.Clear();
            s_Active = false;
            s_Manager = null;
        }

        public static void SetClientReady(NetworkConnection conn) { if (conn != null) { conn.isReady = true; if (conn.m_Peer != null) conn.m_Peer.isReady = true; } }
        public static void SetClientNotReady(NetworkConnection conn) { if (conn != null) { conn.isReady = false; if (conn.m_Peer != null) conn.m_Peer.isReady = false; } }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (!active) { Debug.LogError("AddPlayer: the server is not active."); return false; }
            if (player == null) { Debug.LogError("AddPlayer: playerGameObject is null"); return false; }
            var identity = player.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
            if (conn.GetPlayerController(playerControllerId, out _)) { Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use."); return false; }
            var pc = new PlayerController(player, playerControllerId);
            conn.SetPlayerController(pc);
            conn.m_Peer?.SetPlayerController(pc);
            identity.m_PlayerControllerId = playerControllerId;
            identity.m_ConnectionToClient = conn;
            identity.m_ConnectionToServer = conn.m_Peer;
            conn.clientOwnedObjects.Add(identity);
            SpawnIdentity(identity, conn.m_Local);
            return true;
        }

        public static void Spawn(GameObject obj)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            var identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            SpawnIdentity(identity, false);
        }

        private static void SpawnIdentity(NetworkIdentity identity, bool hostLocalPlayer)
        {
            if (identity.m_NetId.IsEmpty()) identity.m_NetId = new NetworkInstanceId(s_NextNetId++);
            s_Objects[identity.m_NetId] = identity;
            identity.StandInSetFlags(true, true, hostLocalPlayer, hostLocalPlayer);
            foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnStartServer();
            foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnStartClient();
            if (hostLocalPlayer)
            {
                foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnStartAuthority();
                foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
            }
        }

        public static void UnSpawn(GameObject obj)
        {
            var identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null) return;
            s_Objects.Remove(identity.m_NetId);
            foreach (var b in identity.GetComponents<NetworkBehaviour>()) b.OnNetworkDestroy();
            identity.StandInSetFlags(false, false, false, false);
            identity.m_NetId = NetworkInstanceId.Zero;
        }

        // Destroys the object on the server and (being the same object) on every client.
        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null)
            {
                UnSpawn(obj);
                foreach (var c in s_Connections)
                {
                    c.clientOwnedObjects.Remove(identity);
                    for (short i = 0; i < c.playerControllers.Count; i++)
                        if (c.playerControllers[i].gameObject == obj) { c.RemovePlayerController(i); c.m_Peer?.RemovePlayerController(i); }
                }
            }
            Object.Destroy(obj);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            if (conn == null) return;
            foreach (var pc in conn.playerControllers.ToArray())
                if (pc.IsValid && pc.gameObject != null) Destroy(pc.gameObject);
            conn.playerControllers.Clear();
            conn.m_Peer?.playerControllers.Clear();
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) =>
            s_Objects.TryGetValue(netId, out var id) && id != null ? id.gameObject : null;
    }

    public static class ClientScene
    {
        internal static NetworkConnection s_ReadyConnection;
        public static NetworkConnection readyConnection => s_ReadyConnection;
        public static bool ready => s_ReadyConnection != null && s_ReadyConnection.isConnected;
        public static List<PlayerController> localPlayers => s_ReadyConnection != null ? s_ReadyConnection.playerControllers : new List<PlayerController>();
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects => NetworkServer.s_Objects;

        // Tells the server this client is ready: OnServerReady on the server's manager, a frame later.
        public static bool Ready(NetworkConnection conn)
        {
            if (conn == null) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            if (ready && ReferenceEquals(s_ReadyConnection, conn)) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
            s_ReadyConnection = conn;
            conn.isReady = true;
            var serverSide = conn.m_Peer;
            if (serverSide != null)
                StandInDispatch.Post(() => { var m = serverSide.m_Manager; if (serverSide.m_Connected && m != null) m.OnServerReady(serverSide); });
            return true;
        }

        public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId);
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (playerControllerId < 0 || playerControllerId >= PlayerController.MaxPlayersPerClient)
            { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is out of range"); return false; }
            if (readyConn != null) { s_ReadyConnection = readyConn; readyConn.isReady = true; }
            if (s_ReadyConnection == null) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
            if (s_ReadyConnection.GetPlayerController(playerControllerId, out _)) { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use."); return false; }
            var serverSide = s_ReadyConnection.m_Peer;
            if (serverSide == null) return false;
            StandInDispatch.Post(() => { var m = serverSide.m_Manager; if (serverSide.m_Connected && m != null) m.OnServerAddPlayer(serverSide, playerControllerId); });
            return true;
        }

        public static bool RemovePlayer(short playerControllerId)
        {
            if (s_ReadyConnection == null || !s_ReadyConnection.GetPlayerController(playerControllerId, out var pc)) return false;
            var serverSide = s_ReadyConnection.m_Peer;
            StandInDispatch.Post(() => { var m = serverSide?.m_Manager; if (serverSide != null && m != null) m.OnServerRemovePlayer(serverSide, pc); });
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkServer.FindLocalObject(netId);
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        [SerializeField] private bool m_ServerOnly;
        [SerializeField] private bool m_LocalPlayerAuthority;
        [NonSerialized] internal NetworkInstanceId m_NetId;
        [NonSerialized] internal bool m_IsServer, m_IsClient, m_IsLocalPlayer, m_HasAuthority;
        [NonSerialized] internal short m_PlayerControllerId = -1;
        [NonSerialized] internal NetworkConnection m_ConnectionToClient, m_ConnectionToServer;

        public bool isServer => m_IsServer;
        public bool isClient => m_IsClient;
        public bool isLocalPlayer => m_IsLocalPlayer;
        public bool hasAuthority => m_HasAuthority;
        public NetworkInstanceId netId => m_NetId;
        public NetworkConnection connectionToClient => m_ConnectionToClient;
        public NetworkConnection connectionToServer => m_ConnectionToServer;
        public NetworkConnection clientAuthorityOwner => m_ConnectionToClient;
        public short playerControllerId => m_PlayerControllerId;
        public bool serverOnly { get => m_ServerOnly; set => m_ServerOnly = value; }
        public bool localPlayerAuthority { get => m_LocalPlayerAuthority; set => m_LocalPlayerAuthority = value; }
        public ReadOnlyCollection<NetworkConnection> observers => NetworkServer.connections;

        /// <summary>Stand-in only: sets the network flags (see the top of UNet.cs).</summary>
        public void StandInSetFlags(bool isServer, bool isClient, bool isLocalPlayer, bool hasAuthority)
        { m_IsServer = isServer; m_IsClient = isClient; m_IsLocalPlayer = isLocalPlayer; m_HasAuthority = hasAuthority; }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity m_Identity;
        public NetworkIdentity netIdentity
        {
            get
            {
                if (m_Identity == null || m_Identity.gameObject != gameObject) m_Identity = GetComponent<NetworkIdentity>();
                return m_Identity;
            }
        }
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool isServerOnly => isServer && !isClient;
        public bool isClientOnly => isClient && !isServer;
        public bool hasAuthority => netIdentity != null && netIdentity.hasAuthority;
        public bool localPlayerAuthority => netIdentity != null && netIdentity.localPlayerAuthority;
        public NetworkInstanceId netId => netIdentity != null ? netIdentity.netId : NetworkInstanceId.Invalid;
        public NetworkConnection connectionToServer => netIdentity?.connectionToServer;
        public NetworkConnection connectionToClient => netIdentity?.connectionToClient;
        public short playerControllerId => netIdentity != null ? netIdentity.playerControllerId : (short)-1;

        [NonSerialized] private uint m_SyncVarDirtyBits;
        protected uint syncVarDirtyBits => m_SyncVarDirtyBits;
        public void SetDirtyBit(uint dirtyBit) => m_SyncVarDirtyBits |= dirtyBit;
        public void ClearAllDirtyBits() => m_SyncVarDirtyBits = 0;
        protected bool syncVarHookGuard { get; set; }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        public virtual void OnNetworkDestroy() { }
        public virtual int GetNetworkChannel() => 0;
        public virtual float GetNetworkSendInterval() => 0.1f;
    }

    public class NetworkManager : MonoBehaviour
    {
        private static NetworkManager s_Singleton;
        public static NetworkManager singleton
        {
            get
            {
                if (s_Singleton == null) s_Singleton = FindObjectOfType<NetworkManager>();
                return s_Singleton;
            }
        }

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public string serverBindAddress = "";
        public bool serverBindToIP;
        public bool dontDestroyOnLoad = true;
        public bool runInBackground = true;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;
        public string onlineScene = "", offlineScene = "";
        public string matchHost = "mm.unet.unity3d.com";
        public int matchPort = 443;
        public string matchName = "default";
        public uint matchSize = 4;
        public int maxConnections = 4;

        [NonSerialized] public NetworkMatch matchMaker;
        [NonSerialized] public MatchInfo matchInfo;
        [NonSerialized] public List<MatchInfoSnapshot> matches;
        [NonSerialized] public NetworkClient client;
        [NonSerialized] public bool isNetworkActive;
        [NonSerialized] private bool m_IsServer;

        public int numPlayers => NetworkServer.s_Connections.Sum(c => c.playerControllers.Count(p => p.IsValid));
        public bool IsClientConnected() => client != null && client.isConnected;

        // ---- matchmaker ----

        public void StartMatchMaker()
        {
            s_Singleton = this;
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
            matchMaker.baseUri = new Uri("https://" + matchHost + ":" + matchPort);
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

        public void SetMatchHost(string newHost, int port, bool https) { matchHost = newHost; matchPort = port; }

        // ---- server / host / client ----

        public bool StartServer() => StartServer(null);
        public bool StartServer(MatchInfo info)
        {
            s_Singleton = this;
            if (!NetworkServer.Start(this, networkPort)) return false;
            if (info != null) matchInfo = info;
            m_IsServer = true;
            isNetworkActive = true;
            OnStartServer();
            return true;
        }

        public virtual NetworkClient StartHost() => StartHost(null);
        public virtual NetworkClient StartHost(MatchInfo info)
        {
            OnStartHost();
            if (!StartServer(info)) return null;
            client = new NetworkClient { serverIp = "localServer", serverPort = networkPort };
            NetworkClient.s_Clients.Add(client);
            client.connection = NetworkServer.Connect(this, true);
            OnStartClient(client);
            return client;
        }

        public NetworkClient StartClient() => StartClient(null);
        public NetworkClient StartClient(MatchInfo info)
        {
            s_Singleton = this;
            if (info != null) matchInfo = info;
            isNetworkActive = true;
            client = new NetworkClient { serverIp = info != null ? info.address : networkAddress, serverPort = info != null ? info.port : networkPort };
            NetworkClient.s_Clients.Add(client);
            var match = info != null ? MatchRegistry.Find(info.networkId) : null;
            bool reachable = NetworkServer.active && (info == null ? IsThisMachine(networkAddress) && networkPort == NetworkServer.listenPort
                : match != null && ReferenceEquals(match.host, NetworkServer.s_Manager));
            if (reachable) client.connection = NetworkServer.Connect(this, false);
            else
            {
                // Nothing answers: the connection fails (NetworkError.Timeout) on a later frame.
                var conn = new NetworkConnection { connectionId = -1, address = client.serverIp, m_Manager = this, lastError = NetworkError.Timeout };
                client.connection = conn;
                StandInDispatch.Post(() => { if (conn.m_Connected && this != null) { conn.m_Connected = false; OnClientDisconnect(conn); } });
            }
            OnStartClient(client);
            return client;
        }

        private static bool IsThisMachine(string address) =>
            string.IsNullOrEmpty(address) || address == "localhost" || address == "127.0.0.1" || address == "::1";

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
            MatchRegistry.RemoveHostedBy(this);
            NetworkServer.Shutdown();
            m_IsServer = false;
            isNetworkActive = client != null;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                var conn = client.connection;
                if (conn != null && conn.isConnected)
                {
                    if (conn.m_Local) { conn.m_Connected = false; if (conn.m_Peer != null) { conn.m_Peer.m_Connected = false; NetworkServer.s_Connections.Remove(conn.m_Peer); } }
                    else NetworkClient.DisconnectConnection(conn);
                }
                if (ReferenceEquals(ClientScene.s_ReadyConnection, conn)) ClientScene.s_ReadyConnection = null;
                NetworkClient.s_Clients.Remove(client);
                client = null;
            }
            isNetworkActive = m_IsServer && NetworkServer.active;
        }

        // ---- server callbacks ----

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);
        public virtual void OnServerReady(NetworkConnection conn) => NetworkServer.SetClientReady(conn);
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            if (playerPrefab.GetComponent<NetworkIdentity>() == null) { Debug.LogError("The PlayerPrefab does not have a NetworkIdentity. Please add a NetworkIdentity to the player prefab."); return; }
            var player = Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) => OnServerAddPlayer(conn, playerControllerId);
        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
        }
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
        public virtual void OnServerSceneChanged(string sceneName) { }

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
        public virtual void OnClientNotReady(NetworkConnection conn) { }
        public virtual void OnClientSceneChanged(NetworkConnection conn) { }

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
            else Debug.LogError("Create Failed:" + matchInfo);
        }
        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList) => matches = matchList;
        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) { this.matchInfo = matchInfo; StartClient(matchInfo); }
            else Debug.LogError("Join Failed:" + extendedInfo);
        }
        public virtual void OnDestroyMatch(bool success, string extendedInfo) { }
        public virtual void OnDropConnection(bool success, string extendedInfo) { }
        public virtual void OnSetMatchAttributes(bool success, string extendedInfo) { }
    }

    // Only for the OnServerAddPlayer overload with extra data; nothing is serialized here.
    public class NetworkReader
    {
        public NetworkReader() { }
        public NetworkReader(byte[] buffer) { }
    }
}
