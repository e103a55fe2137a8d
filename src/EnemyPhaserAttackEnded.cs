/*
 * Reacts to the end of a phaser attack by playing a hit reaction on the target stored in
 * PlayerManager, then a reaction sound. The allied-NPC case uses _attackAnimEnemyGO; otherwise the
 * player target either plays an electric hurt animation or, when it has no PlayerStateMachine, an
 * enemy hit.
 */
using UnityEngine;

public class EnemyPhaserAttackEnded : MonoBehaviour
{

	public void EnemyPhaserAttackAnim ()
	{
		if (PlayerManager.Instance().isAlliedNPC) {
			EnemyStateMachine enemyStateMachine = PlayerManager.Instance()._attackAnimEnemyGO.GetComponent<EnemyStateMachine> ();
			enemyStateMachine.anim.Play (enemyStateMachine.ANIM_HIT);
		} else if (PlayerManager.Instance()._attackAnimPlayerGO.GetComponent<PlayerStateMachine> () != null) {
			PlayerManager.Instance()._attackAnimPlayerGO.GetComponent<PlayerStateMachine>().playAnimation(GlobalVariable.ANIMATION_HURT_ELECTRIC);
			// The hurt animation is not reset by itself, so idle is restored one second later by
			// name through Invoke.
			Invoke ("GoBackToNormalAnimationAfterHit", 1f);
		} else {
			EnemyStateMachine enemyStateMachine = PlayerManager.Instance()._attackAnimPlayerGO.GetComponent<EnemyStateMachine> ();
			enemyStateMachine.anim.Play (enemyStateMachine.ANIM_HIT);
		}

		SoundManager.Instance().playSound (SoundManager.SOUND_ID.SFX_REACTION,false,false,1);
	}

	private void GoBackToNormalAnimationAfterHit()
	{
		PlayerManager.Instance()._attackAnimPlayerGO.GetComponent<PlayerStateMachine>().playAnimation(GlobalVariable.ANIMATION_IDLE);
	}

}
