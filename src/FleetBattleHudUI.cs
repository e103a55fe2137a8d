/*
 * Runs the fleet battle HUD canvas: it keeps a singleton, glides the player ship to a fixed point,
 * reloads the away-mission scene, handles quitting, and switches between two input modes. Update
 * moves the current player ship each frame while bStartAnim is set, then clears the flag on
 * arrival. RestartScene and LoadCombat both free unused assets, re-enable the common HUD and start
 * an async load of the AwayMission scene. Only RestartScene plays a tap sound. The input-mode
 * methods always set the two bools to opposite values and move directional buttons between the map
 * and the ships.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FleetBattleHudUI : MonoBehaviour 
{
    /// <summary>
    /// Stays null until the first Instance() call fills it.
    /// </summary>
    static FleetBattleHudUI hudUI;

    public GameObject moveDirectionPanel;
    public bool bStartAnim = false;
    public bool _playerInputMode = false;
    public bool _screenInputMode = true;
    Vector3 destPos = new Vector3(7.5f, -1.5f, 0f);
    float speed = 2;

    /// <summary>
    /// GameObject.Find returns null when no active object has that name, and the chained
    /// GetComponent then throws.
    /// </summary>
    public static FleetBattleHudUI Instance()
    {
        if (hudUI == null)
        {
            hudUI = GameObject.Find ("FleetBattleCanvas").GetComponent<FleetBattleHudUI> ();
        }
        return hudUI;
    }

	void Start () 
    {
        moveDirectionPanel = GameObject.Find("FleetBattleCanvas").transform.Find("DirectionButtonPanel").gameObject;
	}
	
	void Update () 
    {
        if (bStartAnim)
        {
            Transform shipTransform = PlayerManager.Instance().currentPlayerGO.transform;
            // Lerp with factor speed*deltaTime covers a fraction of the remaining gap each frame,
            // so the ship slows as it nears the point. At 60 fps the factor is about 0.033, so a
            // ship 1 unit away moves about 0.033. The 0.1 threshold ends the glide.
            if (Vector3.Distance(shipTransform.position, destPos) >= 0.1f)
                shipTransform.position = Vector3.Lerp(shipTransform.position, destPos, speed * Time.deltaTime);
            else
                bStartAnim = false;
        }
	}

    public void RestartScene()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1F,false);
        Resources.UnloadUnusedAssets();
        Hud.Instance().enableCommonHudCanvas(true);

        MainDriver.Instance().sceneLoading = Const.SCENE.AwayMission.ToString();
        MainDriver.Instance().setLoadingHint(0);
        SceneManager.LoadSceneAsync(Const.SCENE.AwayMission.ToString());
    }

    public void LoadCombat()
    {
        Resources.UnloadUnusedAssets();
        Hud.Instance().enableCommonHudCanvas(true);
        MainDriver.Instance().sceneLoading = Const.SCENE.AwayMission.ToString();
        MainDriver.Instance().setLoadingHint(0);
        SceneManager.LoadSceneAsync(Const.SCENE.AwayMission.ToString());
    }

    public void Quit()
    {
        // Quit does nothing during an attack animation or while a popup is open.
        if (PlayerManager.Instance().isAttackAnimRunning())
            return;

        if (PopUp.IsPopupExists())
            return;

        // sound
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_POPUP_CLOSE, false, false, 1F,false);
        // The player leaves the battle as a loss: the loss screen, whose exit leads back to the star
        // system (online it disconnects, and the other game wins).
        FBUIManager.Instance().LooseScreen();
    }

    public void ChangeInputMode()
    {
        // The toggle looks only at _screenInputMode.
        if (_screenInputMode)
        {
            playerInputMode();
        }
        else
        {
            screenInputMode();
        }
    }

    public void playerInputMode()
    {
        _playerInputMode = true;
        _screenInputMode = false;
        base.transform.Find("inputModeText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("PLAYER_INPUT");
        LocalizationManager.Instance.AddText(base.transform.Find("inputModeText").GetComponent<Text>(), "PLAYER_INPUT");
        base.transform.Find("ChangeInputButton/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("ACTIVATE_SCREEN_INPUT");
        LocalizationManager.Instance.AddText(base.transform.Find("ChangeInputButton/Text").GetComponent<Text>(), "ACTIVATE_SCREEN_INPUT");
        FBMapManager.Instance().enableDirectionalButtons(false);
        // Only the ship at the current turn index gets its buttons, so the index must be in range.
        FBShipStateMachine ss = FBGameplayHandler.Instance()._battleTurnOrderList[FBGameplayHandler.Instance()._battleTurnIndex].GetComponent<FBShipStateMachine>();
        if(ss != null)
        {
            ss.EnableDirectionsBtnsObj(true);
        }

    }

    public void screenInputMode()
    {
        _playerInputMode = false;
        _screenInputMode = true;
        // These labels are fixed English strings, unlike the localized ones in player mode.
        base.transform.Find("inputModeText").GetComponent<Text>().text = "Away-Mission Input Mode";
        base.transform.Find("ChangeInputButton/Text").GetComponent<Text>().text = "Activate Player Input";
        FBMapManager.Instance().enableDirectionalButtons(true);
        for (int i = 0; i < FBGameplayHandler.Instance()._battleTurnOrderList.Count; i++)
        {
            // There is no null check here, so every ship in the turn order needs an
            // FBShipStateMachine.
            FBShipStateMachine ss = FBGameplayHandler.Instance()._battleTurnOrderList[i].GetComponent<FBShipStateMachine>();
            ss.EnableDirectionsBtnsObj(false);
        }
    }

    
}
