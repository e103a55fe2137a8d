/*
 * Holds handlers that animation clips call by name at points in their playback, and passes each
 * one on to the component that owns the next step: HUD, fleet setup, level-up UI, pack opening,
 * sector or story managers, and battle state machines. Most handlers are one-line relays. The
 * battle handler reads the attacker and target objects stored on PlayerManager, marks the shot as
 * arrived, plays the hit reaction and schedules a return to idle one second later. The psm and csm
 * fields are hidden from the Inspector, so code must set them before the matching event fires.
 */
using UnityEngine;

public class AnimationEvent : MonoBehaviour {
	[HideInInspector]
	public PlayerStateMachine psm;

	[HideInInspector]
	public CloakedStateMachine csm;


	public void DeactivateSelf()
	{
		gameObject.SetActive(false);
	}

	public void OnPurchasedShipCutSceneOver()
	{
		Hud.Instance().HidePurchasedShipCutScene();
	}

	public void OnShipLandingAnimationOver()
	{
		FleetBattleSetup.Instance().ShowShipOnLandingAnimationOver();
	}

	public void OnPhaserBeamAttackComplete()
	{
		// psm must be assigned before each firing, because it is cleared right after the call.
		psm.PhaserReachedAtEnemy();
		psm = null;

	}

	public void CloakedOfficerActiveAnimationEnded()
	{
		// If csm was never set, this event does nothing.
		if(csm != null)
		{
			csm.ShowClockedOfficerRevealedPopUp ();
		}
	}

