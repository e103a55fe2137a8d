/*
 * Walks the player to an interactable and starts the interaction. Enter rebuilds the path grid
 * from the player's tile and sets end targets according to the prefix of the interactable's name.
 * It hides the move and turn controls and sets the AM manager's isInteracting flag. Execute moves
 * the player along solvedPath one node at a time and updates playerCurrentTile on each arrival.
 * When the last node is removed, interactableAction puts the interactable into its own interacting
 * state and plays a matching animation. Exit restores the directional arrow, panel and buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.StateMachine;

/// <summary>
/// Player state interacting.
/// </summary>
public class PlayerStateInteracting : State {
    /// <summary>
    /// The _instance.
    /// </summary>
    private PlayerStateMachine _instance;
    /// <summary>
    /// The source.
    /// </summary>
    public GameObject source;
    /// <summary>
    /// The destinition.
    /// </summary>
    public GameObject destinition;
    /// <summary>
    /// The previous layer1 objs.
    /// </summary>
    private List<List<GameObject>> prevLayer1Objs = new List<List<GameObject>>();

    /// <summary>
    /// The speed.
    /// </summary>
    private float speed = 0.7f;
    /// <summary>
    /// The object.
    /// </summary>
    private GameObject obj;

	/// <summary>
	/// Execute this instance.
	/// </summary>
	public override void Execute() {

		// Movement only runs while nodes remain; the interaction is started on the frame the last
		// node is removed.
		if (_instance.playerPathFinder.solvedPath.Count > 0) {
			// Targets the first remaining node, shifted by the player offset so the sprite stands
			// on the tile.
			Vector3 targetPos = _instance.playerPathFinder.solvedPath[0].transform.position + Const.AM_PLAYER_OFFSET;
			obj = _instance.playerPathFinder.solvedPath[0].gameObject; 
			// The flip follows whether the next node lies left or right of the player.
			if (_instance.transform.position.x > targetPos.x) {
				_instance.playerFlip(true);
			} else {
				_instance.playerFlip(false);
			}
			// MoveTowards does not overshoot. At 0.7 units per second and 60 frames per second the
			// player advances about 0.0117 units per frame.
			Vector3 targetMove = Vector3.MoveTowards(_instance.transform.position, targetPos, speed * Time.deltaTime);
			_instance.transform.position = targetMove;
			float tmpDist = Mathf.Abs(Vector3.Distance(_instance.transform.position, targetPos));
			// On arrival within 0.02 the node becomes the current tile and gets its tile sprite,
			// and it is removed so the next frame aims at the following node.
			if (tmpDist < 0.02f) {
				_instance.playerCurrentTile = _instance.playerPathFinder.solvedPath[0].gameObject;
				_instance.playerCurrentTile.GetComponent<SpriteRenderer>().sprite = _instance._amManagerInstance.getCurrentTileSprite(_instance.playerCurrentTile);
				_instance.playerPathFinder.solvedPath.RemoveAt(0);
			}
			// Clearing and nulling source and destinition leaves no stale path data for the next
			// Enter.
			if (_instance.playerPathFinder.solvedPath.Count == 0) {
				_instance.playerPathFinder.solvedPath.Clear();
				destinition = null;
				source = null;

				if (IOManager.Instance().currentIntractable != null) {
					// Only the text before the first '#' selects the branch; a name without '#' is
					// used whole.
					string[] str = IOManager.Instance().currentIntractable.name.Split('#');
					interactableAction(str[0]);
				}
			}
		}
	}

	/// <summary>
	/// Defines the menu for interactable.
	/// </summary>
	/// <param name="type">Type.</param>
	public void interactableAction(string type) {
		// Buttons are disabled before the switch, so this happens even for a prefix that matches
		// no case.
		_instance._amManagerInstance.enableButtons(false);
		// An unmatched prefix does nothing more. In each matched case the analytics event fires
		// after the branch, even when the action type matches neither check and no state changes.
		switch (type) {
			case "oc7":
				AlienDeviceStateMachine _ad = IOManager.Instance().currentIntractable.GetComponent<AlienDeviceStateMachine>();
				// Engineering and Science do the same thing here: device state change, interact
				// animation, facing unflipped.
				if (_ad.actionType == ActionType.Engineering) {
					_ad.ChangeState<AlienDeviceStateInteracting>();
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					_instance.playerFlip(false);
				}else if (_ad.actionType == ActionType.Science) {
					_ad.ChangeState<AlienDeviceStateInteracting>();
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					_instance.playerFlip(false);
				}
				AMManager.Instance().TriggerInteractableAnalyticsEvent(_ad.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_START);
				break;
			case "oc10":
				AlienTransponderStateMachine _at = IOManager.Instance().currentIntractable.GetComponent<AlienTransponderStateMachine>();
				// Both Diplomacy and Engineering play the interact animation before the
				// transponder changes state.
				if (_at.actionType == ActionType.Diplomacy) {
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					_instance.playerFlip(false);
					_at.ChangeState<AlienTransponderStateInteracting>();
				}else if (_at.actionType == ActionType.Engineering) {
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					_instance.playerFlip(false);
					_at.ChangeState<AlienTransponderStateInteracting>();
				}
				AMManager.Instance().TriggerInteractableAnalyticsEvent(_at.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_START);
				break;
			case "oc8":
				BlockageStateMachine _bl = IOManager.Instance().currentIntractable.GetComponent<BlockageStateMachine>();
				if (_bl.actionType == ActionType.Engineering) {
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					// The flip is true when the player stands right of the blockage, so the player
					// turns to face it.
					_instance.playerFlip(_instance.transform.position.x > _bl.transform.position.x);
					_bl.ChangeState<BlockageStateInteracting>();
				}else if (_bl.actionType == ActionType.Combat) {
					// The Combat branch plays the SCIENCE animation rather than INTERACT.
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.SCIENCE);
					_instance.playerFlip(_instance.transform.position.x > _bl.transform.position.x);
					_bl.ChangeState<BlockageStateInteracting>();
				}
				AMManager.Instance().TriggerInteractableAnalyticsEvent(_bl.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_START);
				break;
			case "oc21":
				DilithiumOutcropStateMachine _do = IOManager.Instance().currentIntractable.GetComponent<DilithiumOutcropStateMachine>();
				if (_do.actionType == ActionType.Engineering) {
					_do.ChangeState<DilithiumOutcropStateInteracting>();
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					_instance.playerFlip(false);
				}else if (_do.actionType == ActionType.Science) {
					_do.ChangeState<DilithiumOutcropStateInteracting>();
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.INTERACT);
					_instance.playerFlip(false);
				}
				AMManager.Instance().TriggerInteractableAnalyticsEvent(_do.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_START);
				break;
			case "oc18":
				CloakedStateMachine _cl = IOManager.Instance().currentIntractable.GetComponent<CloakedStateMachine>();
				// Only Diplomacy changes this one's state; it plays the DIPLOMACY animation.
				if (_cl.actionType == ActionType.Diplomacy) {
					_cl.ChangeState<CloakedStateInteracting>();
					_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.DIPLOMACY);
					_instance.playerFlip(false);
				}
				AMManager.Instance().TriggerInteractableAnalyticsEvent(_cl.label, STAnalytics.EVENT_NAME.INTERATIVEOBJECT_START);
				break;

		}
	}

	/// <summary>
	/// Enter this instance.
	/// </summary>
	public override void Enter() {
		base.Enter();

		_instance = GetMachine<PlayerStateMachine>();
		// A fixed radius of 2 around the current tile is used here, not the sight range.
		List<GameObject> layer1Obj = _instance._amManagerInstance.GetLayer1GameObject(_instance.playerCurrentTile, 2);
		for (int i = 0; i < layer1Obj.Count; i++) {
			Color c = layer1Obj[i].GetComponent<SpriteRenderer>().color;
			c.a = Const.COLOR_VALUE_TRANSPARENT;
			layer1Obj[i].GetComponent<SpriteRenderer>().color = c;
		}

		//resetting grid
		_instance.playerPathFinder.gridCreated = false;
		// gridCreated is cleared first so that CreateNodesList rebuilds the node list for this
		// walk.
		_instance.playerPathFinder.CreateNodesList(null);

		// The path starts at the player's current tile; the cases below set the end target.
		_instance.playerPathFinder.SetStartTarget(_instance.playerCurrentTile);
		// PlayerStateIdle.Execute returns early while this flag is true.
		_instance._amManagerInstance.isInteracting = true;

		string str = string.Empty;
		PathNode pathNode = null;
		// With no current interactable, str stays empty and no end target is set.
		if (IOManager.Instance().currentIntractable != null) {
			str = IOManager.Instance().currentIntractable.name.Split('#')[0];

			// Each case uses the same prefixes as interactableAction. Each one reads the PathNode
			// from the interactable's currentTile.
			switch (str) {
				case "oc7":
					pathNode = IOManager.Instance().currentIntractable.GetComponent<AlienDeviceStateMachine>().currentTile.GetComponent<PathNode>();
					_instance.playerPathFinder.SetEndTarget(_instance.playerCurrentTile, false);
					break;
				case "oc10":
					pathNode = IOManager.Instance().currentIntractable.GetComponent<AlienTransponderStateMachine>().currentTile.GetComponent<PathNode>();
					_instance.playerPathFinder.SetEndTarget(_instance.playerCurrentTile, false);
					break;
				case "oc8":
					BlockageStateMachine _bl = IOManager.Instance().currentIntractable.GetComponent<BlockageStateMachine>();
					pathNode = _bl.currentTile.GetComponent<PathNode>();
					if (_bl.actionType == ActionType.Engineering) {
						_instance.playerPathFinder.SetEndTarget(_instance.playerCurrentTile, false);
					}else if (_bl.actionType == ActionType.Combat) {
						_instance.playerPathFinder.SetEndTarget(_instance.playerCurrentTile, false);
					}
					break;
				case "oc21":
					pathNode = IOManager.Instance().currentIntractable.GetComponent<DilithiumOutcropStateMachine>().currentTile.GetComponent<PathNode>();
					_instance.playerPathFinder.SetEndTarget(_instance.playerCurrentTile, false);
					break;
				case "oc18":
					pathNode = IOManager.Instance().currentIntractable.GetComponent<CloakedStateMachine>().currentTile.GetComponent<PathNode>();
					_instance.playerPathFinder.SetEndTarget(_instance.playerCurrentTile, false);
					break;
			}

		}


		_instance._amManagerInstance.enableDirectionalArrowObj(false);
		HUDUI.Instance().moveDirectionPanel.SetActive(false);
		_instance._amManagerInstance.enableAbortAndSkipTurnButtons(false);

		// When the solved path is empty, source and destinition keep the values they already held.
		if (_instance.playerPathFinder.solvedPath.Count > 0) {
			source = _instance.playerPathFinder.solvedPath[0].gameObject;
			destinition = _instance.playerPathFinder.solvedPath[_instance.playerPathFinder.solvedPath.Count - 1].gameObject;
		}
		if (destinition != null) {
			// The flip is true when the destination lies to the player's right.
			_instance.playerFlip(_instance.transform.position.x < destinition.transform.position.x);
			// For the oc18 prefix the player stays in the idle animation; every other prefix
			// walks.
			if (str == "oc18") {
				_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.IDLE);
			}else {
				_instance.playAnimation((int)Const.PLAYER_CHARACTER_ANIMATION.WALK);
			}
		}

	}

	/// <summary>
	/// Exit this instance.
	/// </summary>
	public override void Exit() {
		base.Exit();
		// The arrow is moved to the player's new position before it is shown again.
		_instance._amManagerInstance.updateDirectionalArrowPosition(_instance);
		_instance._amManagerInstance.enableDirectionalArrowObj(true);

		// Every object in each stored list is reset to the mid alpha value.
		for (int i = 0; i < prevLayer1Objs.Count; i++) {
			for (int j = 0; j < prevLayer1Objs[i].Count; j++) {
				Color c = prevLayer1Objs[i][j].GetComponent<SpriteRenderer>().color;
				c.a = Const.COLOR_VALUE_MID;
				prevLayer1Objs[i][j].GetComponent<SpriteRenderer>().color = c;
			}
		}

		// Re-shows the panel and the abort and skip buttons that Enter hid.
		HUDUI.Instance().moveDirectionPanel.SetActive(true);
		_instance._amManagerInstance.enableAbortAndSkipTurnButtons(true);

	}
}
