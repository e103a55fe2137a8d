/*
 * Hosts or joins a match through Unity's networking matchmaker via the shared FBNetworkManager.
 * Finding lists one page of matches, then OnMatchList joins the first one or, if none are listed,
 * hosts a new match instead. Start must run before any click handler, as it sets the match name
 * and manager reference.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.UI;

public class FBMatchMaker : MonoBehaviour
{
    string strMatchName;
    int playerOrignalRank;

    FBNetworkManager _networkManager;

    public static FBMatchMaker Instance { get; protected set; }

    int page;
    int pageSize;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        playerOrignalRank = 1;

        page = 0;
        pageSize = 10;

        // Rank 1 gives the match name "1", which GetLobbyNameWithRank returns as is.
        strMatchName = playerOrignalRank.ToString();

        _networkManager = FBNetworkManager.Instance;
    }

    public void OnPlayerChange1()
    {

    }

    public void OnPlayerChange2()
    {

    }

    public void OnCreateMatchClicked()
    {
        if (string.IsNullOrEmpty(strMatchName))
        {
            return;
        }

        _networkManager.StartMatchMaker();

        StartMatchmakingGame();
    }

    void StartMatchmakingGame()
    {
        _networkManager.StartMatchmakingGame(GetLobbyNameWithRank(), (success, matchInfo) =>
        {
            if (success)
            {

            }
        });
    }

    public void OnFindMatchClicked()
    {
        PSectorManager.isOnlineBattleMode = true;

        _networkManager.StartMatchMaker();

        RequestPage(0);
    }

    public void RequestPage(int page)
    {
        // If no matchmaker exists yet, nothing is requested, so OnMatchList is not called.
        if (_networkManager != null && _networkManager.matchMaker != null)
            _networkManager.matchMaker.ListMatches(page, pageSize, string.Empty, false, 0, 0, OnMatchList);
    }

    string GetLobbyNameWithRank()
    {
        return strMatchName;
    }

    public void OnMatchList(bool flag, string extraInfo, List<MatchInfoSnapshot> response)
    {
        if (response == null) return;

        if (response.Count == 0)
        {
            // Tests the page field, set to 0 in Start, not the argument given to RequestPage.
            if (page == 0)
            {
                // create a new match
                if (string.IsNullOrEmpty(strMatchName))
                    return;

                StartMatchmakingGame();
            }

            return;
        }

        //join other match
        if (response[0] != null)
            JoinMatch(response[0].networkId);
    }

    void JoinMatch(NetworkID networkId)
    {
        _networkManager.JoinMatchmakingGame(networkId, (success, matchInfo) =>
        {
            if (success)
            {

            }
        });
    }
}
