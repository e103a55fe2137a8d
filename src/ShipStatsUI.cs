/// <summary>
/// Fills a ship stats panel from either session data or ship definition data. Both SetShipStats
/// overloads feed the same private setters: the sprite goes to the image and its shadow, action
/// points switch icons on or off, and range, damage, hull, shield, officer and room numbers become
/// text. Image, shadow and room capacity are skipped when unassigned; the other Text fields are
/// written without null checks.
/// </summary>
public class ShipStatsUI : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject[] actionPointIconArray;
    public UnityEngine.UI.Image shipImage;
    public UnityEngine.UI.Image shipShadow;
    public UnityEngine.UI.Text hpCount;
    public UnityEngine.UI.Text spCount;
    public UnityEngine.UI.Text officerSlotNumber;
    public UnityEngine.UI.Text shortRangeDamage;
    public UnityEngine.UI.Text shortRange;
    public UnityEngine.UI.Text longRangeDamage;
    public UnityEngine.UI.Text longRange;
    public UnityEngine.UI.Text roomCapacity;
    public ShipStatsUI() {
    }
    public void SetShipStats(ShipSessionData shipData, UnityEngine.Sprite shipSprite) {
        SetShipImage(shipSprite);
        SetShipShadow(shipSprite);
        DisplayActionPoint(shipData.actionPoints);
        SetShortRangeDetails(shipData.hullDamageForShortRangeVolley, shipData.shortRange);
        SetLongRangeDetails(shipData.hullDamageForLongRangeVolley, shipData.longRange);
        // Room count comes from GameInfoController's ship data entry for this ship's code, not
        // from shipData itself.
        int roomCount = GameInfoController.Instance().GetShipsDataDict()[shipData.code].noOfRooms;
        SetOtherStats(shipData.hullValue, shipData.shieldValue, shipData.officerSlots, roomCount);
    }
    public void SetShipStats(ShipDataStruct shipData, UnityEngine.Sprite shipSprite) {
        SetShipImage(shipSprite);
        SetShipShadow(shipSprite);
        DisplayActionPoint(shipData.actionPoints);
        // The damage string is comma-separated and only fields 1 and 4 are read, so it needs at
        // least five fields and integers there; "a,12,b,c,30" gives short 12, long 30.
        string[] damageValues = shipData.shortAndLongRangeDamage.Split(new char[]{','});
        int shortRangeDamageValue = int.Parse(damageValues[1]);
        int longRangeDamageValue = int.Parse(damageValues[4]);
        SetShortRangeDetails(shortRangeDamageValue, shipData.shortRange);
        SetLongRangeDetails(longRangeDamageValue, shipData.longRange);
        SetOtherStats(shipData.hullValue, shipData.shieldValue, shipData.officerSlots, shipData.noOfRooms);
    }
    private void DisplayActionPoint(int numberOfAP) {
        for (int i = 0; i < actionPointIconArray.Length; i++) {
            // Icon i shows when i is below the count: with 3 icons and 2 AP, the first two show;
            // zero hides all.
            actionPointIconArray[i].SetActive((i < numberOfAP));
        }
    }
    private void SetShipImage(UnityEngine.Sprite shipSprite) {
        if (shipImage != null) {
            shipImage.sprite = shipSprite;
        }
    }
    private void SetShipShadow(UnityEngine.Sprite shipSprite) {
        if (shipShadow != null) {
            shipShadow.sprite = shipSprite;
        }
    }
    private void SetShortRangeDetails(int shortRangeDamageValue, int shortRangeValue) {
        shortRangeDamage.text = shortRangeDamageValue.ToString();
        shortRange.text = shortRangeValue.ToString();
    }
    private void SetLongRangeDetails(int longRangeDamageValue, int longRangeValue) {
        longRangeDamage.text = longRangeDamageValue.ToString();
        longRange.text = longRangeValue.ToString();
    }
    private void SetOtherStats(int hullValue, int shieldValue, int numberOfOfficer, int roomCapacityValue) {
        hpCount.text = hullValue.ToString();
        spCount.text = shieldValue.ToString();
        officerSlotNumber.text = numberOfOfficer.ToString();
        if (roomCapacity != null) {
            roomCapacity.text = roomCapacityValue.ToString();
        }
    }
}
