/*
 * Shows one info card per away-mission officer. A card's index in player equals the officer's
 * PlayerStateMachine.playerIndex, and each card is renamed to the officer's name so later lookups
 * match by name. SetPlayerPropertiesInHUD writes step counts, HP, skills, name and face into named
 * child objects. ExpandPlayerInfoHUD uses isExpanded to decide which cards show details and which
 * are moved to the end of playerInfoHolder.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AwayMissionPlayerInfoHud : MonoBehaviour
{
    /// <summary>
    /// Cards at indexes beyond the assigned-officer count are hidden in InitPlayerInHUD.
    /// </summary>
    public GameObject[] player;

    public Transform playerInfoHolder;
	  /// <summary>
	  /// Scratch references that each SetPlayerPropertiesInHUD call overwrites.
	  /// </summary>
	  GameObject stepCount;
      GameObject playerInfo;

    PlayerStateMachine currentPlayer;
	public string currentPlayerName = string.Empty;

    public static AwayMissionPlayerInfoHud awayMissionPlayerInfoHud;
    
	public static AwayMissionPlayerInfoHud Instance()
    {
        if (awayMissionPlayerInfoHud == null)
            awayMissionPlayerInfoHud = GameObject.Find("PlayerInfoHudPanel").GetComponent<AwayMissionPlayerInfoHud>();
        return awayMissionPlayerInfoHud;
    }

    public void SetPlayerPropertiesInHUD(PlayerStateMachine psm)
    {
        // The child paths "StepCount", "PlayerInfo", "name" and "Face" must exist on every card.
        stepCount = player[psm.playerIndex].transform.Find("StepCount").gameObject;
        playerInfo = this.player[psm.playerIndex].transform.Find("PlayerInfo").gameObject;

        stepCount.transform.Find("maxCount").gameObject.GetComponent<Text>().text = psm.GetMaxStepCount().ToString();

        stepCount.transform.Find("stepCount").gameObject.GetComponent<Text>().text = psm.GetPlayerStepCount().ToString();

        playerInfo.transform.Find("HP").Find("value").GetComponent<Text>().text = psm.GetHealthPoints().ToString();

        // AP shows GetMaxStepCount, the same value written to maxCount.
        playerInfo.transform.Find("AP").Find("value").GetComponent<Text>().text = psm.GetMaxStepCount().ToString();
        playerInfo.transform.Find("Combat").Find("value").GetComponent<Text>().text =  psm.combatSkills.ToString();
        playerInfo.transform.Find("Science").Find("value").GetComponent<Text>().text =  psm.scienceSkills.ToString();
        playerInfo.transform.Find("Diplomacy").Find("value").GetComponent<Text>().text = psm.diplomacySkills.ToString();
        playerInfo.transform.Find("Engineering").Find("value").GetComponent<Text>().text = psm.engineeringSkills.ToString();

        player[psm.playerIndex].transform.Find("name").GetComponent<Text>().text = psm.name;

        player[psm.playerIndex].transform.Find("Face").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(psm.officerCode);
    }

    /// <summary>
    /// Hides the cards from the assigned count upward. For example, 2 assigned officers and 4 cards
    /// hides cards 2 and 3.
    /// </summary>
    public void InitPlayerInHUD(PlayerStateMachine psm)
    {
        //---------------------------------------------
        // Disable the extra HUD info for the players
	    //---------------------------------------------
	    int noOfOfficersAssignedToAM = SessionCommon.Instance ().GetOfficersAssignedToAM ().Count;
	    for (int i = noOfOfficersAssignedToAM; i < player.Length; i++)
    	    player[i].SetActive(false);
        
        //---------------------------------------------
        // Update the player hud and name
	    //---------------------------------------------
        player[psm.playerIndex].name = psm.name;

        // Update the Player Data
        currentPlayer = psm;
        SetPlayerPropertiesInHUD(psm);
    }

    public void UpdatePlayerInHUD()
    {
        for (int i = 0; i < PlayerManager.Instance()._playerList.Count;i++ )
        {
            UpdatePlayerInfo(PlayerManager.Instance()._playerList[i].GetComponent<PlayerStateMachine>());
        }
    }

    /// <summary>
    /// A card whose HP is zero or below is hidden but still gets its text updated.
    /// </summary>
    public void UpdatePlayerInfo(PlayerStateMachine psm)
    {
        if (psm.GetHealthPoints() <= 0)
        {
            player[psm.playerIndex].SetActive(false);
        }

        currentPlayer = psm;

        // Update the Player Data
        SetPlayerPropertiesInHUD(psm);
    }
	
    public bool isExpanded = false;

    /// <summary>
    /// Resets every card, including hidden ones, to a step count of "0".
    /// </summary>
    public void resetStepCounts()
    {
        for (int i = 0; i < player.Length; i++)
        {
            GameObject stepCount = player[i].transform.Find("StepCount").gameObject;
            stepCount.transform.Find("stepCount").gameObject.GetComponent<Text>().text = "0";	
        }
    }

    /// <summary>
    /// Collapses the HUD with the given player highlighted, shows or hides the holder, then gives
    /// that player's card a click listener.
    /// </summary>
    public void ActivateCurrentPlayerSelection(bool enable , int playerIndex = 0)
    {
        if (PlayerManager.Instance()._playerList == null)
        {
            return;
        }
        ExpandPlayerInfoHUD(false, PlayerManager.Instance()._playerList[playerIndex].name);
        playerInfoHolder.gameObject.SetActive(enable);
        AddPlayerButtonAction(playerIndex);
    }

    /// <summary>
    /// Old listeners are removed first so repeated calls do not stack. The lambda captures
    /// playerIndex and expands the card with that index's name.
    /// </summary>
    private void AddPlayerButtonAction(int playerIndex)
    {
        for (int i = 0; i < PlayerManager.Instance()._playerList.Count; i++)
        {
            if (PlayerManager.Instance()._playerList[i].name == PlayerManager.Instance()._playerList[playerIndex].name)
            {
                player[i].GetComponent<Button>().onClick.RemoveAllListeners();
                player[i].GetComponent<Button>().onClick.AddListener(() => 
                {
                    ExpandPlayerInfoHUD(true, player[playerIndex].name);
                });
            }
        }
    }

    /// <summary>
    /// When expanding, every card shows its details and only the named one is highlighted. When
    /// collapsing, the named card is remembered in currentPlayerName, and its button is enabled
    /// only if the HUD is not expanded. The other cards keep their details only while isExpanded is
    /// true.
    /// </summary>
    public void ExpandPlayerInfoHUD(bool shouldExpand, string playerName = "")
    {
        if (shouldExpand)
        {
            this.playerInfoHolder.GetComponent<Animator>().SetTrigger("ShowPlayerHUD");
            isExpanded = true;
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].name == playerName)
                {
                    HighlightPlayerButtonInHUD(player[i], true, false);
                    ShowOrHidePlayerInfo(player[i], true);
                }
                else
                {
                    HighlightPlayerButtonInHUD(player[i], false, false);
                    MoveDownInHieracchy(player[i]);
                    ShowOrHidePlayerInfo(player[i], true);
                }
            }
        }
        else
        {
            for (int i = 0; i < player.Length; i++)
            {
                if (player[i].name == playerName)
                {
                    currentPlayerName = playerName;
                    HighlightPlayerButtonInHUD(player[i], true, !isExpanded);
                    ShowOrHidePlayerInfo(player[i], true);
                    if (!isExpanded)
                    {
                        MoveDownInHieracchy(player[i]);
                    }
                }
                else
                {
                    HighlightPlayerButtonInHUD(player[i], false, false);
                    if (isExpanded)
                    {
                        MoveDownInHieracchy(player[i]);
                        ShowOrHidePlayerInfo(player[i], true);
                    }
                    else
                    {
                        ShowOrHidePlayerInfo(player[i], false);
                    }
                }
            }
        }
    }

    private void HighlightPlayerButtonInHUD(GameObject currentPlayerButton, bool shouldHighlight, bool shouldEnableButton)
    {
        currentPlayerButton.transform.Find("DisabledLayer").gameObject.SetActive(!shouldHighlight);
        currentPlayerButton.GetComponent<Button>().enabled = shouldEnableButton;
    }

    /// <summary>
    /// Detaching and re-attaching moves the card to the last child position under playerInfoHolder.
    /// </summary>
    private void MoveDownInHieracchy(GameObject playerButton)
    {
        playerButton.transform.SetParent(null);
        playerButton.transform.SetParent(playerInfoHolder);
    }

    private void ShowOrHidePlayerInfo(GameObject playerPanel, bool shouldShow)
    {
        GameObject playerInfo = playerPanel.transform.Find("PlayerInfo").gameObject;
        playerInfo.SetActive(shouldShow);
    }

    /// <summary>
    /// Must be started as a coroutine. It waits delayTime seconds, then plays random away-mission
    /// music.
    /// </summary>
    public IEnumerator PlayAMBackGroundMusicAfterDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        SoundManager.Instance().PlayRandomAMMusic(false);
    }
}
