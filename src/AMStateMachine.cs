using UnityEngine;
using Framework.StateMachine;

/// <summary>
/// Turn and combat flow of the away mission, added at run time by AMManager.Start to the
/// "GameplayManager" object. AMStateIdle is normal play (moving, interacting, ending turns);
/// AMStateAttack is attack mode, entered by the HUD attack button or when an enemy attacks and
/// left back to idle when the attack has faded out; AMStateMissionSuccess and
/// AMStateMissionFailed show the result screen; AMStateQuit leaves for the System scene. Range
/// triggers ignore changes while in attack mode.
/// </summary>
public class AMStateMachine : MachineBehaviour
{
	// Set with the attack button when a hostile enemy is in range; the button's animator blinks
	// then.
	public bool isHostileInRange;

	public override void AddStates()
	{
		AddState<AMStateIdle>();
		AddState<AMStateAttack>();
		AddState<AMStateQuit>();
		AddState<AMStateMissionSuccess>();
		AddState<AMStateMissionFailed>();
		SetInitialState<AMStateIdle>();
	}

	/// <summary>
	/// Makes the attack button pressable or not; hostileInRange makes it blink to show that a
	/// hostile enemy can be attacked.
	/// </summary>
	public void enableAttackButton(bool enable, bool hostileInRange = false)
	{
		AMManager am = AMManager.Instance();
		if (am.attackBtn == null)
			return;
		isHostileInRange = enable && hostileInRange;
		am.attackBtn.interactable = enable;
		Animator buttonAnimator = am.attackBtn.GetComponent<Animator>();
		if (buttonAnimator != null)
		{
			buttonAnimator.SetBool("Blink", isHostileInRange);
		}
	}

	/// <summary>
	/// Ends combat for everyone: no officer or enemy stays marked as in combat and the target
	/// icons go away. With updateAttackButton the attack button is worked out again for the
	/// officer whose turn it is: on only with the steps for an attack and a living, not
	/// befriended enemy in range.
	/// </summary>
	public void resetAllCombat(bool updateAttackButton)
	{
		PlayerManager pm = PlayerManager.Instance();
		if (pm._playerList != null)
		{
			for (int i = 0; i < pm._playerList.Count; i++)
			{
				PlayerStateMachine psm = pm._playerList[i].GetComponent<PlayerStateMachine>();
				if (psm != null)
					psm.bIsInCombat = false;
			}
		}

		EnemyManager em = EnemyManager.Instance();
		if (em._enemyList != null && !IsCurrentState<AMStateAttack>())
		{
			for (int i = 0; i < em._enemyList.Count; i++)
			{
				EnemyStateMachine esm = em._enemyList[i].GetComponent<EnemyStateMachine>();
				esm.bIsInCombat = false;
				if (esm.IsEnemyAlive() && esm.transform.Find("targetIcon") != null)
					esm.transform.Find("targetIcon").gameObject.SetActive(false);
			}
		}

		if (updateAttackButton)
		{
			enableAttackButton(CanCurrentPlayerAttack(), isHostileInRange);
		}
	}

	/// <summary>
	/// True while the turn order (AMManager._combatCharsList, filled by AMManager.InIt) is at an
	/// officer, the first officer's turn included (AMManager.isplayerChance is set only from the
	/// second turn on, by SwitchChars).
	/// </summary>
	public bool IsOfficersTurn()
	{
		AMManager am = AMManager.Instance();
		return am._combatCharsList != null && am.getCurrentCharIndex() < am._combatCharsList.Count && am.isPlayerChance();
	}

	/// <summary>
	/// True on an officer's turn when the officer has the steps for an attack and a living enemy
	/// that is neither allied nor neutralised is in range.
	/// </summary>
	public bool CanCurrentPlayerAttack()
	{
		AMManager am = AMManager.Instance();
		PlayerManager pm = PlayerManager.Instance();
		if (!IsOfficersTurn() || pm.currentPlayerGO == null)
			return false;
		PlayerStateMachine psm = pm.currentPlayerGO.GetComponent<PlayerStateMachine>();
		if (!psm.IsPlayerAlive() || psm.GetMaxStepCount() - psm.GetPlayerStepCount() < pm.COST_FOR_COMBAT)
			return false;
		for (int i = 0; i < psm.inRangeEnemies.Count; i++)
		{
			EnemyStateMachine esm = psm.inRangeEnemies[i];
			if (esm.IsEnemyAlive() && esm._subType != EnemyStateMachine.SubType.AlliedNPC && esm._subType != EnemyStateMachine.SubType.Nutralized)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Opens the result screen over the HUD: the rewards of a won mission or the loss, in its
	/// officer-story form when the mission came from an officer story. Returns the screen.
	/// </summary>
	public GameObject ShowResultScreen(string title, bool isWon)
	{
		GameObject popup = (GameObject)Instantiate(Resources.Load("Prefabs/AwayMission/WinLoosePopUp"));
		popup.transform.SetParent(Hud.Instance().transform, false);
		WinLoosePopUp winLoose = popup.GetComponent<WinLoosePopUp>();
		if (SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
		{
			winLoose.CreatOfficerStoryCongratulationPopUp(title, isWon);
		}
		else
		{
			winLoose.CreatePopUp(title, isWon);
		}
		return popup;
	}
}
