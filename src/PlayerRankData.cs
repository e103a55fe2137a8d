/*
 * Serializable rank row with all numeric data held as strings, plus a comparer that orders rows by
 * rank points, highest first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerPVpRankInfo
{
    [SerializeField] public string playerRank;
    [SerializeField] public string playerUid;
    [SerializeField] public string playerName;
    [SerializeField] public string playerLevel;
    [SerializeField] public string playerRankPoint;
    [SerializeField] public string imagename;
    [SerializeField] public Sprite playerImage;
    [SerializeField] public bool isCurrentPlayer;
}

public class PlayerRankComparer : IComparer<PlayerPVpRankInfo>
{
    public int Compare(PlayerPVpRankInfo a, PlayerPVpRankInfo b)
    {
        int rankPointA;
        int.TryParse(a.playerRankPoint, out rankPointA);
        int rankPointB;
        int.TryParse(b.playerRankPoint, out rankPointB);
        // Unparsable points count as 0; the result is 1 when a has fewer points, so b sorts first:
        // a=100, b=200 gives 1.
        return rankPointA == rankPointB ? 0 :
            rankPointA < rankPointB || (rankPointA == rankPointB && rankPointA < rankPointB) ? 1 : -1;
    }
}