	public void EnemyPhaserAttackAnim()
	{
		// In the allied branch, _attackAnimPlayerGO is the shooter and holds an EnemyStateMachine.
		// _attackAnimEnemyGO is the target, and it reacts only if it has an EnemyStateMachine.
		if (PlayerManager.Instance().isAlliedNPC == true)
		{
			GameObject tempEnemyGO = PlayerManager.Instance()._attackAnimEnemyGO;
			EnemyStateMachine tempEmSM = PlayerManager.Instance()._attackAnimPlayerGO.GetComponent<EnemyStateMachine>();
			
			tempEmSM.bBulletReachedDestination = true;
			
			if (tempEnemyGO.GetComponent<EnemyStateMachine>() != null)
			{
				EnemyStateMachine tempEmSM1 = tempEnemyGO.GetComponent<EnemyStateMachine>();
				if(!tempEmSM1.IsCurrentState<EnemyStateDie>())
				{
					// The hit clip is skipped for a dying target, but HitReactionWithDelay is
					// still scheduled one second later.
					tempEmSM1.anim.Play(tempEmSM1.ANIM_HIT);
				}
				tempEmSM1.Invoke("HitReactionWithDelay", 1);
			}
		}
		else
		{
			//Get Enemy and Player SMs
			EnemyStateMachine tempEnmySM = PlayerManager.Instance()._attackAnimEnemyGO.GetComponent<EnemyStateMachine>();
			// Here the enemy is the shooter, and the object in _attackAnimPlayerGO may be a player
			// or an enemy, so both component types are checked.
			tempEnmySM.bBulletReachedDestination = true;
			GameObject tempPlayerGO = PlayerManager.Instance()._attackAnimPlayerGO;
			
			if (tempPlayerGO.GetComponent<PlayerStateMachine>() != null)
			{
				PlayerStateMachine tempPlSM = tempPlayerGO.GetComponent<PlayerStateMachine>();
				tempPlSM.StartCoroutine(tempPlSM.ShakeCameraAnim());
				tempPlSM.playAnimation(GlobalVariable.ANIMATION_HURT_ELECTRIC);
				
				// A return to idle is scheduled only while the target is still alive, so a killed
				// character is not pulled back to idle.
				if (tempPlSM.GetHealthPoints() > 0)
				{
					Invoke("GoBackToNormalAnimationAfterHit", 1);
				}
			}
			else
			{
				EnemyStateMachine tempEnmySM1 = tempPlayerGO.GetComponent<EnemyStateMachine>();
				tempEnmySM1.anim.Play(tempEnmySM1.ANIM_HIT);
				
				if (tempEnmySM1.GetHealth() > 0)
				{
					Invoke("GoBackToNormalAnimationAfterHit", 1);
				}
			}
			
		}

		SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_REACTION);
	}
	
	/// <summary>
	/// Runs one second after a hit through Invoke. It reads both objects from PlayerManager again
	/// at that moment, so it resets whatever is stored there then. Null checks cover objects
	/// cleared in the meantime.
	/// </summary>
	void GoBackToNormalAnimationAfterHit()
	{
		GameObject tempPlayerGO = PlayerManager.Instance()._attackAnimPlayerGO;
		
		if (tempPlayerGO != null)
		{
			if (tempPlayerGO.GetComponent<PlayerStateMachine>() != null)
			{
				tempPlayerGO.GetComponent<PlayerStateMachine>().playAnimation(GlobalVariable.ANIMATION_IDLE);
			}
			else
			{
				tempPlayerGO.GetComponent<EnemyStateMachine>().anim.Play(
					tempPlayerGO.GetComponent<EnemyStateMachine>().ANIM_IDLE);
			}
		}
		
		tempPlayerGO = PlayerManager.Instance()._attackAnimEnemyGO;
		
		if (tempPlayerGO != null)
		{
			if (tempPlayerGO.GetComponent<EnemyStateMachine>() != null)
			{
				tempPlayerGO.GetComponent<EnemyStateMachine>().
				anim.Play(tempPlayerGO.GetComponent<EnemyStateMachine>().ANIM_IDLE);
			}
		}
	}

	//To be called from animation
	public void DestroyPhaser()
	{
		
		// Destroys the whole object, unlike DeactivateSelf, which only disables it.
		Destroy(gameObject);
	}

	public void OnLevelUpAnimationOver()
	{
		Hud.Instance().GetComponent<LevelUpUI>().LevelUpAnimationEnded();


	}

	//To be called from animation
	public void IncreaseLevelNumberDuringAnimationEvent(){
		Hud.Instance().GetComponent<LevelUpUI>().UpdateLevelNumber();
	}

	//To be called from animation
	public void LevelUpItemUnlockAnimCompleted(){
		Hud.Instance().GetComponent<LevelUpUI>().OnItemUnlocked();
	}

	//To be called from animation
	public void StartUnlockingLevelUpItems(){
		Hud.Instance().GetComponent<LevelUpUI>().StartUnlockingItems();
	}

	//To be called from start of unlock animation
	public void LevelUpItemUnlockEvent(){
		Hud.Instance().GetComponent<LevelUpUI>().ItemUnlockAnimationStarted();
	}


	public void OnPlanetZoomAnimationComplete()
	{
		// Exactly one manager gets the flag: the story manager while its away-mission panel is
		// open, otherwise the sector manager.
		if(SV_OfficerStorymanager.Instance().isAwayMissionPanelOpened)
		{
			SV_OfficerStorymanager.Instance().isCutSceneCompleted = true;
		}
		else
		{
			PSectorManager.Instance().isCutSceneCompleted = true;
		}
	}

	public void OnOfficerAnimCompleted()
	{
		// Looks for PackOpen on the direct parent, while the next two handlers look on the
		// grandparent, so each depends on where the animated object sits in the hierarchy.
		transform.parent.GetComponent<PackOpen>().CapsuleAnimFinished();
	}

	public void PlayCapsuleIdleAnimation()
	{
		transform.parent.parent.GetComponent<PackOpen>().ShowNextOfficer();
	}
	public void PlayTextFlashAnimation()
	{
		transform.parent.parent.GetComponent<PackOpen>().CalltextFlashOndisplay();
	}

	public void OnPvPWinScreenAnimationComplete()
	{
		FBUIManager.Instance().EnableExitButton();
	}

}
