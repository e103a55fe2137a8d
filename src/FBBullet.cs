/*
 * Silences the bullet's AudioSource when the saved sfx setting is 0, and turns the bullet to face
 * a target.
 */
using UnityEngine;

public class FBBullet : MonoBehaviour{

	private Vector3 v_diff;
	
	private float atan2;
	
	public Transform bullet;

	public GameObject bulletGO;

	private void Awake(){

		if(bulletGO){

			if(PlayerPrefs.HasKey("sfx") && PlayerPrefs.GetInt("sfx") == 0){

				AudioSource audio = bulletGO.GetComponent<AudioSource>();

				audio.enabled = false;
			}
		}
	}

	public void LookAtTarget(Vector3 target){

		v_diff = target - transform.position;
		
		atan2 = Mathf.Atan2(v_diff.y, v_diff.x);

		// Atan2 gives radians and 57.29578 turns them into degrees, so a target straight above
		// gives 90.
		bullet.rotation = Quaternion.Euler(0f, 0f, atan2 * 57.29578f);
	}

}
