using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipUpgradeStore
{
#pragma warning disable 108
    private static ShipUpgradeStore _instance = null;
#pragma warning restore 108
    private Sprite[] shipUpgradeSprites;
    private int shipUpgradeTypeCount;
    public float shipUpgradeCostMultiplier = 0;

    public List<ShipUpgradeThumbnail> allShipUpgradeThumbnails; //! to keep track of object that has been instantiated
    private string prevShipCode; //! to check if ship has changed inorder disable and instantiate new upgrade game objects
    Cost shipUpgradeBaseCost;
    public ShipUpgradeThumbnail prevShipUpgradeThumbnail = null; //! to keep track of prev open upgrade thumbnail. To use when another thumgnail is clicked and close the previos

    public ShipUpgradeStore()
    {

    }
    public static ShipUpgradeStore Instance()
    {
        if (_instance == null)
        {
            _instance = new ShipUpgradeStore();
        }
        return _instance;
    }

    public void UpdateShipUpgradeBaseCost(Cost baseCost)
    {
        shipUpgradeBaseCost = baseCost;
    }
    public Cost GetShipUpgradeBaseCost()//! to get currently displayed ship's plus price
    {
        return shipUpgradeBaseCost;
    }

    public void InitializeShipUpgradeInfo()
    {
        shipUpgradeCostMultiplier = MVController.Instance().getFloatValueBasedOnKey("ShipUpgradeCostMultiplier");

        if (allShipUpgradeThumbnails == null)
        {
            allShipUpgradeThumbnails = new List<ShipUpgradeThumbnail>();
        }

        ShipSessionData ship = Hud.Instance().shipOption.ship;

        string shipCode = ship.code;
        // Rebuild only when the selected ship's code changes. On the first call prevShipCode is
        // null, so the list is always built once.
        if (shipCode != prevShipCode)
        {
            prevShipCode = shipCode;//! storing code to compare in next click

            //! clearing all upgrade objects and list

            ShipDataStruct shipData = GameInfoController.Instance().GetShipsDataDict()[shipCode];

            // Old thumbnails must be removed and the list emptied before the new set is added, or
            // both ships' upgrades would be listed and refreshed.
            ClearShipUpgradeStore();

            shipUpgradeTypeCount = shipData.associatedUpgrades.Count;//! updates shipUpgradeTypeCount to newly selected ship's asociated upgrades

            for (int i = 0; i < shipUpgradeTypeCount; i++)//! instantiate asociated upgrades of currently selected ship
            {
                GameObject go = Resources.Load("Prefabs/FleetSetup/ShipUpgradeNew") as GameObject;
                GameObject upgradeGo = GameObject.Instantiate(go);
                upgradeGo.transform.SetParent(RoomStore.Instance._shipUpgradeContentObj.transform);
                // SetParent keeps the world position, so local z and scale are reset to sit the
                // thumbnail flat in the layout at scale 1.
                Vector3 tempPos = upgradeGo.transform.localPosition;
                tempPos.z = 0;
                upgradeGo.transform.localPosition = tempPos;
                upgradeGo.transform.localScale = Vector3.one;
                // Only the first upgrade (i == 0) gets true as its last argument.
                upgradeGo.GetComponent<ShipUpgradeThumbnail>().InitShipThumbnail(shipData.associatedUpgrades[i].ToString(), i, (i == 0));
                if (!allShipUpgradeThumbnails.Contains(upgradeGo.GetComponent<ShipUpgradeThumbnail>()))
                {
                    allShipUpgradeThumbnails.Add(upgradeGo.GetComponent<ShipUpgradeThumbnail>());
                }
            }
            //! if ship code is same then 
            //! don't iinstatntiate prefabs again but refresh the thumbnail ( check if cost is increased or decreased so as to enable or disable upgrade button)
        }
        else
        {
            // GetComponentInChildren<Transform>() returns the content object's own Transform, and
            // iterating a Transform yields its direct children. So this walks the thumbnails
            // already under the content and re-adds any the list lacks.
            foreach (Transform transform in RoomStore.Instance._shipUpgradeContentObj.transform.GetComponentInChildren<Transform>())
            {
                if (transform.GetComponent<ShipUpgradeThumbnail>() != null)
                {
                    ShipUpgradeThumbnail upgradeThumbnail = transform.GetComponent<ShipUpgradeThumbnail>();
                    if (!allShipUpgradeThumbnails.Contains(upgradeThumbnail))
                    {
                        allShipUpgradeThumbnails.Add(upgradeThumbnail);
                    }
                }
            }
        }
        UpdateAllUpgradeThumbnail(ship);
    }

    //! this method destroys all upgrade thumbnails and clears the stored refrences ... (upgrade of a curently selected ship) ( use this only when instantiating new set of thumbnails ans not while refreshing )
    void ClearShipUpgradeStore()
    {
        foreach (Transform transform in RoomStore.Instance._shipUpgradeContentObj.transform.GetComponentInChildren<Transform>())
        {
            if (transform.GetComponent<ShipUpgradeThumbnail>() != null)
            {
                GameObject.Destroy(transform.gameObject);
            }
        }
        allShipUpgradeThumbnails.Clear();
    }

    //! method to update upgrade costs of all the thumbnails as required.
    public void UpdateAllUpgradeThumbnail(ShipSessionData ship)
    {
        // Kept as two passes so every thumbnail is refreshed before any activation check runs.
        for (int i = 0; i < allShipUpgradeThumbnails.Count; i++)
        {
            allShipUpgradeThumbnails[i].Refresh(ship);
        }

        for (int i = 0; i < allShipUpgradeThumbnails.Count; i++)
        {
            allShipUpgradeThumbnails[i].ActivateOrDeactivateUpgrades(ship);
        }
    }

    public void ShipUpgradeButtonAction(Cost partUpgradeCost, string shipUpgradeCode)
    {
        FleetBattleSetup.Instance().UpgradeShip(partUpgradeCost, shipUpgradeCode);
    }

    public void InfoButtonAction(ShipUpgradeThumbnail shipUpgradeThumbnail)
    {
        // Collapse the previously open thumbnail first so only one info panel stays expanded.
        // Clicking the same thumbnail again skips this and is handled by the toggle below.
        if (prevShipUpgradeThumbnail != null && prevShipUpgradeThumbnail != shipUpgradeThumbnail)
        {
            prevShipUpgradeThumbnail.GetComponent<LayoutElement>().preferredHeight = 500f;
            prevShipUpgradeThumbnail.ShowOrHideInfoPanel(false);
        }

        prevShipUpgradeThumbnail = shipUpgradeThumbnail;

        // The toggle depends on the exact 500 height. Any other height, including one set
        // elsewhere, collapses the panel to 500.
        if (shipUpgradeThumbnail.GetComponent<LayoutElement>().preferredHeight == 500f)
        {
            shipUpgradeThumbnail.GetComponent<LayoutElement>().preferredHeight = 900f;
            shipUpgradeThumbnail.ShowOrHideInfoPanel(true);
        }
        else
        {
            shipUpgradeThumbnail.GetComponent<LayoutElement>().preferredHeight = 500f;
            shipUpgradeThumbnail.ShowOrHideInfoPanel(false);
        }

        // Scroll after the height change so the resized thumbnail is brought into view.
        shipUpgradeThumbnail.SnapToParticularElement(
            shipUpgradeThumbnail.gameObject.GetComponent<RectTransform>(),
            RoomStore.Instance._shipUpgradeContentObj.GetComponent<RectTransform>(),
            RoomStore.Instance._shipUpgradeScrollPanel.GetComponent<ScrollRect>());

    }
}
