using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills one PvP leaderboard row from a player record. The other players' rank is a zero-based
/// position, shown as that position plus one. The current player's rank is shown as it is, or as
/// the localized "NA" when it is 0. For example, the other player at index 0 shows "1", and the
/// current player with rank 0 shows "NA". The record's own playerRank field is not used here.
/// </summary>
public class PlayerPVPRankItem : MonoBehaviour{

    public Image playerAvatar;
    public Text playerName;
    public Text playerRnkPoint;
    public Image infoPanelBG;
    public Text playerRank;
    public Text playerLevel;
    public Color playerColor;
    public Color otherPlayerColor;

    public void Init(PlayerPVpRankInfo playerPvPInfo, int rank)
    {
        playerAvatar.sprite = playerPvPInfo.playerAvatarSprite;
        playerName.text = playerPvPInfo.playerName;
        playerLevel.text = "LVL " + playerPvPInfo.playerLevel;
        playerRnkPoint.text = playerPvPInfo.playerRankPoint;

        string NA = LocalizationManager.Instance.GetText("NA");

        playerRank.text = playerPvPInfo.isCurrentPlayer ? (rank == 0 ? NA : rank.ToString()): (rank + 1).ToString();
    }
}

[Serializable]
public class PlayerPVpRankInfo
{
    public Sprite playerAvatarSprite;
    public string id;
    public string playerRank;
    public string playerLevel;
    public string playerName;
    public string activeOfficerCode;
    public string playerRankPoint;
    public bool isCurrentPlayer;
}
