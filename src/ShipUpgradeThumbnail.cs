/*
 * Drives one upgrade tile in the ship upgrade carousel. InitShipThumbnail must run first: it looks
 * up the upgrade data by code, can make this upgrade's cost the store's base cost, derives this
 * tile's cost from that base and its index, and binds the child text, image and button components.
 * Refresh then either hides purchasing for an upgrade the ship has already used, or shows an
 * upgrade button and cost labels coloured against the player's resources.
 * ActivateOrDeactivateUpgrades leaves the button clickable on one tile only, and purchases go
 * through ShipUpgradeStore, which owns the shared base cost and the thumbnail list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Script for individual upgraded thumbnail in main screen carosuel
public class ShipUpgradeThumbnail : MonoBehaviour {
    Text shipUpgradeNameText;					//text for upgrade name
    Text shipUpgradeDesc;                       //text for upgrade desc
    Text costInCommand;							//text for cost in command
    Text costInResearch;						//text for cost in research
    Text costInPower;							//text for cost in power
    Text costInDilithium;						//text for cost in dilithium

    Image shipUpgradeImage;                     //Image for upgrade

    GameObject infoPanel;                       //panel for displaying the info of each upgrade
    Button upgradeButton;                       //button for upgrading individual segment
    Button infoButton;                          //button for showing the info panel

    //set when initialising
    int index;                                  //tile index in the scrollrect
    ShipUpgradeData currentUpgradeHashTable;    //current piece
    /// <summary>
    /// Filled by InitializePartUpgradeCost and reused for display, affordability colouring, the
    /// purchase call and analytics.
    /// </summary>
    Cost partUpgradeCost;						//baseCost based on the index in segment for animation

    //called in ShipUpgradeStore to initialise all the values and text
    public void InitShipThumbnail(string upgradeCode, int currentThumbnailIndex, bool setBaseCost = false) {
        index = currentThumbnailIndex;
        // The dictionary indexer throws KeyNotFoundException if upgradeCode is not a known
        // upgrade.
        currentUpgradeHashTable = GameInfoController.Instance().GetShipUpgradeDataDict()[upgradeCode];
        // Setting the base cost before InitializePartUpgradeCost means this tile's own cost
        // becomes the base that it and later tiles scale from.
        if (setBaseCost)
        {
            ShipUpgradeStore.Instance().UpdateShipUpgradeBaseCost(currentUpgradeHashTable.upgradeCost);
        }
        InitializePartUpgradeCost();

        //assigning diff components and buttons
        shipUpgradeNameText = this.transform.Find("ComponentName").GetComponent<Text>();
        shipUpgradeNameText.text = currentUpgradeHashTable.label;

        shipUpgradeImage = this.transform.Find("Bg/image").GetComponent<Image>();

        // Child paths must match the prefab hierarchy exactly; a failed Find returns null and the
        // following GetComponent call throws.
        costInCommand = this.transform.Find("CostPanel /CommandBg/count").GetComponent<Text>();
        costInResearch = this.transform.Find("CostPanel /ResearchBg/count").GetComponent<Text>();
        costInPower = this.transform.Find("CostPanel /PowerBg/count").GetComponent<Text>();
        costInDilithium = this.transform.Find("CostPanel /DilithiumBg/count").GetComponent<Text>();

        upgradeButton = this.transform.Find("UpgradeButton").GetComponent<Button>();
        infoButton = this.transform.Find("InfoButton").GetComponent<Button>();
        infoPanel = this.transform.Find("DropDownPanel").gameObject;
        shipUpgradeDesc = infoPanel.transform.Find("desc").GetComponent<Text>();
        shipUpgradeDesc.text = LocalizationManager.Instance.GetText(currentUpgradeHashTable.description);
        LocalizationManager.Instance.AddText(shipUpgradeDesc, currentUpgradeHashTable.description);

        infoButton.onClick.AddListener(() => {
            SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_GENERIC);
            TweenAnimationManager.Instance().ButtonFeedback(infoButton.transform, Vector3.one, Vector3.one * 0.8f);
            ShipUpgradeStore.Instance().InfoButtonAction(this);
        });
    }

    private void InitializePartUpgradeCost()
    {
        // Index 0 uses the base cost unchanged; any other index scales it by index times the store
        // multiplier. For example, index 3 with a multiplier of 1.5 gives 4.5, so a base command
        // cost of 100 becomes 450. The int casts truncate, so 33 × 1.5 = 49.5 becomes 49.
        float multiplier = index == 0 ? 1 : index * ShipUpgradeStore.Instance().shipUpgradeCostMultiplier;
        partUpgradeCost = Cost.Zero();
        partUpgradeCost.command = (int)(ShipUpgradeStore.Instance().GetShipUpgradeBaseCost().command * multiplier);
        partUpgradeCost.research = (int)(ShipUpgradeStore.Instance().GetShipUpgradeBaseCost().research * multiplier); 
        partUpgradeCost.power = (int)(ShipUpgradeStore.Instance().GetShipUpgradeBaseCost().power * multiplier); 
        // Time is copied unscaled, and dilithium is not set here, so it keeps the value Cost.Zero
        // gave it.
        partUpgradeCost.time = ShipUpgradeStore.Instance().GetShipUpgradeBaseCost().time;
    }

    //called when scrollrect is populated to update values of cost and upgradebutton interactability
    public void Refresh(ShipSessionData ship) {
        InitPart(ship);
        UpdateTextAndButton(ship);
    }

    private void InitPart(ShipSessionData ship) {
        shipUpgradeImage.sprite = ResourceDatabase.Instance().GetSprite(currentUpgradeHashTable.code);
        upgradeButton.gameObject.SetActive(true);
        // An upgrade already in the ship's usedUpgrades gets no button and no cost labels.
        if (ship.usedUpgrades.Contains(currentUpgradeHashTable.code))
        {
            upgradeButton.gameObject.SetActive(false);
            costInCommand.transform.parent.gameObject.SetActive(false);
            costInResearch.transform.parent.gameObject.SetActive(false);
            costInPower.transform.parent.gameObject.SetActive(false);
            costInDilithium.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // Clearing listeners first keeps repeated Refresh calls from stacking several purchase
            // handlers on the button.
            upgradeButton.onClick.RemoveAllListeners();
            upgradeButton.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("UI_UPGRADE");
            LocalizationManager.Instance.AddText(upgradeButton.transform.Find("Text").GetComponent<Text>(), "UI_UPGRADE");
            upgradeButton.onClick.AddListener(() => { TweenAnimationManager.Instance().ButtonFeedback(upgradeButton.transform, Vector3.one, Vector3.one * 0.8f); UpgradeButtonAction(); });
        }
    }

    /// <summary>
    /// Performs the purchase through ShipUpgradeStore with this tile's scaled cost and resets the
    /// fleet station. It then logs the same cost to analytics and to the economy transaction event.
    /// </summary>
    private void UpgradeButtonAction()
    {
        SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_TAP_CONFIRM);
        ShipUpgradeStore.Instance().ShipUpgradeButtonAction(partUpgradeCost, currentUpgradeHashTable.code);
        SpaceStation.Instance().ResetFleetStation();

        Dictionary<string, object> tempDict = new Dictionary<string, object>()
        {
            { "Current_level", Hud.Instance()._currentLevel },
            { "Ship_name", Hud.Instance().shipOption.ship.label },
            { "Upgrade_name", currentUpgradeHashTable.label },
            { "Command", partUpgradeCost.command },
            { "Research", partUpgradeCost.research },
            { "Power", partUpgradeCost.power },
        };
        STAnalytics.Instance().OnLogEvent(STAnalytics.ANALYTICS_TYPE.ALL, STAnalytics.EVENT_NAME.SHIP_UPGRADE, tempDict);

        // Amounts are negated because they are spent; the last argument tags the transaction with
        // the ship label and the upgrade label joined by an underscore.
        STGameManager.Instance().TriggerEconamyTransactionEvents("Ship_Upgrade", "Upgrade ship ability", -partUpgradeCost.dilithium,
                                                          -partUpgradeCost.command, -partUpgradeCost.research, -partUpgradeCost.power, null, Hud.Instance().shipOption.ship.label + "_" + currentUpgradeHashTable.label);
    }

    private void UpdateTextAndButton(ShipSessionData ship) {
        // Used upgrades were already hidden by InitPart, so there is nothing to show.
        if (ship.usedUpgrades.Contains(currentUpgradeHashTable.code))
            return;
        Cost cost = partUpgradeCost;
        //set ui color and activeness
        if (cost.dilithium == 0) {
            costInCommand.transform.parent.gameObject.SetActive(true);
            costInResearch.transform.parent.gameObject.SetActive(true);
            costInPower.transform.parent.gameObject.SetActive(true);
            costInDilithium.transform.parent.gameObject.SetActive(false);
            costInCommand.text = cost.command.ToString();
            costInResearch.text = cost.research.ToString();
            costInPower.text = cost.power.ToString();
        } else {
            costInCommand.transform.parent.gameObject.SetActive(false);
            costInResearch.transform.parent.gameObject.SetActive(false);
            costInPower.transform.parent.gameObject.SetActive(false);
            costInDilithium.transform.parent.gameObject.SetActive(true);
            costInDilithium.text = cost.dilithium.ToString();
        }
        UpdateCostTextColor(ship);
    }

    //called when upgrade is available to be purchaseid
    public void UpdateCostTextColor(ShipSessionData shipsessiondata) {
        // A cost greater than the amount the HUD holds turns red; an equal amount counts as
        // affordable and stays white. Dilithium is not coloured.
        if (partUpgradeCost.command > Hud.Instance()._CollectibleCommand) {
            costInCommand.color = Color.red;
        } else {
            costInCommand.color = Color.white;
        }
        if (partUpgradeCost.research > Hud.Instance()._CollectibleResearch) {
            costInResearch.color = Color.red;
        } else {
            costInResearch.color = Color.white;
        }
        if (partUpgradeCost.power > Hud.Instance()._CollectiblePower) {
            costInPower.color = Color.red;
        } else {
            costInPower.color = Color.white;
        }
    }
    
    //called from ShipUpgradeStore when collecting ress to make the next action available and deactive all the previous actions available
    public void ActivateOrDeactivateUpgrades(ShipSessionData ship) {
        int indexInShipUpgrades = ShipUpgradeStore.Instance().allShipUpgradeThumbnails.IndexOf(this);
        // Only the tile whose position in the store's thumbnail list equals usedUpgrades.Count
        // minus 2 stays clickable; for example, with 3 used upgrades only the tile at position 1
        // is clickable.
        if (indexInShipUpgrades == ship.usedUpgrades.Count - 2)
        {
            upgradeButton.interactable = true;
        }
        else
        {
            upgradeButton.interactable = false;
        }
    }

    public void SnapToParticularElement(RectTransform target, RectTransform contentPanel, ScrollRect scrollRect)
    {
        
        // Forces a layout pass so the positions read below reflect the current layout.
        Canvas.ForceUpdateCanvases();
        Vector2 dif = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position)
                     - (Vector2)scrollRect.transform.InverseTransformPoint(target.position);
        // Only the vertical offset is applied and x is reset to 0, so this snaps a vertically
        // scrolling list.
        contentPanel.anchoredPosition = new Vector2(0, dif.y);
    }

    public void ShowOrHideInfoPanel(bool shouldShow)
    {
        infoPanel.SetActive(shouldShow);
    }
}
