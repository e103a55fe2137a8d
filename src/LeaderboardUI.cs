/*
 * Shows a fetched PvP ranking each time the object is enabled. TapOnLeaderBoard starts a request
 * coroutine on SKApiHandler, and its callback stores the list and calls InitLeaderboard, which
 * reorders ties and builds one prefab row per entry, the current player going to a separate bar.
 * OnDisable destroys the rows and hides the bar, heading and spinner, so each enable rebuilds from
 * a fresh request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardUI : MonoBehaviour
{
    [SerializeField]
    private GameObject loadingIndicator;
    [SerializeField]
    private GameObject heading;
    [SerializeField]
    private PlayerPVPRankItem currentPlayerInfoBar;

    public Transform pvpPlayerRankItemHolder;

    public List<PlayerPVpRankInfo> allPlayersPVPRankInfo;

    void OnEnable()
    {
        TapOnLeaderBoard();
    }

    void OnDisable()
    {
        ClearLeaderboard();
        heading.SetActive(false);
        loadingIndicator.SetActive(false);
        currentPlayerInfoBar.gameObject.SetActive(false);
    }

    void InitLeaderboard()
    {
        // Among neighbours with equal rank-point strings, a lower level moves behind a higher one,
        // and after a swap i steps back so the previous pair is checked again. Example: levels 3
        // then 5 at i=4 swap, i becomes 2, then 3 after the increment. int.Parse throws on
        // non-numeric levels.
        for (int i = 0; i < allPlayersPVPRankInfo.Count - 1; i++)
        {
            if (allPlayersPVPRankInfo[i].playerRankPoint == allPlayersPVPRankInfo[i + 1].playerRankPoint && int.Parse(allPlayersPVPRankInfo[i].playerLevel) < int.Parse(allPlayersPVPRankInfo[i + 1].playerLevel))
            {
                PlayerPVpRankInfo tempInfo = allPlayersPVPRankInfo[i + 1];
                allPlayersPVPRankInfo[i + 1] = allPlayersPVPRankInfo[i];
                allPlayersPVPRankInfo[i] = tempInfo;
                i = Math.Max(i - 2, -1);
            }
        }

        for (int i = 0; i < allPlayersPVPRankInfo.Count; i++)
        {
            if (allPlayersPVPRankInfo[i].isCurrentPlayer)
            {
                currentPlayerInfoBar.gameObject.SetActive(true);
                // The bar gets the rank parsed from the entry's own playerRank text, while other
                // rows get their list index i, which also counts the current player's slot.
                currentPlayerInfoBar.Init(allPlayersPVPRankInfo[i], int.Parse(allPlayersPVPRankInfo[i].playerRank));
            }
            else
            {
                GameObject rankContent = Instantiate(ResourceDatabase.Instance().GetPrefab("PlayerRankContent"));
                rankContent.transform.SetParent(pvpPlayerRankItemHolder);
                // SetParent keeps the world transform by default, so scale is reset to one under
                // the holder.
                rankContent.transform.localScale = Vector3.one;
                rankContent.GetComponent<PlayerPVPRankItem>().Init(allPlayersPVPRankInfo[i], i);
            }

        }
    }

    void PutPlayerInTheMiddleOfTheList(PlayerPVpRankInfo myPvPRankInfo)
    {
        // Swaps the given entry with the one at Count/2, e.g. index 25 of 50; IndexOf gives -1 for
        // an absent entry, which makes the later write throw.
        int currentIndex = allPlayersPVPRankInfo.IndexOf(myPvPRankInfo);
        int middleIndex = allPlayersPVPRankInfo.Count / 2;
        if (middleIndex < 0)
            middleIndex = 0;

        if (currentIndex != middleIndex)
        {
            PlayerPVpRankInfo temp = allPlayersPVPRankInfo[middleIndex];
            allPlayersPVPRankInfo[middleIndex] = myPvPRankInfo;
            allPlayersPVPRankInfo[currentIndex] = temp;
        }
    }

    void ClearLeaderboard()
    {
        // GetComponentInChildren<Transform>(true) returns the holder's own transform, also while it
        // is inactive (as in OnDisable). Enumerating a Transform visits its direct children.
        foreach (Transform child in pvpPlayerRankItemHolder.GetComponentInChildren<Transform>(true))
        {
            Destroy(child.gameObject);
        }
    }

    void TapOnLeaderBoard()
    {
        loadingIndicator.SetActive(true);
        heading.SetActive(false);
        StartCoroutine(SKApiHandler.Instance.GetTop50UserWorldwide((obj) => {
            allPlayersPVPRankInfo = obj;
            InitLeaderboard();
            loadingIndicator.SetActive(false);
            heading.SetActive(true);

        }));
    }
}
