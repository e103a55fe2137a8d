using System.Collections;

/// <summary>
/// Plain session record with public fields only. Every field is set to an empty string, zero,
/// false, -1 or a new list, so a fresh instance has no null strings or lists.
/// </summary>
public class ShipSessionData{
	public string code;
	public string label;
	public string description;
	public string categoryCode;
	public string shipSize;

	public string shortRangeWeapon;
	public string longRangeWeapon;

	/// <summary>
	/// Valid platforms are 0 to 3. The constructor sets -1 so a new ship starts with no platform,
	/// so check for -1 before using this as an index.
	/// </summary>
	public int occupiedSpaceStationPlatformIndex; // which space station platform did this ship occupy - 0,1,2,3
	public int noOfRooms;//starbase type decides on this based on a dictionnary in designhandler

	public int upgradePhaseCount;//for new types of designs where the upgrade comes in phases
	
	public bool isUnlockedByLevel;
	public bool isUnlockedByRank;
	public int unlockValue;

	/// <summary>
	/// The max and bonus fields are not set in the constructor and keep the int default of 0 until
	/// filled in.
	/// </summary>
	public int maxShieldValue;
	public int maxHullValue;
	public int maxPhaserValue;
	//these are the session level stats for the UpdateConsole function since the xml version is updating at a later stage for DBSync
	//these values directly come from statselection with upgrade data applied - the defaults
	public int shieldValue;
	public int hullValue;
	public int phaserValue;
	//special values
	public int bonusHullValue;
	public int bonusShieldValue;
	public int bonusPhaserValue;
	//timers - should be unix stamp
	public int shipUpgradeFinishTime;
	public int shipConstructionFinishTime;

	public int shipRepairFinishTime;
	
	public bool isShipRepairing;
	public bool isShipConstructing;
	public bool isShipUpgrading;
	
	//officers
	public int officerSlots;//count only

	//action points
	public int actionPoints;

	//volley damage stats
	public int shieldDamageForShortRangeVolley;
	public int hullDamageForShortRangeVolley;
	public int officerDamageForShortRangeVolley;

	public int shieldDamageForLongRangeVolley;
	public int hullDamageForLongRangeVolley;
	public int officerDamageForLongRangeVolley;

	//volley cost
	public int _volleyCount;

	public int _weaponType;//types - Phaser - 0, bluephaser - 1, photon - 2, neutrino -3

	public int sightRange;//movement in session - this is range in moveable positions
	public int shortRange;//how close to engage
	public int longRange;//how far to stay for safe fire

	//static UI stuttus
	public bool isInInventory;

	//session based status
	public bool isShipPurchased;
	public bool isShipUnlocked;
	public bool isFleetShip;
	public bool isFlagShip;

	//officer skills
	public int diplomacySkill;
	public int combatSkill;
	public int scienceSkill;
	public int engineeringSkill;

	//ship state - innactive, active, defeated, or combat ready
	public int shipState;// innactive - 0, active - 1, defeated - -1, combat ready - 2

	//officer assigned
	public ArrayList officersAssigned;

	//upgrade tracking
	public ArrayList unlockedUpgrades;
	public ArrayList usedUpgrades;
	public string recentShipUpgradeCode;

	public int istutorialship;
	
	/// <summary>
	/// Note that occupiedSpaceStationPlatformIndex starts at -1 and not 0, because 0 is a real
	/// platform.
	/// </summary>
	public ShipSessionData(){
		this.code = string.Empty;
		this.label = string.Empty;
		this.description = string.Empty;
		this.categoryCode = string.Empty;
		this.shipSize = string.Empty;

		this.shortRangeWeapon = string.Empty;
		this.longRangeWeapon = string.Empty;

		this.noOfRooms = 0;
		this.occupiedSpaceStationPlatformIndex = -1;

		this.upgradePhaseCount = 0;

		this.shieldValue = 0;
		this.hullValue = 0;
		this.phaserValue = 0;
		
		this.isShipRepairing = false;
		this.isShipConstructing = false;
		this.isShipUpgrading = false;
		
		//top level
		this.actionPoints = 0;

		this.shieldDamageForShortRangeVolley = 0;
		this.shieldDamageForLongRangeVolley = 0;

		this.hullDamageForShortRangeVolley = 0;
		this.hullDamageForLongRangeVolley = 0;

		this.officerDamageForShortRangeVolley = 0;
		this.officerDamageForLongRangeVolley = 0;

		this._volleyCount = 0;

		this.isShipPurchased = false;
		this.isShipUnlocked = false;
		this.isFlagShip = false;
		this.isFleetShip = false;
		this.isInInventory = false;

		// The lists are created here so callers can Add or Count straight away without null
		// checks. They are untyped, so item types are up to the callers.
		this.officersAssigned = new ArrayList();
		this.usedUpgrades = new ArrayList();
		this.unlockedUpgrades = new ArrayList();
		this.recentShipUpgradeCode = string.Empty;
		

		this.isUnlockedByLevel = false;
		this.isUnlockedByRank = false;
		this.unlockValue = 0;

		this.istutorialship = 0;
	}
}
