/*
 * Drives fog-of-war reveals and the player's in-range lists from a trigger collider on a child of
 * the player object, whose PlayerStateMachine is fetched in Start along with the AMManager and
 * STGameManager singletons. Enter reveals collectibles and tagged interactables, then, for live
 * enemies, shows their sprites, updates fog and files each enemy into inRangeAlliedNPC,
 * inRangeEnemies or inRangeInjuredNPC. Stay re-files enemies whose subtype has changed and
 * recomputes the attack button, and Exit removes them and decides whether the enemy is still seen
 * by anyone. Enemy handling is gated by canTrigger, while the reveal of non-enemy objects is not.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSightRange : MonoBehaviour {

	private PlayerStateMachine psm;
	private AMManager ammanagerInstance;
	private STGameManager stgamemanagerInstance;

	/// <summary>
	/// Tags of the sight-range colliders on interactable objects; the object that gets revealed is
	/// the collider's parent.
	/// </summary>
	private string DIL_OUTCROP_SR = "diloutSR";
	private string ALIENDEVICE_SR = "alienDeviceSR";
	private string ALIENTRANSPONDER_SR = "alienTransponderSR";
	private string BLOCKAGE_SR = "blockageSR";
	private string CLOAK_SR = "cloakSR";
	private string COLLECTIBLE_TAG = "collectible";
    private string FLOOR_HAZARD_TAG = "floorhazard";

    // Use this for initialization
    void Start () {
		// Taken from the parent object; if the parent has no PlayerStateMachine, canTrigger keeps
		// all enemy handling off.
		psm = transform.parent.GetComponent<PlayerStateMachine>();
		ammanagerInstance = AMManager.Instance ();
		stgamemanagerInstance = STGameManager.Instance ();
	}

	void OnTriggerEnter2D(Collider2D coll) {

		GameObject other = coll.gameObject;

		// A collectible's renderer sits on the root of the collider's hierarchy; cloaked
		// collectibles also get their pop-up shown once.
		if (other.CompareTag (COLLECTIBLE_TAG)) {

			SpriteRenderer sRend = other.gameObject.transform.root.gameObject.GetComponent<SpriteRenderer> ();
			sRend.enabled = true;

			CollectibleStateMachine csm = sRend.GetComponent<CollectibleStateMachine> ();
			if (csm.type == "cloaked" && !csm.collectiblePopUp.activeSelf) {
				csm.collectiblePopUp.SetActive (true);
			}
		}

		if (other.CompareTag (DIL_OUTCROP_SR) || other.CompareTag (ALIENDEVICE_SR) || other.CompareTag (ALIENTRANSPONDER_SR) || other.CompareTag (BLOCKAGE_SR) || other.CompareTag (CLOAK_SR) || other.CompareTag (FLOOR_HAZARD_TAG)) {
			
			if (other!=null && other.transform.parent!=null) 
			{
				// The parent's name up to the first '#' picks the object kind; a name without '#'
				// is used whole, and an unknown prefix falls through to the floor-hazard check.
				string [] sArray = other.transform.parent.name.Split('#');
				string type = sArray [0];

				if (type == "oc18") //cloaked
				{
					CloakedStateMachine cfsm = other.transform.parent.gameObject.GetComponent<CloakedStateMachine> ();
					// bIsRevealedFOW makes each reveal run once per object, so re-entering the
					// trigger does not repeat the range reveal and fog update.
					if (!cfsm.bIsRevealedFOW) {
						cfsm.bIsRevealedFOW = true;
						ammanagerInstance.enableSpriteRenderers (other.transform.parent.gameObject, true);
					}
				} else if (type == "oc10") //alientransponder
				{
					AlienTransponderStateMachine atsm = other.transform.parent.gameObject.GetComponent<AlienTransponderStateMachine> ();
					if (!atsm.bIsRevealedFOW) {
						atsm.bIsRevealedFOW = true;
						ammanagerInstance.enableSpriteRenderers (other.transform.parent.gameObject, true);
						ammanagerInstance.revealRangeInteractibles (atsm.gameObject, atsm.currentTile, 0, true);
						ammanagerInstance.updateFogOfWar (atsm.currentTile, 3);
					}
				} else if (type == "oc7") //alien device
				{
					AlienDeviceStateMachine adsm = other.transform.parent.gameObject.GetComponent<AlienDeviceStateMachine> ();
					if (!adsm.bIsRevealedFOW) {
						adsm.bIsRevealedFOW = true;
						ammanagerInstance.enableSpriteRenderers (other.transform.parent.gameObject, true);
						ammanagerInstance.revealRangeInteractibles (adsm.gameObject, adsm.currentTile, 0, true);
						ammanagerInstance.updateFogOfWar (adsm.currentTile, 3);
					}
				} else if (type == "oc8") //blockage
				{
					BlockageStateMachine bsm = other.transform.parent.gameObject.GetComponent<BlockageStateMachine> ();
					if (!bsm.bIsRevealedFOW) {
						bsm.bIsRevealedFOW = true;
						ammanagerInstance.enableSpriteRenderers (other.transform.parent.gameObject, true);
						ammanagerInstance.revealRangeInteractibles (bsm.gameObject, bsm.currentTile, 0, true);
						ammanagerInstance.updateFogOfWar (bsm.currentTile, 3);
					}
				} else if (type == "oc21") //dilo
				{
					DilithiumOutcropStateMachine dosm = other.transform.parent.gameObject.GetComponent<DilithiumOutcropStateMachine> ();
					if (!dosm.bIsRevealedFOW) {
						dosm.bIsRevealedFOW = true;
						ammanagerInstance.enableSpriteRenderers (other.transform.parent.gameObject, true);
						ammanagerInstance.revealRangeInteractibles (dosm.gameObject, dosm.currentTile, 0, true);
						ammanagerInstance.updateFogOfWar (dosm.currentTile, 2);
					}
				} else if (other.CompareTag (FLOOR_HAZARD_TAG)) {
					// GetComponentInParent checks the collider's own object before its parents, so
					// the nearest renderer up the hierarchy is shown.
					other.GetComponentInParent<SpriteRenderer>().enabled = true;
				}
			}

		}

		// Collectibles and interactables stop here, as only Enemy-tagged colliders continue.
		if (!coll.CompareTag ("Enemy")) {
			return;
		}

		if (!canTrigger ()) {
			return;
		}

		EnemyStateMachine esm = coll.GetComponent<EnemyStateMachine>();


		// Enemy-tagged colliders without an EnemyStateMachine, and dead enemies, are ignored.
		if (esm == null || (esm!=null && !esm.IsEnemyAlive())) {
			return;
		} 

		//FOW
		SpriteRenderer spRender = esm.transform.GetComponent<SpriteRenderer>();
		spRender.enabled = true;
		// Injured NPCs also show their UI images, but only on first reveal, since this check runs
		// before the flag below is set.
		if (esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
			
			if (!esm.bIsRevealedFOW) {
				UnityEngine.UI.Image[] uImages = esm.transform.GetComponentsInChildren<UnityEngine.UI.Image> ();
				foreach (UnityEngine.UI.Image uImage in uImages) {
					uImage.enabled = true;
				}
			}
		}
		if (!esm.bIsRevealedFOW) {
			esm.bIsRevealedFOW = true;
			// On first sighting every child sprite renderer is enabled; later entries only
			// re-enable the enemy's own renderer above.
			SpriteRenderer[] sRenders = esm.transform.GetComponentsInChildren<SpriteRenderer> ();
			foreach (SpriteRenderer sRend in sRenders) {
				sRend.enabled = true;
			}
		}
		//FOW

		AMManager.Instance ().revealRangeInteractibles (esm.gameObject, esm.enemyCurrentTile, 0, true);
		// The range reveal above and this fog update run on every entry of a live enemy, not just
		// the first sighting.
		AMManager.Instance ().updateFogOfWar (esm.enemyCurrentTile, 2);

		if (psm.IsPlayerActive ()) {
			esm.changeSelectionCircle (true);
		}

		// Marks the enemy as seen whatever its subtype, including allied and injured NPCs.
		esm.setPlayerIsInEnemyRange (true);


		esm.EnableBaseTileAnimator (true);

		// Allied and Nutralized NPCs go to inRangeAlliedNPC; all other subtypes except InjuredNPC
		// go to inRangeEnemies.
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC || esm._subType == EnemyStateMachine.SubType.Nutralized) {
			if (!psm.inRangeAlliedNPC.Contains (esm)) {
				psm.inRangeAlliedNPC.Add (esm);
			}
		}

		if (esm._subType != EnemyStateMachine.SubType.InjuredNPC && esm._subType != EnemyStateMachine.SubType.AlliedNPC && esm._subType != EnemyStateMachine.SubType.Nutralized) {
			if (!psm.inRangeEnemies.Contains (esm)) {
				psm.inRangeEnemies.Add (esm);
			}
		}

		// An injured NPC is listed only when STGameManager reports the two tiles within one tile
		// of each other; Stay retries this as the player moves.
		if (esm._subType == EnemyStateMachine.SubType.InjuredNPC) {

			PathNode pCT = psm.playerCurrentTile.GetComponent<PathNode> ();
			PathNode eCT = esm.enemyCurrentTile.GetComponent<PathNode> ();

			if (stgamemanagerInstance.IsOneTileRange (pCT, eCT)) {
				if (!psm.inRangeInjuredNPC.Contains (esm.gameObject)) {
					psm.inRangeInjuredNPC.Add (esm.gameObject);
				}
			}
		}

		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
			if (!psm.inRangeAlliedNPC.Contains (esm)) {
				psm.inRangeAlliedNPC.Add (esm);
			}
			// An allied NPC joins combat when one of its hostile enemies in range also sees a
			// player the ally sees; for example, ally A sees hostile H and player P, and H's
			// inRangePlayers holds P, so A is added.
			if (esm.inRangeAlliedEnemies.Count > 0 && esm.inRangePlayers.Count > 0) {
				for (int i = 0; i < esm.inRangeAlliedEnemies.Count; i++) {
					EnemyStateMachine enemies = esm.inRangeAlliedEnemies [i];
					for (int j = 0; j < esm.inRangePlayers.Count; j++) {
						PlayerStateMachine pls = esm.inRangePlayers [j];
						if (enemies.inRangePlayers.Contains (pls)) {
							ammanagerInstance.AddCharacterToList (esm.gameObject);
						}
					}
				}
			}
		} else if (esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
			ammanagerInstance.amsm.enableAttackButton (false,false);
		} else if (esm._subType == EnemyStateMachine.SubType.Hostile) {

			// A hostile enemy that already sees some player joins combat as soon as it is spotted.
			if (esm.inRangePlayers.Count > 0) {
				ammanagerInstance.AddCharacterToList (esm.gameObject);
			}
			//ste attack button
			if (psm.IsPlayerActive ()) {
				// Hostile enemies pass true as the second argument, other subtypes false; injured
				// NPCs always get the button switched off.
				if (canEnableAttackButton (esm)) {
					ammanagerInstance.amsm.enableAttackButton (true,true);
				} else {
					ammanagerInstance.amsm.enableAttackButton (false,false);
				}
			}
		} else {
			//ste attack button
			if (psm.IsPlayerActive ()) {
				if (canEnableAttackButton (esm)) {
					ammanagerInstance.amsm.enableAttackButton (true,false);
				} else {
					ammanagerInstance.amsm.enableAttackButton (false,false);
				}
			}
		} 

	}

	void OnTriggerStay2D(Collider2D coll) {

		if (!coll.CompareTag ("Enemy")) {
			return;
		}

		if (!canTrigger ()) {
			return;
		}

		EnemyStateMachine esm = coll.GetComponent<EnemyStateMachine>();


		if (esm == null || (esm!=null && !esm.IsEnemyAlive())) {
			return;
		}

		// Moving an enemy between inRangeAlliedNPC and inRangeEnemies follows subtype changes
		// while it stays in range, for example a Hostile enemy that becomes Nutralized.
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC || esm._subType == EnemyStateMachine.SubType.Nutralized) {
			if (!psm.inRangeAlliedNPC.Contains (esm)) {
				psm.inRangeAlliedNPC.Add (esm);
				if (psm.inRangeEnemies.Contains (esm)) {
					psm.inRangeEnemies.Remove (esm);
				}
			}
		} 

		if (esm._subType != EnemyStateMachine.SubType.InjuredNPC && esm._subType != EnemyStateMachine.SubType.AlliedNPC && esm._subType != EnemyStateMachine.SubType.Nutralized) {
			if (!psm.inRangeEnemies.Contains (esm)) {
				psm.inRangeEnemies.Add (esm);
				if (psm.inRangeAlliedNPC.Contains (esm)) {
					psm.inRangeAlliedNPC.Remove (esm);
				}
			}
		}

		if (esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
			if (!psm.inRangeInjuredNPC.Contains (esm.gameObject)) {

				PathNode pCT = psm.playerCurrentTile.GetComponent<PathNode> ();
				PathNode eCT = esm.enemyCurrentTile.GetComponent<PathNode> ();

				if (stgamemanagerInstance.IsOneTileRange (pCT, eCT)) {
					psm.inRangeInjuredNPC.Add (esm.gameObject);
				}
			}

			// Injured NPCs get their base tile animator re-enabled each step while the player is
			// active; Exit turns it off.
			if (psm.IsPlayerActive ()) {
				esm.EnableBaseTileAnimator (true);
			}
		} else if (esm._subType == EnemyStateMachine.SubType.AlliedNPC && esm.inRangeAlliedEnemies.Count > 0) {
			for (int i = 0; i < esm.inRangeAlliedEnemies.Count; i++) {
				EnemyStateMachine enemies = esm.inRangeAlliedEnemies [i];
				for (int j = 0; j < esm.inRangePlayers.Count; j++) {
					PlayerStateMachine pls = esm.inRangePlayers [j];
					if (enemies.inRangePlayers.Contains (pls)) {
						ammanagerInstance.AddCharacterToList (esm.gameObject);
					}
				}
			}
		}

		//ste attack button
		if (psm.IsPlayerActive ()) {
			if (esm._subType == EnemyStateMachine.SubType.AlliedNPC || esm._subType == EnemyStateMachine.SubType.Nutralized) {
				if (!psm.inRangeAlliedNPC.Contains (esm)) {
					psm.inRangeAlliedNPC.Add (esm);
				}
			}
			if (canEnableAttackButton (esm)) {
				// Stay always passes false as the second argument, so hostile and other enemies
				// get the same button setting here, unlike in Enter.
				if (psm.inRangeEnemies.Count > 0 && psm.inRangeAlliedNPC.Count > 0) {
					ammanagerInstance.amsm.enableAttackButton (true,false);
				} else if (psm.inRangeAlliedNPC.Count > 0) {
					ammanagerInstance.amsm.enableAttackButton (false,false);
				} else if (psm.inRangeEnemies.Count > 0) {
					ammanagerInstance.amsm.enableAttackButton (true,false);
				}
			} else {
				ammanagerInstance.amsm.enableAttackButton (false,false);
			}
		}
	}

	void OnTriggerExit2D(Collider2D coll) {

		if (!coll.CompareTag ("Enemy")) {
			return;
		}

		if (!canTrigger ()) {
			return;
		}

		EnemyStateMachine esm = coll.GetComponent<EnemyStateMachine>();

		if (esm == null || (esm!=null && !esm.IsEnemyAlive())) {
			return;
		}


		if (psm.IsPlayerActive ()) {
			esm.changeSelectionCircle (true);
		}
		esm.EnableBaseTileAnimator (false);

		// Injured NPCs only leave inRangeInjuredNPC; their seen flag and combat entry are left as
		// they are.
		if (esm._subType == EnemyStateMachine.SubType.InjuredNPC) {
			
			if (psm.inRangeInjuredNPC.Contains (esm.gameObject)) {
				psm.inRangeInjuredNPC.Remove (esm.gameObject);
			} 

		} else {

			if (psm.inRangeEnemies.Contains (esm)) {
				psm.inRangeEnemies.Remove (esm);
			}

			// With several live players the enemy stays flagged as seen if any live player's
			// inRangeEnemies, or any revealed allied NPC's inRangeAlliedEnemies, still holds it;
			// for example, if player A leaves enemy X while player B still lists X, the flag stays
			// true and X remains in combat.
			if (PlayerManager.Instance ()._alivePlayersCount > 1) {

				bool isInAnyPlayerRange = false;
				// This player's own entry was already removed above, so the scan only finds other
				// players.
				for (int i = 0; i < PlayerManager.Instance ()._playerList.Count; i++) {
					PlayerStateMachine tempPsm = PlayerManager.Instance ()._playerList [i].GetComponent<PlayerStateMachine> ();
					if (tempPsm.IsPlayerAlive ()) {
						if (tempPsm.inRangeEnemies.Contains (esm)) {
							isInAnyPlayerRange = true;
							break;
						}
					} 
				}
				if (!isInAnyPlayerRange) {
					for (int j = 0; j < EnemyManager.Instance ()._alliedEnemyList.Count; j++) {
						EnemyStateMachine tempEsm = EnemyManager.Instance ()._alliedEnemyList [j].GetComponent<EnemyStateMachine> ();
						if (tempEsm.bIsRevealedFOW) {
							if (tempEsm.inRangeAlliedEnemies.Contains (esm)) {
								isInAnyPlayerRange = true;
								break;
							}
						} 
					}
				}

				if (!isInAnyPlayerRange) {
					esm.setPlayerIsInEnemyRange (false);
					// Only a full-health enemy is dropped from the combat list; a damaged one
					// stays in combat after losing sight of everyone.
					if (esm.GetHealth () == esm.GetMaxHealth () && ammanagerInstance._combatCharsList.Contains (esm.gameObject)) {
						ammanagerInstance.RemovePlayerFromList (esm.gameObject,null);
					}
				} else {
					esm.setPlayerIsInEnemyRange (true);
				}
			} else {
				esm.setPlayerIsInEnemyRange (false);
				if (esm.GetHealth () == esm.GetMaxHealth () && ammanagerInstance._combatCharsList.Contains (esm.gameObject)) {
					ammanagerInstance.RemovePlayerFromList (esm.gameObject,null);
				}
			}
		}

		if (psm.inRangeAlliedNPC.Contains (esm)) {
			psm.inRangeAlliedNPC.Remove (esm);
		}

		// Any enemy leaving switches the button off; Stay calls from colliders still in range turn
		// it back on.
		ammanagerInstance.amsm.enableAttackButton (false ,false);
	}

	/// <summary>
	/// The button needs at least one entry in the player's inRangeEnemies, a target that is not
	/// Nutralized and not in diplomacy, no interaction in progress, and a live player with enough
	/// steps left; for example, max steps 10 with 7 used leave 3, which passes when COST_FOR_COMBAT
	/// is 3 or less.
	/// </summary>
	private bool canEnableAttackButton(EnemyStateMachine esm) {
		if (esm._subType == EnemyStateMachine.SubType.InjuredNPC || esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
			if (psm.inRangeEnemies.Count <= 0) {
				return false;
			}
		}

		if (esm._subType == EnemyStateMachine.SubType.Nutralized) {
			return false;
		}

		if (psm.inRangeEnemies.Count <= 0) {
			return false;
		}

		if (esm.isDiplomacyOnGoing) {
			return false;
		}

		if (ammanagerInstance.isInteracting) {
			return false;
		}

		int remainingSteps = psm.GetMaxStepCount() - psm.GetPlayerStepCount();
		if (psm.IsPlayerAlive () && remainingSteps >= PlayerManager.Instance ().COST_FOR_COMBAT) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// False while an attack animation runs or AMManager is in its attack state, and when the
	/// player state machine is missing or dead; all three enemy callbacks stop here.
	/// </summary>
	private bool canTrigger() {
		bool isNotAnimRunning = true;
		if (PlayerManager.Instance ().isAttackAnimRunning () || ammanagerInstance.amsm.IsCurrentState<AMStateAttack> ()) {
			isNotAnimRunning = false;
		} else if (psm == null || (psm != null && !psm.IsPlayerAlive ())) {
			isNotAnimRunning = false;
		} 
		return isNotAnimRunning;
	}
}
