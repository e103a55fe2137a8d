/*
 * Keeps an enemy's in-range lists in step with what its trigger collider touches, and adds the
 * enemy to or removes it from AMManager's combat list. The EnemyStateMachine comes from the parent
 * in Start, so the trigger must sit on a child of that object; every callback does nothing while
 * it is null or the enemy is dead. Enter and Stay add players and other enemies to the lists, Stay
 * repeating each physics step so subtype changes are picked up, and Exit removes them.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemySightRange : MonoBehaviour {

	
	/// <summary>
	/// Parent's state machine whose inRangePlayers, inRangeEnemies and inRangeAlliedEnemies lists
	/// this component fills; null until Start runs.
	/// </summary>
	private EnemyStateMachine esm;
	private string PLAYER_TAG = "Player";
	private string ENEMY_TAG = "Enemy";

	// Use this for initialization
	void Start () {
		esm = transform.parent.GetComponent<EnemyStateMachine>();
	}

	void OnTriggerEnter2D(Collider2D coll) {

		if (esm == null || !esm.IsEnemyAlive ()) {
			return;
		}

		string collTag = coll.tag;
		// Anything not tagged Player or Enemy is ignored, so the GetComponent calls below rely on
		// the tag matching the component.
		if (collTag != PLAYER_TAG && collTag != ENEMY_TAG) {
			return;
		}

		// While a player attack animation runs or AMManager's machine is in its attack state, no
		// list changes happen; exits that arrive then are dropped, so entries added earlier stay
		// in the lists.
		if (PlayerManager.Instance().isAttackAnimRunning () || AMManager.Instance ().amsm.IsCurrentState<AMStateAttack> ())
			return;

		// An allied NPC flags the non-allied enemies it sees as seeing someone, but lists only
		// Hostile ones in inRangeAlliedEnemies.
		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
			if (collTag == ENEMY_TAG) {

				EnemyStateMachine eTpE = coll.GetComponent<EnemyStateMachine> ();
				if (eTpE._subType != EnemyStateMachine.SubType.AlliedNPC) {
					eTpE.setPlayerIsInEnemyRange (true);
					if (eTpE._subType == EnemyStateMachine.SubType.Hostile) {
						// List allows duplicates, so each add is guarded by Contains; the same
						// pattern repeats throughout.
						if (!esm.inRangeAlliedEnemies.Contains (eTpE)) {
							esm.inRangeAlliedEnemies.Add (eTpE);
						}
					}


				}
				
			} 
			// A separate check rather than an else; players seen by an ally are only listed, with
			// no flag set on the player.
			if (collTag == PLAYER_TAG) {
				PlayerStateMachine pEtpE = coll.GetComponent<PlayerStateMachine> ();
				if (!esm.inRangePlayers.Contains (pEtpE)) {
					esm.inRangePlayers.Add (pEtpE);
				}
			}
		}  else {
			if (collTag == PLAYER_TAG) {  //if other character is player

				PlayerStateMachine pEtpE = coll.GetComponent<PlayerStateMachine> ();
				pEtpE.SetPlayerEnteredInEnemyRange (true);
				if (!esm.inRangePlayers.Contains (pEtpE)) {
					esm.inRangePlayers.Add (pEtpE);
				}


				// On Enter only Hostile enemies join the combat list; Stay uses a wider rule based
				// on race and AI type.
				if (esm._subType == EnemyStateMachine.SubType.Hostile) {
					AMManager.Instance ().AddCharacterToList (esm.gameObject);
				}

			} else if (collTag == ENEMY_TAG) {  //if other character is a enemy

				EnemyStateMachine eTpE = coll.GetComponent<EnemyStateMachine> ();
				// A Hostile enemy treats an allied NPC like a target: it sets that NPC's flag and
				// lists it in inRangeAlliedEnemies. Other pairings, for example Hostile seeing
				// Hostile, go into inRangeEnemies unless the other is an allied or injured NPC.
				if (esm._subType == EnemyStateMachine.SubType.Hostile && eTpE._subType == EnemyStateMachine.SubType.AlliedNPC) {
					eTpE.setPlayerIsInEnemyRange (true);
					if (!esm.inRangeAlliedEnemies.Contains (eTpE)) {
						esm.inRangeAlliedEnemies.Add (eTpE);
					}
				} else if (eTpE._subType != EnemyStateMachine.SubType.AlliedNPC && eTpE._subType != EnemyStateMachine.SubType.InjuredNPC) {
					if (!esm.inRangeEnemies.Contains (eTpE)) {
						esm.inRangeEnemies.Add (eTpE);
					}
				}

			}
		}
	}

	void OnTriggerStay2D(Collider2D coll) {

		if (esm == null || !esm.IsEnemyAlive ()) {
			return;
		}

		if (!coll.CompareTag (PLAYER_TAG) && !coll.CompareTag (ENEMY_TAG)) {
			return;
		}

		if (PlayerManager.Instance().isAttackAnimRunning () || AMManager.Instance ().amsm.IsCurrentState<AMStateAttack> ()) 
			return;

		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
			if (coll.CompareTag (ENEMY_TAG)) {

				EnemyStateMachine eTpE = coll.GetComponent<EnemyStateMachine> ();

				// If the other enemy has since become an AlliedNPC it is dropped from
				// inRangeAlliedEnemies, which Enter never does.
				if (eTpE._subType != EnemyStateMachine.SubType.AlliedNPC) {
					
					if (eTpE._subType == EnemyStateMachine.SubType.Hostile) {
						if (!esm.inRangeAlliedEnemies.Contains (eTpE)) {
							esm.inRangeAlliedEnemies.Add (eTpE);
						}
					}


				}  else {

					if (esm.inRangeAlliedEnemies.Contains (eTpE)) {
						esm.inRangeAlliedEnemies.Remove (eTpE);
					}
				}

			} 
			if (coll.CompareTag (PLAYER_TAG)) {
				PlayerStateMachine pEtpE = coll.GetComponent<PlayerStateMachine> ();
				if (!esm.inRangePlayers.Contains (pEtpE)) {
					esm.inRangePlayers.Add (pEtpE);
				}
			}
		} else {

			if (coll.CompareTag (PLAYER_TAG)) {  //if other character is player

				PlayerStateMachine pEtpE = coll.GetComponent<PlayerStateMachine> ();
				pEtpE.SetPlayerEnteredInEnemyRange (true);

				if (!esm.inRangePlayers.Contains (pEtpE)) {
					esm.inRangePlayers.Add (pEtpE);
				}

				//Add To Combat Mode List
				if (esm._enemyRaceType == EnemyStateMachine.RaceType.Lifeform) {
					if (esm._AIType == EnemyStateMachine.AIType.Afraid) {
						AMManager.Instance ().AddCharacterToList (esm.gameObject);
					}
				} else {
					if (esm._subType == EnemyStateMachine.SubType.Hostile) {
						AMManager.Instance ().AddCharacterToList (esm.gameObject);
					} 
				}

			} else if (coll.CompareTag (ENEMY_TAG)) {  //if other character is a enemy

				EnemyStateMachine eTpE = coll.GetComponent<EnemyStateMachine> ();
				if (esm._subType == EnemyStateMachine.SubType.Hostile && eTpE._subType == EnemyStateMachine.SubType.AlliedNPC) {
					eTpE.setPlayerIsInEnemyRange (true);
					if (!esm.inRangeAlliedEnemies.Contains (eTpE)) {
						esm.inRangeAlliedEnemies.Add (eTpE);
					}
				} else if (eTpE._subType != EnemyStateMachine.SubType.AlliedNPC && eTpE._subType != EnemyStateMachine.SubType.InjuredNPC) {
					if (!esm.inRangeEnemies.Contains (eTpE)) {
						esm.inRangeEnemies.Add (eTpE);
					}
				}

			}
		}

	}

	void OnTriggerExit2D(Collider2D coll) {

		if (esm == null || !esm.IsEnemyAlive ()) {
			return;
		}

		string collTag = coll.tag;
		if (collTag != PLAYER_TAG && collTag != ENEMY_TAG) {
			return;
		}

		if (esm == null) {
			return;
		}

		if (PlayerManager.Instance().isAttackAnimRunning () || AMManager.Instance ().amsm.IsCurrentState<AMStateAttack> ())
			return;

		if (esm._subType == EnemyStateMachine.SubType.AlliedNPC) {
			if (collTag == ENEMY_TAG) {

				EnemyStateMachine eTpE = coll.GetComponent<EnemyStateMachine> ();
				if (eTpE._subType != EnemyStateMachine.SubType.AlliedNPC) {

					if (esm.inRangeAlliedEnemies.Contains (eTpE)) {
						esm.inRangeAlliedEnemies.Remove (eTpE);
					}
					// Once an ally has no hostile enemies in range it leaves the combat list,
					// whether or not players are still seen.
					if (esm.inRangeAlliedEnemies.Count <= 0) {
						if (AMManager.Instance ()._combatCharsList.Contains (esm.gameObject)) {
							AMManager.Instance ().RemovePlayerFromList(esm.gameObject,null);
						}
					}

				} 

			} 
			if (collTag == PLAYER_TAG) {
				PlayerStateMachine pEtpE = coll.GetComponent<PlayerStateMachine> ();
				if (esm.inRangePlayers.Contains (pEtpE)) {
					esm.inRangePlayers.Remove (pEtpE);
				}
			}
		} else {

			if (collTag == PLAYER_TAG) {  //if other character is player

				PlayerStateMachine pEtpE = coll.GetComponent<PlayerStateMachine> ();
				if (esm.inRangePlayers.Contains (pEtpE)) {
					esm.inRangePlayers.Remove (pEtpE);
				}
				// The enemy drops out of combat only when it sees no players and no allied NPCs,
				// is not an injured NPC and is at full health; a damaged enemy stays in the combat
				// list after the player leaves.
				if (esm.inRangePlayers.Count <= 0 && esm.inRangeAlliedEnemies.Count <= 0 && 
					esm._subType != EnemyStateMachine.SubType.InjuredNPC && esm.GetHealth () == esm.GetMaxHealth ()) {

					if (AMManager.Instance ()._combatCharsList.Contains (esm.gameObject)) {
						AMManager.Instance ().RemovePlayerFromList(esm.gameObject,null);
					}
				}

				pEtpE.SetPlayerEnteredInEnemyRange (false);

			} else if (collTag == ENEMY_TAG) {  //if other character is a enemy

				EnemyStateMachine eTpE = coll.GetComponent<EnemyStateMachine> ();

				if (eTpE._subType == EnemyStateMachine.SubType.AlliedNPC) {
					if (esm.inRangeAlliedEnemies.Contains (eTpE)) {
						esm.inRangeAlliedEnemies.Remove (eTpE);
					}
					// Losing the last allied NPC removes the enemy from combat only if no players
					// remain in range either; unlike the player exit, health is not checked here.
					if (esm.inRangeAlliedEnemies.Count <= 0) {
						if (esm.inRangePlayers.Count <= 0) {
							if (AMManager.Instance ()._combatCharsList.Contains (esm.gameObject)) {
								AMManager.Instance ().RemovePlayerFromList(esm.gameObject,null);
							}
						} 
					}
				} 
			
				else if (eTpE._subType != EnemyStateMachine.SubType.AlliedNPC && eTpE._subType != EnemyStateMachine.SubType.InjuredNPC) {
					if (esm.inRangeEnemies.Contains (eTpE)) {
						esm.inRangeEnemies.Remove (eTpE);
					}
				}
			}
		}
	}
}
