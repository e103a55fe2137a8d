/*
 * Keeps a single fleet-battle ship manager that turns the map's Player and Enemy entity markers
 * into ship objects, builds one hidden panel of ship-ability buttons and one of officer-ability
 * buttons per ship, and runs those buttons through a preview, action-point check and network relay
 * before applying the ability. SpwanFBPlayerShips has to run first, because it creates the panel
 * lists that the Enable and Disable methods scan by ship code. The class is not a MonoBehaviour,
 * so its Update only runs when another object calls it each frame. An attack animation runs in
 * order: assign _attackAnimPlayerGO and _attackAnimEnemyGO, call StartAttackAnim, call
 * EndAttackAnim, then let Update move both ships back and reset them. The preview prompts share
 * abilityPreviewObj, targetId and currentFBSM between taps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using X_UniTMX.Utils;
using System.Linq;
using System;

public class FBShipManager {
  /// <summary>
  /// Backing field for Instance(). Destroy() sets it back to null, so the next Instance() call
  /// builds a fresh manager with default field values.
  /// </summary>
  private static FBShipManager _instance;

  public int MAX_PLAYER_COUNT = 10;

  public GameObject _bulletObj;

  public GameObject screenFade;
  public GameObject playerObjToCenter;
  public GameObject currentPlayerGO;
  public GameObject attackedEnemyGO;
  public GameObject selectedEnemyToAttack;

  /// <summary>
  /// SpwanFBPlayerShips recreates this as an empty list. ShipAbilityActiveButtonAction reads its
  /// Count for analytics, and Destroy clears it.
  /// </summary>
  public List<GameObject> _playerList;
  public List<UnityEngine.UI.Image> buttonList;

  /// <summary>
  /// Positions the two ships held when StartAttackAnim ran. The return leg of the attack animation
  /// moves them back here, and ResetCharactersDataForAttack snaps them to these points.
  /// </summary>
  public Vector3 pActualPos;
  public Vector3 eActualPos;
  /// <summary>
  /// Fixed targets for the outbound leg, copied from PLAYER_ATTACK_POS and ENEMY_ATTACK_POS in
  /// StartAttackAnim.
  /// </summary>
  private Vector3 pDestPos;
  private Vector3 eDestPos;
  private Vector3 _currentPlayerPos;
  private Vector3 _currentEnemyPos;

  public GameObject _attackAnimPlayerGO, _attackAnimEnemyGO;
  /// <summary>
  /// Time.time at the start of the current leg, and the distance of that leg. Update divides
  /// elapsed distance by these lengths to get its lerp fraction. Both are set again when the return
  /// leg starts.
  /// </summary>
  float pStartTime, pJourneyLength, eStartTime, eJourneyLength;

  private int _inputDirection;
  public int _alivePlayersCount;
  public int _activePlayerIndex = 0;
  private int _stepsCount;
  /// <summary>
  /// Defaults to 5 and is changed only through SetTotalStepsCount.
  /// </summary>
  private int _totalSteps = 5;
  public int COST_FOR_COMBAT = 2;
  public int COST_FOR_MOVE = 1;
  /// <summary>
  /// World units per second used by Update to turn elapsed time into distance covered.
  /// </summary>
  private float speed = 1f;

  private bool bIsPlayer;
  /// <summary>
  /// Set by EndAttackAnim. While true, Update moves both ships back to their saved positions.
  /// </summary>
  public bool bAttackAnimEnded;

  /// <summary>
  /// Stays true from StartAttackAnim until ResetCharactersDataForAttack. CanStartAttack refuses a
  /// new attack while it is set.
  /// </summary>
  public bool bAttackAnimRunning;
  private bool isSelected;
  private bool isHit;

  public string L_FOREGROUND = "Foreground";
  public string L_LAYER_0 = "Layer 0";

  /// <summary>
  /// Upper limit on ships spawned by SpwanFBPlayerShips. The loop stops once this many ships have
  /// been created.
  /// </summary>
  public int selectedShipsCount = 10;

  public bool bPAnimStart, bEAnimStart;
  /// <summary>
  /// Two spawn positions for the player's ships during the PvP tutorial, filled from master-value
  /// data.
  /// </summary>
  Vector3[] tutorialShipPositions;
  /// <summary>
  /// Screen-space meeting points for the attack animation, in world units. The two ships are drawn
  /// there, slightly offset from each other.
  /// </summary>
  public Vector3 PLAYER_ATTACK_POS = new Vector3(214.0f, 153.0f, 0.0f);
  public Vector3 ENEMY_ATTACK_POS = new Vector3(217.5f, 155.0f, 0.0f);

  /// <summary>
  /// One content root per ship, named with the ship's code so the Enable methods can find the right
  /// panel by name.
  /// </summary>
  public List<Transform> shipIconsiSUIContentRoots;
  public List<Transform> officerIconsiSUIContentRoots;

  /// <summary>
  /// Camera orthographic size recorded when an attack animation starts.
  /// </summary>
  private float previousOrthoSize;
  /// <summary>
  /// Sprite flip states saved before an attack, because StartAttackAnim unflips both ships.
  /// ResetCharactersDataForAttack restores them.
  /// </summary>
  private bool pActualFlipX, pActualFlipY, eActualFlipX, eActualFlipY;

  /// <summary>
  /// State shared by the preview prompts: the open popup, the target kind parsed from the ability
  /// properties, and the ship that opened it. DeleteAbilityPreview clears all three.
  /// </summary>
  private GameObject abilityPreviewObj;
  private string targetId;
  private FBShipStateMachine currentFBSM;

  /// <summary>
  /// Creates the manager lazily on first use. After Destroy() the next call returns a new instance.
  /// </summary>
  public static FBShipManager Instance() {
    if(_instance == null)
      _instance = new FBShipManager();

    return _instance;
  }

  // FB Related Methods
  public void SpwanFBPlayerShips(List<FBShipInfo> playerShips, List<FBShipInfo> enemyShips) {
    GameObject nodeObj = null;
    shipIconsiSUIContentRoots = new List<Transform>();
    officerIconsiSUIContentRoots = new List<Transform>();

    // Counts every supplied ship as alive, whether or not a matching map entity exists for it.
    _alivePlayersCount = playerShips.Count + enemyShips.Count;
    _activePlayerIndex = 0;
    _playerList = new List<GameObject>();
    // Ship markers live under "Entities" in the first child of the loaded map object. Each child
    // carries an EntityInfoPVP that gives its type and grid cell.
    Transform playerListTransform = FBMapManager.Instance()._fbMapObject.transform.GetChild(0).Find("Entities");
    // index counts spawned ships of both sides. pIndex and eIndex walk the two ship lists. pLength
    // and eLength count tutorial markers seen per side.
    int index = 0, pIndex = 0, eIndex = 0, pLength = 0, eLength= 0;
    for(int i = 0; i < playerListTransform.childCount; i++) {
      // Skips markers that are neither "Player" nor "Enemy". This check comes before the cap test,
      // so skipped markers never use up a slot.
      if(playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._entityType != "Player" && playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._entityType != "Enemy") {
        continue;
      }
      // index only grows when a ship is really created, so the cap counts spawned ships and not
      // markers.
      if(index == selectedShipsCount)
        break;
      // The marker's own cell. During the tutorial this is replaced by master-value cells below.
      int row = playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._row;
      int col = playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._col;

      // Tutorial path. Positions come from master values as '#'-separated "row,col" pairs. For
      // example "3,4#5,6" puts the first player marker at row 3, col 4 and the second at row 5,
      // col 6. Only the first two markers per side are remapped; later ones keep their own cell.
      if(!(bool) TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")) {
        // Allocates the two tutorial slots on the first Player or Enemy marker only, before either
        // counter has moved.
        if(pLength == 0 && eLength == 0)
          tutorialShipPositions = new Vector3[2];

        string playerPos = MVController.Instance().getStringMasterValueBasedOnKey("PvPTutorialPlayerShipPositions").ToString();
        string[] tutPlayerPos = playerPos.Split('#');

        string enemyPos = MVController.Instance().getStringMasterValueBasedOnKey("PvPTutorialEnemyShipPositions").ToString();
        string[] tutEnemyPos = enemyPos.Split('#');

        if(playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._entityType == "Player") {
          if (pLength < 2) {
            string[] tempPosList = tutPlayerPos[pLength].Split(',');
            row = int.Parse(tempPosList[0]);
            col = int.Parse(tempPosList[1]);

            nodeObj = FBMapManager.Instance().getNode(row, col).gameObject;
            // Stores the tutorial spawn point for this player slot. The player ship is placed from
            // these slots further down, chosen by its code rather than by marker order.
            tutorialShipPositions[pLength] = nodeObj.transform.position + Const.FB_SHIP_OFFSET;
          }
          pLength++;
        }


        if(playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._entityType == "Enemy") {

          if (eLength < 2) {
            // Enemy tutorial cells only replace row and col. The enemy is then placed at that node
            // through the shared code below.
            string[] tempPosList = tutEnemyPos[eLength].Split(',');
            row = int.Parse(tempPosList[0]);
            col = int.Parse(tempPosList[1]);
          }
          eLength++;
        }
      }

      // Resolves the final node for this marker, either the marker's own cell or the tutorial
      // cell. Every branch below places the ship here or passes this node to Init.
      nodeObj = FBMapManager.Instance().getNode(row, col).gameObject;
      Vector3 position = nodeObj.transform.position + Const.FB_SHIP_OFFSET;
      GameObject shipObject = null;
      FBShipStateMachine fbsm = null;

      // Spawns a player ship only while unused player ship data remains. Extra Player markers fall
      // through to the else branch and create nothing.
      if(playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._entityType == "Player" && pIndex < playerShips.Count) {
        shipObject = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("FBPlayerShip"));
        // Player ships get a blue stats panel; enemy ships get a red one further down.
        shipObject.transform.Find("Canvas/StatsBg/Panel").GetComponent<Image>().color = new Color32(29,138,187,249);
        shipObject.GetComponent<PVPShip>().shipInfo = playerShips[pIndex];

        fbsm = shipObject.GetComponent<FBShipStateMachine>();
        fbsm._type = FBShipStateMachine.PlayerType.PLAYER;

        fbsm.gameObject.tag = "Player";
        fbsm._code = playerShips[pIndex].shipCode;
        fbsm.gameObject.layer = LayerMask.NameToLayer("Player");
        fbsm.direction = Const.DIRECTIONS.NORTH;
        fbsm.name = fbsm._code;
        fbsm._onlinetype = FBShipStateMachine.OnlinePlayerType.PLAYER1;

        if(!(bool) TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")) {
          // In the tutorial, the ship whose code matches the first dummy ship goes to slot 0 and
          // every other player ship goes to slot 1.
          if(fbsm._code == STGameManager.Instance().pvpDummyShipsList[0])
            shipObject.transform.position = tutorialShipPositions[0];
          else
            shipObject.transform.position = tutorialShipPositions[1];
        } else {
          shipObject.transform.position = position;
        }

        // Incremented before Init, so ships receive 1-based ordinals. For example, the first ship
        // spawned gets 1.
        index++;

        fbsm.Init(nodeObj, playerShips[pIndex], index);

        // In online mode only the host side builds the player's icon panels. Offline mode always
        // builds them. In both cases only abilities whose upgrade entry ("o" plus the enum value)
        // is flagged as a button get an icon.
        if(FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE) {
          FBNetworkManager networkMngr    = FBNetworkManager.Instance;
          FBNetworkPlayer nP              = networkMngr.m_NetPlayer;
          if(nP != null && nP.isServer) {
            List<ShipAbility> shipAbilitylist = new List<ShipAbility>();
            for (int gh = 0; gh < fbsm._shipAbilityList.Count; gh++) {
              if(GameInfoController.Instance().GetShipUpgradeDataDict()["o" + (int) fbsm._shipAbilityList[gh]].isAbilityButton) {
                shipAbilitylist.Add(fbsm._shipAbilityList[gh]);
              }
            }
            CreateShipAbilityIconsBasedOnShip(fbsm, shipAbilitylist);
            CreateOfficerAbilityIconsBasedOnShip(fbsm);
          }
        } else if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.OFFLINE_MODE) {
          List<ShipAbility> shipAbilitylist = new List<ShipAbility>();
          for (int gh = 0; gh < fbsm._shipAbilityList.Count; gh++) {
            if(GameInfoController.Instance().GetShipUpgradeDataDict()["o" + (int) fbsm._shipAbilityList[gh]].isAbilityButton) {
              shipAbilitylist.Add(fbsm._shipAbilityList[gh]);
            }
          }
          CreateShipAbilityIconsBasedOnShip(fbsm, shipAbilitylist);
          CreateOfficerAbilityIconsBasedOnShip(fbsm);
        }

        // Player ships always refresh their ability dictionary here. Enemy ships do so only in
        // online mode.
        fbsm.UpdateShipAbilityDict();
        pIndex++;

      } else if(playerListTransform.GetChild(i).gameObject.GetComponent<EntityInfoPVP>()._entityType == "Enemy" && eIndex < enemyShips.Count) {

        shipObject = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("FBPlayerShip"));
        shipObject.transform.position = position;
        shipObject.transform.Find("Canvas/StatsBg/Panel").GetComponent<Image>().color = new Color32(178,72,72,249);

        shipObject.GetComponent<PVPShip>().shipInfo = enemyShips[eIndex];
        fbsm = shipObject.GetComponent<FBShipStateMachine>();

        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE) {
          // An enemy is a network opponent online and a bot offline. In any other mode its _type
          // is left as the prefab set it.
          fbsm._type = FBShipStateMachine.PlayerType.OPPONENT;
        } else if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.OFFLINE_MODE) {
          fbsm._type = FBShipStateMachine.PlayerType.BOTS;
        }

        fbsm.tag = "Enemy";
        fbsm.gameObject.layer = LayerMask.NameToLayer("Enemy");
        fbsm.direction = Const.DIRECTIONS.SOUTH;
        // Enemy names append the ship's 0-based spawn index to the instance name, because index is
        // incremented only after this line.
        fbsm.name = fbsm.name + index;
        fbsm._onlinetype = FBShipStateMachine.OnlinePlayerType.PLAYER2;
        index++;

        fbsm.Init(nodeObj, enemyShips[eIndex], index);
        eIndex++;

        if (FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE) {
          List<ShipAbility> shipAbilitylist = new List<ShipAbility>();
          for (int gh = 0; gh < fbsm._shipAbilityList.Count; gh++) {
            if(GameInfoController.Instance().GetShipUpgradeDataDict()["o" + (int) fbsm._shipAbilityList[gh]].isAbilityButton) {
              shipAbilitylist.Add(fbsm._shipAbilityList[gh]);
            }
          }
          CreateShipAbilityIconsBasedOnShip(fbsm, shipAbilitylist);
          CreateOfficerAbilityIconsBasedOnShip(fbsm);
          fbsm.UpdateShipAbilityDict();
        }
      } else {
        fbsm = null;
      }
    }

    // Strips the SpriteRenderer from every Entities child, ship markers and other markers alike,
    // so the placeholder sprites stop drawing. DestroyImmediate removes each one at once instead
    // of at the end of the frame.
    for(int i = 0; i < playerListTransform.childCount; i++) {
      GameObject.DestroyImmediate(playerListTransform.GetChild(i).GetComponent<SpriteRenderer>());
    }

    //Find Screen Fade Object
    if(screenFade == null) {
      screenFade = GameObject.FindWithTag("Fade");
    }

    // Node connections are built only after all ships are placed.
    FBMapManager.Instance().setNodeConnection();
    SoundManager.Instance().playSound(SoundManager.SOUND_ID.LOOP_PVP_BATTLE, true, false, 1f, false);
  }

  /// <summary>
  /// Builds a hidden panel of ability buttons for one ship and returns it. The panel is named with
  /// the ship code, and each button is named with its upgrade code; EnableSelectedShipsAbility
  /// depends on both names.
  /// </summary>
  public GameObject CreateShipAbilityIconsBasedOnShip(FBShipStateMachine fbsm, List<ShipAbility> shipAbility) {
    //Create the void which will hold all the other buttons and attributes
    GameObject contentRoot = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/PvP/ShipAbilityContentElement"));
    contentRoot.name = fbsm._code;

    for(int i = 0; i < shipAbility.Count; i++) {
      //Create the ability button which will hold the individual Ship icons

      int shipAbilityInt = (int) shipAbility[i];
      GameObject entry = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/PvP/ShipAbilityButtonElement"));
      ShipUpgradeData shipUpgradeData = GameInfoController.Instance().GetShipUpgradeDataDict()["o" + shipAbilityInt];
      entry.name = shipUpgradeData.code;
      entry.transform.Find("Text").GetComponent<Text>().text = shipUpgradeData.label;
      entry.transform.Find("AP").GetComponent<Text>().text = string.Empty;
      entry.transform.Find("AbilityImage").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite("sai_" + shipUpgradeData.code);
      entry.transform.SetParent(contentRoot.transform, false);

      UnityEngine.UI.Button _shipAbilityButton = entry.GetComponent<Button>();
      // Listeners are cleared first, so a tap opens only this ability's prompt.
      _shipAbilityButton.onClick.RemoveAllListeners();
      _shipAbilityButton.onClick.AddListener(() => ShipAbilityUsePrompt(fbsm, (ShipAbility) shipAbilityInt, _shipAbilityButton, shipUpgradeData));
    }

    contentRoot.transform.SetParent(FBUIManager.Instance()._shipAbilityIconsViewport.transform, false);
    shipIconsiSUIContentRoots.Add(contentRoot.transform);
    // Panels start hidden. EnableSelectedShipsAbility shows the panel for the selected ship.
    contentRoot.SetActive(false);

    // Stretches the shared viewport to fill its parent each time a panel is added.
    RectTransform _contentBaseRectTransform = FBUIManager.Instance()._shipAbilityIconsViewport.GetComponent<RectTransform>();
    _contentBaseRectTransform.anchorMin = Vector2.zero;
    _contentBaseRectTransform.anchorMax = Vector2.one;
    _contentBaseRectTransform.sizeDelta = Vector2.zero;
    return contentRoot;
  }

  /// <summary>
  /// Builds a hidden panel with one button per assigned officer. Each button is named with the
  /// officer's ability code. EnableSelectedShipOfficerAbility later looks buttons up in
  /// _officersAssignedDict by that name, so the dictionary keys must match the ability codes.
  /// </summary>
  public GameObject CreateOfficerAbilityIconsBasedOnShip(FBShipStateMachine fbsm) {
    //Create the void which will hold all the other buttons and attributes
    GameObject contentRoot = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/PvP/OfficerAbilityContentElement"));
    contentRoot.name = fbsm._code;

    foreach(string key in fbsm._officersAssignedDict.Keys) {

      PvPOfficerInfo oi =  fbsm._officersAssignedDict[key];

      GameObject entry    = (GameObject) GameObject.Instantiate(Resources.Load("Prefabs/PvP/OfficerAbilityButtonElement"));
      OfficerAbilityData oad      = GameInfoController.Instance().GetofficerAbilityDataDict()[oi.abilityCode];
      entry.name                  = oi.abilityCode;
      entry.transform.Find("Text").GetComponent<Text>().text = oad.label;
      entry.transform.Find("AP").GetComponent<Text>().text = string.Empty;
      entry.transform.Find("OfficerImage").GetComponent<Image>().sprite = ResourceDatabase.Instance().GetSprite(oi.code);
      entry.transform.SetParent(contentRoot.transform, false);

      UnityEngine.UI.Button _officerAbilityButton = entry.GetComponent<Button>();
      _officerAbilityButton.onClick.RemoveAllListeners();
      // oi and oad are declared per iteration, so each listener opens the prompt for its own
      // officer.
      _officerAbilityButton.onClick.AddListener(() => OfficerAbilityUsePrompt(oad, fbsm, _officerAbilityButton, oi.code));
    }
    contentRoot.transform.SetParent(FBUIManager.Instance()._officerAbilityIconsViewport.transform, false);
    officerIconsiSUIContentRoots.Add(contentRoot.transform);
    contentRoot.SetActive(false);

    RectTransform _contentBaseRectTransform = FBUIManager.Instance()._officerAbilityIconsViewport.GetComponent<RectTransform>();
    _contentBaseRectTransform.anchorMin = Vector2.zero;
    _contentBaseRectTransform.anchorMax = Vector2.one;
    _contentBaseRectTransform.sizeDelta = Vector2.zero;
    return contentRoot;
  }

  /// <summary>
  /// Shows the panel whose name equals the ship's code and hides any other visible ones. Inside the
  /// shown panel, a disabled button becomes usable again only when its cooldown has reached 0.
  /// Buttons still cooling down stay disabled.
  /// </summary>
  public void EnableSelectedShipsAbility(FBShipStateMachine fbpsm) {
    for(int i = 0; i < shipIconsiSUIContentRoots.Count; i++) {
      if(shipIconsiSUIContentRoots[i].name.Equals(fbpsm._code)) {
        shipIconsiSUIContentRoots[i].gameObject.SetActive(true);
        for(int j = 0; j < shipIconsiSUIContentRoots[i].childCount; j++) {
          Transform child = shipIconsiSUIContentRoots[i].GetChild(j);
          if(!child.GetComponent<Button>().IsInteractable()) {
            // Drops the first character of the button name to get the dictionary key. For example,
            // a button named "x7" looks up "7".
            string key = child.name.Remove(0, 1);
            FBShipAbilityData shipAbilityData = fbpsm._shipAbilityDict[key];
            if(shipAbilityData._cooldownTurns == 0) {
              child.GetComponent<Button>().interactable = true;
              child.Find("SelectedState").gameObject.SetActive(false);
              Image shipAbilityplayButtonCoolDown = child.Find("CoolDownImage").GetComponent<Image>();
              shipAbilityplayButtonCoolDown.fillAmount = 0;
            }
          }
        }
      } else {
        if(shipIconsiSUIContentRoots[i].gameObject.activeSelf)
          shipIconsiSUIContentRoots[i].gameObject.SetActive(false);
      }
    }

  }

  /// <summary>
  /// Toggles the whole ship-ability panel on the UI canvas, found by name.
  /// </summary>
  public void EnableSelectedShipsAbilityPanel(bool enable) {
    FBUIManager.Instance()._canvasObj.transform.Find("ShipAbilityPanel").gameObject.SetActive(enable);
  }

  /// <summary>
  /// Hides every ship's panel and then the panel container.
  /// </summary>
  public void DisableAllShipAbilityIcons() {
    for(int i = 0; i < shipIconsiSUIContentRoots.Count; i++) {
      shipIconsiSUIContentRoots[i].gameObject.SetActive(false);
    }
    EnableSelectedShipsAbilityPanel(false);
  }

  /// <summary>
  /// Officer counterpart of EnableSelectedShipsAbility. Disabled buttons are re-enabled only when
  /// the officer ability's _coolDownTurns is 0.
  /// </summary>
  public void EnableSelectedShipOfficerAbility(FBShipStateMachine fbpsm) {
    for(int i = 0; i < officerIconsiSUIContentRoots.Count; i++) {
      if(officerIconsiSUIContentRoots[i].name.Equals(fbpsm._code)) {
        officerIconsiSUIContentRoots[i].gameObject.SetActive(true);
        for(int j = 0; j < officerIconsiSUIContentRoots[i].childCount; j++) {
          Transform child = officerIconsiSUIContentRoots[i].GetChild(j);
          if(!child.GetComponent<Button>().IsInteractable()) {
            PvPOfficerInfo pvPOfficerInfo = fbpsm._officersAssignedDict[child.name];
            FBOfficerAbilityData fbOfficerAbilityData = pvPOfficerInfo.officerAbility;
            if(fbOfficerAbilityData._coolDownTurns == 0) {
              child.GetComponent<Button>().interactable = true;
              child.Find("SelectedState").gameObject.SetActive(false);
              Image shipAbilityplayButtonCoolDown = child.Find("CoolDownImage").GetComponent<Image>();
              shipAbilityplayButtonCoolDown.fillAmount = 0;
            }
          }
        }
      } else {
        if(officerIconsiSUIContentRoots[i].gameObject.activeSelf)
          officerIconsiSUIContentRoots[i].gameObject.SetActive(false);
      }
    }

  }

  public void EnableSelectedShipOfficerAbilityPanel(bool enable) {
    FBUIManager.Instance()._canvasObj.transform.Find("OfficerAbilityPanel").gameObject.SetActive(enable);
  }

  /// <summary>
  /// Hides every officer panel and then its container.
  /// </summary>
  public void DisableAllShipOfficerAbilityIcons() {
    for(int i = 0; i < officerIconsiSUIContentRoots.Count; i++) {
      officerIconsiSUIContentRoots[i].gameObject.SetActive(false);
    }
    EnableSelectedShipOfficerAbilityPanel(false);
  }

  /// <summary>
  /// Spends an officer ability. Remaining AP is the maximum minus the steps used. For example, with
  /// max 5 and 3 used there are 2 AP, so a 3-point ability shows the red "no AP" banner and stops
  /// before any network call or UI change.
  /// </summary>
  public void OfficerAbilityActiveButtonAction(string abilityCode, FBShipStateMachine fbsm, UnityEngine.UI.Button abilityButton, OfficerAbilityData oad, string officerCode) {
    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC, false, false, 1f, false);
    int currentAP = fbsm.GetMaxStepCount() - fbsm.GetPlayerStepCount();
    if(currentAP < oad.actionPoints) {
      FBMapManager.Instance().showTurnBanner(LocalizationManager.Instance.GetText("NO_AP_PVP"), ResourceDatabase.Instance().GetSprite(officerCode), Color.red);
      return;
    }

    if(FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE) {
      FBNetworkManager networkMngr    = FBNetworkManager.Instance;
      FBNetworkPlayer nP              = networkMngr.m_NetPlayer;
      // Online, the host relays to the client by RPC only when its net player is not local. A
      // client sends a command only from its local player.
      if(nP.isServer) {
        if(!nP.isLocalPlayer)
          nP.CallRpcApplyOfficerAbilityOnButtonClick(abilityCode, fbsm._code, oad.actionPoints);
      } else {
        if(nP.isLocalPlayer)
          nP.CallCmdApplyOfficerAbilityOnButtonClick(abilityCode, fbsm._code, oad.actionPoints);
      }
    }

    // A used button is disabled, shows its selected state and a full cooldown fill until
    // EnableSelectedShipOfficerAbility re-enables it.
    if(abilityButton != null) {
      abilityButton.interactable = false;
      GameObject selectedStateGO = abilityButton.transform.Find("SelectedState").gameObject;
      selectedStateGO.SetActive(true);
      Image shipAbilityplayButtonCoolDown = abilityButton.transform.Find("CoolDownImage").GetComponent<Image>();
      shipAbilityplayButtonCoolDown.fillAmount = 1;
    }

    // The pop-up always shows the server player's name, whichever side used the ability.
    Hud.Instance().ShowPopUpMsg(FBOnlineGameplayHandler.Instance().serverPlayerData.playerName + " " + LocalizationManager.Instance.GetText("PVP_WEAPON_USED") + " " + oad.label, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);

    if(MainDriver.Instance()._tutManager != null) {
      // While the PvP tutorial is unfinished, the ability effect is not applied. The code logs
      // analytics, fires the tutorial event and deducts AP locally instead.
      if(!(bool) TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")) {
        int noOfShips = 1;
        if(FBGameplayHandler.Instance()._playersList != null) {
          noOfShips = FBGameplayHandler.Instance()._playersList.Count;
        }
        OfficerAbilityData officerAbilityData = GameInfoController.Instance().GetofficerAbilityDataDict()[abilityCode];

        Dictionary<string, object> eventParameters = new Dictionary<string, object>
        {
          {"Current_level", Hud.Instance()._currentLevel},
          {"No.of_ships", noOfShips},
          {"Ability_name", officerAbilityData.label},
          {"Ability_code", abilityCode}
        };

        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.OFFICER_ABILITYUSED, eventParameters, false);
        MainDriver.Instance()._tutManager.FireEvent("OFFICERABILITYUSED");
        fbsm.Local_UpdateActionPoints(oad.actionPoints);

      } else {
        ApplyOfficerAbility(abilityCode, fbsm, oad.actionPoints);
      }
    } else {
      ApplyOfficerAbility(abilityCode, fbsm, oad.actionPoints);
    }

  }

  /// <summary>
  /// Drops the first character of the code and parses the rest as an OfficerAbility value. For
  /// example, "o3" gives value 3. int.Parse throws if the remainder is not numeric. The
  /// actionPoints argument is not read here.
  /// </summary>
  public void ApplyOfficerAbility(string abilityCode, FBShipStateMachine fbsm, int actionPoints) {
    fbsm.UpdateOfficerAbility(abilityCode);
    OfficerAbility officerAbility = (OfficerAbility) int.Parse(abilityCode.Remove(0, 1));
    FBShipAbilityHandler.Instance.ApplyOfficerAbilityBasedLogic(officerAbility, fbsm, false);
  }


  /// <summary>
  /// Ship-ability counterpart of OfficerAbilityActiveButtonAction, with the same AP check, network
  /// relay and button lock. Unlike the officer version, it has no tutorial branch: it always logs
  /// analytics and applies the ability.
  /// </summary>
  public void ShipAbilityActiveButtonAction(FBShipStateMachine fbsm, ShipAbility shipAbility, UnityEngine.UI.Button abilityButton, ShipUpgradeData abilityData) {
    SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM, false, false, 1f, false);
    int currentAP = fbsm.GetMaxStepCount() - fbsm.GetPlayerStepCount();
    //AP are deducted & displayed in apply ability based on the logic or calling the Network function from there itself

    if(currentAP < abilityData.actionPoints) {
      FBMapManager.Instance().showTurnBanner(LocalizationManager.Instance.GetText("NO_AP_PVP"), null, Color.red);
      return;
    }

    if(FBGameplayHandler.Instance()._battleMode == FBGameplayHandler.BattleMode.ONLINE_MODE) {
      FBNetworkManager networkMngr    = FBNetworkManager.Instance;
      FBNetworkPlayer nP              = networkMngr.m_NetPlayer;
      if(nP.isServer) {
        if(!nP.isLocalPlayer)
          nP.CallRpcApplyAbilityOnButtonClick(fbsm._code, shipAbility, abilityData.actionPoints);
      } else {
        if(nP.isLocalPlayer)
          nP.CallCmdApplyAbilityOnButtonClick(fbsm._code, shipAbility, abilityData.actionPoints);
      }
    }

    if(abilityButton != null) {
      abilityButton.interactable = false;
      GameObject selectedStateGO = abilityButton.transform.Find("SelectedState").gameObject;
      selectedStateGO.SetActive(true);
      Image shipAbilityplayButtonCoolDown = abilityButton.transform.Find("CoolDownImage").GetComponent<Image>();
      shipAbilityplayButtonCoolDown.fillAmount = 1;
    }

    Hud.Instance().ShowPopUpMsg(FBOnlineGameplayHandler.Instance().serverPlayerData.playerName + " " + LocalizationManager.Instance.GetText("PVP_WEAPON_USED") + " " + abilityData.label, Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);

    int noOfShips1 = 1;
    if(_playerList != null) {
      noOfShips1 = _playerList.Count;
    }

    Dictionary<string, object> eventParameters1 = new Dictionary<string, object>
    {
      {"Current_level", Hud.Instance()._currentLevel},
      {"No.of_ships", noOfShips1},
      {"Ability_name", abilityData.label}
    };

    STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_ABILITYUSED, eventParameters1, false);

    // The third argument joins the ship count and the label as text. For example, 3 ships and
    // label "X" give "3X".
    STGameManager.Instance().TriggerNavActionsEvent("Ability Button", null, noOfShips1 + abilityData.label, "PvP", abilityData.label + " used");

    ApplyAbility(fbsm, shipAbility, abilityData.actionPoints, abilityButton);
  }

  /// <summary>
  /// Records the use on the ship first, then runs the ability logic with empty target arguments.
  /// The button argument is not read here.
  /// </summary>
  public void ApplyAbility(FBShipStateMachine fbsm, ShipAbility shipAbility, int actionPoints, UnityEngine.UI.Button abilityButton = null) {
    fbsm.UpdateShipAbilityList(shipAbility);
    FBShipAbilityHandler.Instance.ApplyAbilityBasedLogic(shipAbility, fbsm, string.Empty, string.Empty, false);
  }

  /// <summary>
  /// Builds a row of action-point dots under parent and returns it hidden. Any existing
  /// "ActionPtsBar" is destroyed first, but Destroy is deferred, so the old bar stays in the
  /// hierarchy until the frame ends.
  /// </summary>
  public GameObject CreateActionPointBar(int noOfActionPts, Transform parent) {
    if(parent.transform.Find("ActionPtsBar") != null) {
      GameObject.Destroy(parent.transform.Find("ActionPtsBar").gameObject);
    }
    GameObject actionPtsBarParentObj = new GameObject();
    actionPtsBarParentObj.name = "ActionPtsBar";
    actionPtsBarParentObj.transform.parent = parent;
    // Shifts the row left by n/33 so it sits roughly centred. For example, 5 points puts the row
    // at x ≈ -0.152, and dots spaced 0.08 apart then span from about -0.152 to 0.168.
    actionPtsBarParentObj.transform.localPosition = new Vector3(-(noOfActionPts/33.0f), 0.24f, 0);
    actionPtsBarParentObj.transform.localScale = Vector3.one;

    for(int i = 0; i < noOfActionPts; i++) {
      GameObject actionPtsObj = GameObject.Instantiate(ResourceDatabase.Instance().GetPrefab("ActionPoint"));
      actionPtsObj.name = "ActionPoint";
      actionPtsObj.transform.parent = actionPtsBarParentObj.transform;
      actionPtsObj.transform.localPosition = new Vector3(i * 0.08f, 0, 0);
      actionPtsObj.transform.localScale = Vector3.one;
      // Dots start with their Animator off, so none play until something enables them.
      actionPtsObj.GetComponent<Animator>().enabled = false;
    }
    actionPtsBarParentObj.SetActive(false);
    return actionPtsBarParentObj;
  }

  /// <summary>
  /// Allows an attack only when no attack animation is running, at least COST_FOR_COMBAT (2) AP
  /// remain, and the enemy is in the attacker's inRangeEnemies list. The checks run in that order.
  /// </summary>
  private bool CanStartAttack(PlayerStateMachine psm, EnemyStateMachine esm) {
    bool _stepsAvail = true;
    int currentAP = psm.GetMaxStepCount() - psm.GetPlayerStepCount();
    if(isAttackAnimRunning()) {
      _stepsAvail = false;
    } else if(currentAP < COST_FOR_COMBAT) {
        _stepsAvail = false;
    } else if (!psm.inRangeEnemies.Contains(esm)) {
        _stepsAvail = false;
    }
    return _stepsAvail;
  }

  /// <summary>
  /// Drives both legs of the attack animation. Each frame lerps from the current position by
  /// elapsed time × speed ÷ leg length. Because it starts from the current position, motion eases
  /// in toward the target. For example, on a 4-unit leg after 1 s the fraction is 0.25, so the ship
  /// covers a quarter of the remaining gap that frame. Once the fraction reaches 1 the ship snaps
  /// to the target.
  /// </summary>
  public void Update() {
    if(bPAnimStart && _attackAnimPlayerGO != null) {
        if(Vector3.Distance(_attackAnimPlayerGO.transform.position, pDestPos) >= 0.01f) {
          // Distance moved = time * speed.
          float distCovered = (Time.time - pStartTime) * speed;

          // Fraction of journey completed = current distance divided by total distance.
          float fracJourney = distCovered / pJourneyLength;

          _attackAnimPlayerGO.transform.position = Vector3.Lerp(_attackAnimPlayerGO.transform.position, pDestPos, fracJourney);
        } else {
          // The outbound leg ends within 0.01 units of the target, which stops further updates for
          // that ship.
          bPAnimStart = false;
        }
    }

    if(bEAnimStart && _attackAnimEnemyGO != null) {
        if(Vector3.Distance(_attackAnimEnemyGO.transform.position, eDestPos) >= 0.01f) {
          // Distance moved = time * speed.
          float distCovered = (Time.time - eStartTime) * speed;

          // Fraction of journey completed = current distance divided by total distance.
          float fracJourney = distCovered / eJourneyLength;

          _attackAnimEnemyGO.transform.position = Vector3.Lerp(_attackAnimEnemyGO.transform.position, eDestPos, fracJourney);
        } else {
          bEAnimStart = false;
        }
    }

    // Return leg. It runs only while both ship references are set, so Update does nothing once the
    // reset has cleared them.
    if(bAttackAnimEnded && _attackAnimPlayerGO != null && _attackAnimEnemyGO != null) {

        if(Vector3.Distance(_attackAnimPlayerGO.transform.position, pActualPos) >= 0.01f) {
          // Distance moved = time * speed.
          float distCovered = (Time.time - pStartTime) * speed;

          // Fraction of journey completed = current distance divided by total distance.
          float fracJourney = distCovered / pJourneyLength;

          _attackAnimPlayerGO.transform.position = Vector3.Lerp(_attackAnimPlayerGO.transform.position, pActualPos, fracJourney);
        } else {
          // The reset is triggered only by the player ship arriving. It snaps the enemy to its
          // saved position even if the enemy is still moving.
          ResetCharactersDataForAttack();
        }

        if(_attackAnimEnemyGO != null) {
          if(Vector3.Distance(_attackAnimEnemyGO.transform.position, eActualPos) >= 0.01f) {
          // Distance moved = time * speed.
          float distCovered = (Time.time - eStartTime) * speed;

          // Fraction of journey completed = current distance divided by total distance.
          float fracJourney = distCovered / eJourneyLength;

          _attackAnimEnemyGO.transform.position = Vector3.Lerp(_attackAnimEnemyGO.transform.position, eActualPos, fracJourney);
          }
        }
    }
  }

  /// <summary>
  /// Ends an attack: clears all animation flags, snaps both ships home, restores layer "Layer 0"
  /// ordering, canvas order and saved flips, and turns automatic sorting back on. It then drops
  /// both references, so a new attack needs them assigned again.
  /// </summary>
  private void ResetCharactersDataForAttack() {
    bAttackAnimRunning    = bAttackAnimEnded = bPAnimStart = bEAnimStart = false;

    _attackAnimPlayerGO.transform.position = pActualPos;
    _attackAnimEnemyGO.transform.position = eActualPos;

    _attackAnimPlayerGO.GetComponent<FBShipStateMachine>().changeSpriteLayer(L_LAYER_0, 1000);
    _attackAnimEnemyGO.GetComponent<FBShipStateMachine>().changeSpriteLayer(L_LAYER_0, 1000);

    _attackAnimPlayerGO.GetComponent<FBShipStateMachine>().updateActionPointLayer(L_LAYER_0, 1010);
    _attackAnimEnemyGO.GetComponent<FBShipStateMachine>().updateActionPointLayer(L_LAYER_0, 1010);

    _attackAnimPlayerGO.transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = 0;
    _attackAnimEnemyGO.transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = 0;

    _attackAnimPlayerGO.GetComponent<FBShipStateMachine>().FlipRender(pActualFlipX, pActualFlipY, 0);
    _attackAnimEnemyGO.GetComponent<FBShipStateMachine>().FlipRender(eActualFlipX, eActualFlipY, 1);

    _attackAnimPlayerGO.GetComponentInChildren<SortingOrderAutoCalculator>().enabled = true;
    _attackAnimEnemyGO.GetComponentInChildren<SortingOrderAutoCalculator>().enabled = true;

    _attackAnimPlayerGO = _attackAnimEnemyGO = null;
  }

  /// <summary>
  /// Requires _attackAnimPlayerGO and _attackAnimEnemyGO to be assigned. The automatic sorting
  /// calculators are disabled first so they do not overwrite the fixed foreground orders set next.
  /// Sprites go to 31000, with action points and canvas at 31002 above them.
  /// </summary>
  public void StartAttackAnim() {
    _attackAnimPlayerGO.GetComponentInChildren<SortingOrderAutoCalculator>().enabled = false;
    _attackAnimEnemyGO.GetComponentInChildren<SortingOrderAutoCalculator>().enabled = false;

    _attackAnimPlayerGO.GetComponent<FBShipStateMachine>().changeSpriteLayer(L_FOREGROUND, 31000);
    _attackAnimPlayerGO.GetComponent<FBShipStateMachine>().updateActionPointLayer(L_FOREGROUND, 31002);
    _attackAnimPlayerGO.transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = 31002;

    _attackAnimEnemyGO.GetComponent<FBShipStateMachine>().changeSpriteLayer(L_FOREGROUND, 31000);
    _attackAnimEnemyGO.GetComponent<FBShipStateMachine>().updateActionPointLayer(L_FOREGROUND, 31002);
    _attackAnimEnemyGO.transform.Find("Canvas").GetComponent<Canvas>().sortingOrder = 31002;

    // Flips are recorded before both ships are unflipped, so the reset can restore their original
    // facing.
    pActualFlipX = _attackAnimPlayerGO.transform.Find("Anim").GetComponent<SpriteRenderer>().flipX;
    pActualFlipY = _attackAnimPlayerGO.transform.Find("Anim").GetComponent<SpriteRenderer>().flipY;

    eActualFlipX = _attackAnimEnemyGO.transform.Find("Anim").GetComponent<SpriteRenderer>().flipX;
    eActualFlipY = _attackAnimEnemyGO.transform.Find("Anim").GetComponent<SpriteRenderer>().flipY;

    _attackAnimPlayerGO.GetComponent<FBShipStateMachine>().FlipRender(false, false, 0);
    _attackAnimEnemyGO.GetComponent<FBShipStateMachine>().FlipRender(false, false, 1);

    previousOrthoSize = Camera.main.orthographicSize;
    bAttackAnimRunning = true;
    bPAnimStart = true;
    bEAnimStart = true;

    // Home positions and leg lengths are captured from where the ships stand now, before Update
    // starts moving them.
    pActualPos = _attackAnimPlayerGO.transform.position;
    eActualPos = _attackAnimEnemyGO.transform.position;
    pDestPos = PLAYER_ATTACK_POS;
    eDestPos = ENEMY_ATTACK_POS;

    pStartTime = eStartTime = Time.time;

    pJourneyLength = Vector3.Distance(_attackAnimPlayerGO.transform.position, pDestPos);
    eJourneyLength = Vector3.Distance(_attackAnimEnemyGO.transform.position, eDestPos);
  }

  /// <summary>
  /// Starts the return leg by restarting the timers and measuring from wherever the ships currently
  /// are. If the outbound leg has not finished, its flags stay set.
  /// </summary>
  public void EndAttackAnim() {
    bAttackAnimEnded = true;
    pStartTime = eStartTime = Time.time;

    pJourneyLength = Vector3.Distance(_attackAnimPlayerGO.transform.position, pActualPos);
    eJourneyLength = Vector3.Distance(_attackAnimEnemyGO.transform.position, eActualPos);
  }

  //Getters and Setters
  public int GetAlivePlayersCount() {
    return _alivePlayersCount;
  }

  public void SetTotalStepsCount(int totalSteps) {
    _totalSteps = totalSteps;
  }

  public int GetTotalStepsCount() {
    return _totalSteps;
  }

  public void SetStepCount(int count) {
    _stepsCount = count;
  }

  public int GetStepCount() {
    return _stepsCount;
  }

  public void SetActivePlaertindex(int index) {
    _activePlayerIndex = index;
  }

  public int GetActivePlayerIndex() {
    return _activePlayerIndex;
  }

  public void SetIsPlayer(bool isplayer) {
    bIsPlayer = isplayer;
  }

  public bool IsPlayer() {
    return bIsPlayer;
  }

  public void SetinputDirection(int direction) {
    _inputDirection = direction;
  }

  public int GetInputDirection() {
    return _inputDirection;
  }

  public bool isAttackAnimRunning() {
    return bAttackAnimRunning;
  }

  /// <summary>
  /// Requires _playerList to exist, which SpwanFBPlayerShips ensures. Clears the singleton, so the
  /// next Instance() call starts over.
  /// </summary>
  public void Destroy() {
    _playerList.Clear();
    _playerList = null;
    _instance = null;
  }


  #region OfficerAbilityUsePrompt_New
  /// <summary>
  /// Until the PvP tutorial is complete, the ability fires at once with no preview. Otherwise the
  /// first tap opens a preview; a tap while any preview is open just closes it.
  /// </summary>
  public void OfficerAbilityUsePrompt(OfficerAbilityData oad, FBShipStateMachine fbsm, UnityEngine.UI.Button officerAbilityButton, string officerCode) {
    currentFBSM = fbsm;

    if(!MainDriver.Instance().IsPvPTutorialCompleted()) {
      OfficerAbilityActiveButtonAction(oad.code, currentFBSM, officerAbilityButton, oad, officerCode);
      return;
    }

    CreateOfficerAbilityPreview(oad, officerAbilityButton);

    if(abilityPreviewObj != null) {
      UnityEngine.UI.Button engageButton = abilityPreviewObj.transform.Find("EngageButton").GetComponent<UnityEngine.UI.Button>();
      engageButton.onClick.RemoveAllListeners();

      engageButton.onClick.AddListener(
      () => {
        // Runs even if the action stops for lack of AP, and the preview is closed either way.
        // targetId is read at click time.
        OfficerAbilityActiveButtonAction(oad.code, currentFBSM, officerAbilityButton, oad, officerCode);

        if(!string.IsNullOrEmpty(targetId)) {
          // TargetSelectionPrompt must run before DeleteAbilityPreview, because the delete clears
          // targetId and currentFBSM, which the prompt reads. Crosshairs are kept here so the
          // player can pick a target.
          TargetSelectionPrompt();
          DeleteAbilityPreview();
        } else
          DeleteAbilityPreview(true);
      });
    }
  }

  /// <summary>
  /// Ship-ability version of OfficerAbilityUsePrompt, with the same tutorial bypass, toggle and
  /// engage flow.
  /// </summary>
  public void ShipAbilityUsePrompt(FBShipStateMachine fbsm, ShipAbility shipAbility, UnityEngine.UI.Button shipAbilityButton, ShipUpgradeData shipUpgradeData) {
    currentFBSM = fbsm;

    if(!MainDriver.Instance().IsPvPTutorialCompleted()) {
      ShipAbilityActiveButtonAction(currentFBSM, shipAbility, shipAbilityButton, shipUpgradeData);
      return;
    }

    CreateShipAbilityPreview(shipUpgradeData, shipAbilityButton);

    if(abilityPreviewObj != null) {
      UnityEngine.UI.Button engageButton = abilityPreviewObj.transform.Find("EngageButton").GetComponent<UnityEngine.UI.Button>();
      engageButton.onClick.RemoveAllListeners();

      engageButton.onClick.AddListener(
      () => {
        ShipAbilityActiveButtonAction(currentFBSM, shipAbility, shipAbilityButton, shipUpgradeData);

        if(!string.IsNullOrEmpty(targetId)) {
          TargetSelectionPrompt();
          DeleteAbilityPreview();
        } else
          DeleteAbilityPreview(true);
      });
    }
  }

  /// <summary>
  /// "AS" marks allied ships in long range. "ES" marks enemies in both long and short range. "T"
  /// only asks for a tile tap. Any other id does nothing.
  /// </summary>
  private void TargetSelectionPrompt() {
    if(currentFBSM != null) {
      switch(targetId) {
        case "AS":
          Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("PVP_ALLIED_SHIP"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
          ShowShipCrosshairToSelect(currentFBSM.inLR_Players);
          break;

        case "ES":
          Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("PVP_ENEMY_SHIP"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
          ShowShipCrosshairToSelect(currentFBSM.inLR_Enemies);
          ShowShipCrosshairToSelect(currentFBSM.inSR_Enemies);
          break;

        case "T" :
          Hud.Instance().ShowPopUpMsg(LocalizationManager.Instance.GetText("PVP_TAP_TILE"), Const.DEFAULT_MESSAGE_POPUP_TIME, Const.COLOR_NORMAL);
          break;
      }
    }
  }

  private void CreateOfficerAbilityPreview(OfficerAbilityData oad, UnityEngine.UI.Button officerAbilityButton) {
    // Parses the target kind before the toggle check, so targetId can change even when this tap
    // only closes an existing preview.
    bool shouldSelectTarget = ShouldSelectTarget(oad.abilityProperties, ref targetId);

    if(abilityPreviewObj == null) {
      CreateAbilityPreview(oad.label, oad.description, shouldSelectTarget);
      // Officer previews sit 500 units right of their button.
      AlignAbilityPreviewWithRespectiveButton(abilityPreviewObj, officerAbilityButton, new Vector2(500, 0));
    } else {
      DeleteAbilityPreview(true);
    }
  }

  private void CreateShipAbilityPreview(ShipUpgradeData shipUpgradeData, UnityEngine.UI.Button shipAbilityButton) {
    bool shouldSelectTarget = ShouldSelectTarget(shipUpgradeData.abilityProperties, ref targetId);

    if(abilityPreviewObj == null) {
      CreateAbilityPreview(shipUpgradeData.label, shipUpgradeData.description, shouldSelectTarget);
      // Ship previews sit 325 units above their button.
      AlignAbilityPreviewWithRespectiveButton(abilityPreviewObj, shipAbilityButton, new Vector2(0, 325));
    } else {
      DeleteAbilityPreview(true);
    }
  }

  /// <summary>
  /// A single-character property means no target is needed, and targetId is left unchanged. Any
  /// other string is treated as targeted and must contain ':'. The part after the first ':' becomes
  /// targetId, so "x:ES" gives "ES".
  /// </summary>
  private bool ShouldSelectTarget(string abilityProperty, ref string targetId) {
    bool shouldSelectTarget = false;

    if(abilityProperty.Length == 1) {
      shouldSelectTarget = false;
    } else {
      shouldSelectTarget = true;
      string id = abilityProperty.Split(':')[1];
      targetId = id;
    }
    return shouldSelectTarget;
  }

  /// <summary>
  /// The title is shown as given, but the description is treated as a localization key. Cancel
  /// closes the preview without clearing crosshairs. The engage action is attached afterwards by
  /// the prompt methods.
  /// </summary>
  private void CreateAbilityPreview(string title, string descriptionKey, bool shouldSelectTarget) {
    abilityPreviewObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/PvP/AbilitiesPopup"));
    abilityPreviewObj.name = "AbilityPreview";
    abilityPreviewObj.transform.SetParent(FBUIManager.Instance().transform);
    abilityPreviewObj.GetComponent<RectTransform>().localScale = Vector3.one;

    Text _titleText = abilityPreviewObj.transform.Find("AbilityText").GetComponent<Text>();
    Text _descriptionText = abilityPreviewObj.transform.Find("AbilityInfo").GetComponent<Text>();

    _titleText.text = title;
    _descriptionText.text = LocalizationManager.Instance.GetText(descriptionKey);

    UnityEngine.UI.Button engageButton = abilityPreviewObj.transform.Find("EngageButton").GetComponent<UnityEngine.UI.Button>();
    UnityEngine.UI.Button cancelButton = abilityPreviewObj.transform.Find("CancelButton").GetComponent<UnityEngine.UI.Button>();

    cancelButton.onClick.RemoveAllListeners();
    cancelButton.onClick.AddListener(
    () => {
      DeleteAbilityPreview();
    });
  }

  /// <summary>
  /// Places the popup at the button's on-screen position plus the offset, then moves it under the
  /// preview holder. SetParent keeps its world position during that move.
  /// </summary>
  private void AlignAbilityPreviewWithRespectiveButton(GameObject previewObj, UnityEngine.UI.Button abilityButton, Vector2 offset) {
    Vector3 buttonWorldPos = FBUIManager.Instance()._canvasObj.GetComponent<Canvas>().worldCamera.ScreenToWorldPoint(abilityButton.transform.position);
    previewObj.GetComponent<RectTransform>().position = RectTransformUtility.WorldToScreenPoint(FBUIManager.Instance()._canvasObj.GetComponent<Canvas>().worldCamera, buttonWorldPos);
    previewObj.GetComponent<RectTransform>().anchoredPosition += offset;
    previewObj.transform.SetParent(FBUIManager.Instance().abilityPreviewHolder);
  }

  /// <summary>
  /// Crosshairs are cleared only on request. The shared preview state is reset only when a preview
  /// exists.
  /// </summary>
  public void DeleteAbilityPreview(bool shouldClearCrosshair = false) {
    if(shouldClearCrosshair)
      ClearShipCrosshair();

    if(abilityPreviewObj != null) {
      GameObject.Destroy(abilityPreviewObj);
      abilityPreviewObj = null;
      targetId = string.Empty;
      currentFBSM = null;
    }
  }

  /// <summary>
  /// Turns on the crosshair of each ship in the list. An empty list shows nothing.
  /// </summary>
  private void ShowShipCrosshairToSelect(List<GameObject> ships) {
    for(int i = 0; i < ships.Count; i++) {
      ships[i].GetComponent<FBShipStateMachine>().ShowOrHideCrosshair(true);
    }
  }

  /// <summary>
  /// Hides crosshairs on every player and enemy ship known to the gameplay handler, not only those
  /// marked by the last prompt.
  /// </summary>
  public void ClearShipCrosshair() {
    for (int i = 0; i < FBGameplayHandler.Instance()._playersList.Count; i++) {
      FBGameplayHandler.Instance()._playersList[i].ShowOrHideCrosshair(false);
    }

    for (int i = 0; i < FBGameplayHandler.Instance()._enemiesList.Count; i++) {
      FBGameplayHandler.Instance()._enemiesList[i].ShowOrHideCrosshair(false);
    }
  }

  #endregion
}
