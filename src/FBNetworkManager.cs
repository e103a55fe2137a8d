/*
 * Wraps Unity's UNET NetworkManager as a single instance that runs online matchmaking, tracks
 * networked players and republishes the engine callbacks as C# events. Finding a match starts the
 * matchmaker and lists the first page. The first listed match is joined, or, if the list is empty
 * and a match name is set, a new match is created. Callbacks passed to the create and join methods
 * are stored once, run and cleared when the matchmaker answers, and then the matching event fires.
 * RegisterNetworkPlayer fills connectedPlayers, the stop handlers destroy and clear it, and a
 * disconnect during an unfinished game shows the online win screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.UI;

public class FBNetworkManager : NetworkManager
{
    public event System.Action<FBNetworkPlayer> playerJoined;
    public event System.Action<FBNetworkPlayer> playerLeft;
    public event System.Action hostStarted;
    public event System.Action serverStopped;
    public event System.Action clientStopped;
    public event System.Action<NetworkConnection> clientConnected;
    public event System.Action<NetworkConnection> clientDisconnected;
    public event System.Action<NetworkConnection, int> clientError;
    public event System.Action<NetworkConnection, int> serverError;
    public event System.Action<bool, string> sceneChanged;
    public event System.Action serverClientDisconnected;

    public event System.Action<bool, MatchInfo> matchCreated;
    public event System.Action<bool, MatchInfo> matchJoined;
    public event System.Action matchDropped;

    /// <summary>
    /// True whenever NetworkServer is active, so a host counts as a server too.
    /// </summary>
    public static bool s_IsServer{get{return NetworkServer.active;}}

    /// <summary>
    /// Kept in registration order; GetPlayerById indexes by position, so ids shift on removal: with
    /// three players, removing index 0 makes the player at id 2 become id 1.
    /// </summary>
    public List<FBNetworkPlayer> connectedPlayers { get; private set; }
    /// <summary>
    /// Set in Awake by the first manager to wake; later managers destroy their own GameObject
    /// instead.
    /// </summary>
    public static FBNetworkManager Instance { get; protected set; }
    public static bool s_InstanceExists { get { return Instance != null; } }
    public FBNetworkPlayer m_NetPlayer;

    [SerializeField] protected int m_MultiplayerMaxPlayers = 2;
    private System.Action m_NextHostStartedCallback;
    /// <summary>
    /// Each holds at most one pending callback, so a second create or join before the matchmaker
    /// answers replaces the first.
    /// </summary>
    private System.Action<bool, MatchInfo> m_NextMatchCreatedCallback = null;
    private System.Action<bool, MatchInfo> m_NextMatchJoinedCallback = null;


    [SerializeField] protected FBNetworkPlayer m_NetworkPlayerPrefab;

    static readonly string s_LobbySceneName = "FBLobby";
    static readonly string s_GameSceneName = "FBLobby";

    private String stMatchName;
    /// <summary>
    /// Number of match snapshots asked for in each ListMatches request.
    /// </summary>
    private int PAGE_SIZE = 10;

    /// <summary>
    /// Only the surviving instance creates connectedPlayers, so a duplicate's list stays null while
    /// it is destroyed.
    /// </summary>
    protected virtual void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            connectedPlayers = new List<FBNetworkPlayer>();
        }
    }

    /// <summary>
    /// The identity check stops a destroyed duplicate from clearing the live singleton.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Does nothing unless the matchmaker has been started.
    /// </summary>
    public void Disconnect()
    {
        if (matchMaker != null)
        {
            StopMatchmakingGame();
        }
    }

    public void DisconnectAndReturnToMenu()
    {
        Disconnect();
    }

    /// <summary>
    /// Requires StartMatchMaker to have run, since matchMaker is used without a null check; the
    /// match is advertised, has no password, and capacity comes from m_MultiplayerMaxPlayers.
    /// </summary>
    public void StartMatchmakingGame(string gameName, System.Action<bool, MatchInfo> onCreate)
    {
        m_NextMatchCreatedCallback = onCreate;

        matchMaker.CreateMatch(
            gameName,
            (uint)m_MultiplayerMaxPlayers,
            true,
            "", "", "", 0, 0,
            OnMatchCreate
            );
    }

    /// <summary>
    /// Like StartMatchmakingGame, this needs a running matchmaker; the join result arrives in
    /// OnMatchJoined.
    /// </summary>
    public void JoinMatchmakingGame(NetworkID networkId, System.Action<bool, MatchInfo> onJoin)
    {
        m_NextMatchJoinedCallback = onJoin;

        matchMaker.JoinMatch(
            networkId,
            "", "", "", 0, 0,
            OnMatchJoined
            );
    }

    public static FBNetworkPlayer GetPlayerForConnection(NetworkConnection conn)
    {
        // Assumes the connection already has at least one player controller; an empty list throws.
        return conn.playerControllers[0].gameObject.GetComponent<FBNetworkPlayer>();
    }

    public FBNetworkPlayer GetPlayerById(int id)
    {
        return connectedPlayers[id];
    }

    /// <summary>
    /// Both branches stop the matchmaker and forget the match; a server stops the host, that is the
    /// server and its local client, while a pure client stops only its client.
    /// </summary>
    protected void StopMatchmakingGame()
    {
        if (s_IsServer)
        {
            StopMatchMaker();
            StopHost();
            matchInfo = null;
        }
        else
        {
            StopMatchMaker();
            StopClient();
            matchInfo = null;
        }
    }

    protected void UnlistMatch()
    {
        if (matchMaker != null && matchInfo != null)
        {
            // Hiding the match from listings keeps later ListMatches calls from offering a match
            // that already has its opponent.
            matchMaker.SetMatchAttributes(matchInfo.networkId, false, 0, delegate (bool success, string info)
            {
                Debug.Log("Match hidden: " + matchInfo.address);
            });
        }
    }

    protected void ListMatch()
    {
        if (matchMaker != null)
        {
            matchMaker.SetMatchAttributes(matchInfo.networkId, true, 0, delegate(bool success, string info)
            {
                Debug.Log("Match shown");
            });
        }
    }

    /// <summary>
    /// Game state is exchanged only once a second player exists. On the server, a remote player's
    /// object sends the payload to clients by RPC, and on a client, its own player sends its
    /// payload to the server by command.
    /// </summary>
    public void RegisterNetworkPlayer(FBNetworkPlayer newPlayer)
    {
        connectedPlayers.Add(newPlayer);
        if (connectedPlayers.Count > 1)
        {
            // if the host just joined and he's not a localPlayer
            // send him the current data so he can draw all visual elements
            // corresponding to gameplay
            // RPC ServerData
            if (newPlayer.isServer)
            {
                if (!newPlayer.isLocalPlayer)
                {
                    string data = FBOnlineGameplayHandler.Instance().GetPayloadStr(null, true);
                    newPlayer.CallRpcServerData(data);
                }
            }
            else
            {   
                if (newPlayer.isLocalPlayer)
                {
                    string data = FBOnlineGameplayHandler.Instance().GetPayloadStr(null, true);
                    newPlayer.CallCmdClientData(data);
                }               
            }
        }
        // Fires after any state exchange, for every registered player.
        if (playerJoined != null)
            playerJoined(newPlayer);
    }

    public void DeregisterNetworkPlayer(FBNetworkPlayer removedPlayer)
    {
        // Removing a player that was never registered is a no-op, but playerLeft still fires.
        int index = connectedPlayers.IndexOf(removedPlayer);
        if (index >= 0)
            connectedPlayers.RemoveAt(index);
        
        if (playerLeft != null)
            playerLeft(removedPlayer);
    }

    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
        base.OnClientError(conn, errorCode);
        if (clientError != null)
            clientError(conn, errorCode);
    }

    public override void OnClientConnect(NetworkConnection conn)
    {
        // Base is not called; the client marks itself ready and asks for player controller 0,
        // which leads the server to OnServerAddPlayer.
        ClientScene.Ready(conn);
        ClientScene.AddPlayer(0);

        if (clientConnected != null)
            clientConnected(conn);
    }

    public override void OnClientDisconnect(NetworkConnection conn)
    {
        base.OnClientDisconnect(conn);
        if (clientDisconnected != null)
            clientDisconnected(conn);

        // Losing the connection before the game ends shows the remaining player the online win
        // screen.
        if (!FBGameplayHandler.Instance().isGameOver)
        {
            FBUIManager.Instance().OnlineWinScreen();
        }
    }

    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
        base.OnServerError(conn, errorCode);
        if (serverError != null)
            serverError(conn, errorCode);
    }

    public override void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
    {
        // DontDestroyOnLoad keeps the player object alive across scene loads until a stop handler
        // destroys it.
        FBNetworkPlayer player = Instantiate<FBNetworkPlayer>(m_NetworkPlayerPrefab);
        DontDestroyOnLoad(player);
        NetworkServer.AddPlayerForConnection(conn, player.gameObject, playerControllerId);
    }

    public override void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
    {
        base.OnServerRemovePlayer(conn, player);
        // Looks up the player through the connection's first controller and drops it from
        // connectedPlayers.
        FBNetworkPlayer playerModel = GetPlayerForConnection(conn);
        if (playerModel != null)
        {
            Destroy(playerModel);
            connectedPlayers.Remove(playerModel);
        }
    }

    public override void OnServerReady(NetworkConnection conn)
    {
        base.OnServerReady(conn);
    }

    public override void OnServerConnect(NetworkConnection conn)
    {
        base.OnServerConnect(conn);
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        base.OnServerDisconnect(conn);

        if (serverClientDisconnected != null)
            serverClientDisconnected();

        // Same win-screen rule as on the client side, with a null check on the gameplay handler.
        if (FBGameplayHandler.Instance() != null && !FBGameplayHandler.Instance().isGameOver)
        {
            FBUIManager.Instance().OnlineWinScreen();
        }
    }

    public override void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        base.OnMatchCreate(success, extendedInfo, matchInfo);

        // The cancel button is shown whether or not creation succeeded.
        FleetBattleUIManager.Instance().searchingCancelButton.gameObject.SetActive(true);


        // The callback is cleared after it runs so that a later match result cannot invoke it
        // again.
        if (m_NextMatchCreatedCallback != null)
        {
            m_NextMatchCreatedCallback(success, matchInfo);
            m_NextMatchCreatedCallback = null;
        }
        if (matchCreated != null)
            matchCreated(success, matchInfo);
    }

    public override void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        base.OnMatchJoined(success, extendedInfo, matchInfo);

        // Runs after the base handler, so the joined match is hidden once this client is in it.
        UnlistMatch();

        if (m_NextMatchJoinedCallback != null)
        {
            m_NextMatchJoinedCallback(success, matchInfo);
            m_NextMatchJoinedCallback = null;
        }
        if (matchJoined != null)
            matchJoined(success, matchInfo);
    }

    public override void OnDropConnection(bool success, string extendedInfo)
    {
        base.OnDropConnection(success, extendedInfo);
        if (matchDropped != null)
            matchDropped();
    }



    public override void OnStartServer()
    {
      base.OnStartServer();
    }

    public override void OnStopServer()
    {
        base.OnStopServer();
        // NetworkServer.Destroy removes each player object on all clients; destroyed entries
        // compare equal to null and are skipped.
        for (int index = 0; index < connectedPlayers.Count; index++)
        {
            var player = connectedPlayers[index];
            if (player != null)
                NetworkServer.Destroy(player.gameObject);
        }
        connectedPlayers.Clear();

        if (serverStopped != null)
            serverStopped();
    }

    public override void OnStopClient()
    {
        base.OnStopClient();

        // client shutdown also needs to destroy remaining NetworkIdentity objects that weren't destroyed by scene unload.
        for (int index = 0; index < connectedPlayers.Count; index++)
        {
            // A client can only destroy its local copies, so plain Destroy is used here.
            var player = connectedPlayers[index];
            if (player != null)
                Destroy(player.gameObject);
        }
        connectedPlayers.Clear();

        if (clientStopped != null)
            clientStopped();
    }

    public override void OnStartHost()
    {
        base.OnStartHost();
        // The one-shot callback runs before the public hostStarted event.
        if (m_NextHostStartedCallback != null)
        {
            m_NextHostStartedCallback();
            m_NextHostStartedCallback = null;
        }
        if (hostStarted != null)
            hostStarted();
    }

    public void SetMatchName(String name)
    {
        stMatchName = name;
    }

    public String GetMatchName()
    {
        return stMatchName;
    }

    /// <summary>
    /// Sets the online battle flag, starts the matchmaker and asks for page 0; OnMatchList then
    /// decides whether to join or create.
    /// </summary>
    public void OnFindMatchClicked()
    {
        PSectorManager.isOnlineBattleMode = true;

        StartMatchMaker();
        RequestPage(0);
    }

    public void RequestPage(int page)
    {
        // An empty name filter lists matches of any name, and false keeps private matches in the
        // results.
        if (matchMaker != null )
            matchMaker.ListMatches(page, PAGE_SIZE, string.Empty, false, 0, 0, OnMatchList);
    }

    private void StartMatchmaking()
    {
        // The empty callback means results are handled only by OnMatchCreate and the matchCreated
        // event.
        StartMatchmakingGame(GetMatchName(), (success, matchInfo) => {
        });
    }

    /// <summary>
    /// The success flag is not checked; only the list decides. For example, three snapshots on page
    /// 0 join the first, and an empty list with no match name set just returns and waits.
    /// </summary>
    private void OnMatchList(bool flag, string extraInfo, List<MatchInfoSnapshot> response)
    {

        if (response == null)
            return;
        if (response.Count == 0)
        {
            if (String.IsNullOrEmpty(GetMatchName())) // we don't want to create a match. Just wait until someone creates it or exit
                return;

            StartMatchmaking();
            return;
        }
        if (response[0] != null)
            JoinMatch(response[0].networkId);
    }

    private void JoinMatch(UnityEngine.Networking.Types.NetworkID networkId)
    {
        // The empty callback leaves join handling to OnMatchJoined and the matchJoined event.
        JoinMatchmakingGame(networkId, (success, matchInfo) => {
        });

    }
}
