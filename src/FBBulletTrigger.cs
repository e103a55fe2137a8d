using UnityEngine;

public class FBBulletTrigger : MonoBehaviour
{
	/// <summary>
	/// The shooter is the current player, read once at Start, not the ship that was hit.
	/// </summary>
	FBShipStateMachine fbpsm;
	private void Start(){
		fbpsm = FBGameplayHandler.Instance()._currentPlayerGo.GetComponent<FBShipStateMachine>();
	}

	private void OnTriggerEnter2D(Collider2D coll){

		// Only colliders tagged Player or Enemy count as hits.
		if (coll.tag != "Player" && coll.tag != "Enemy") {
			return;
		}

		FBShipStateMachine targetfbpsm = 	coll.GetComponent<FBShipStateMachine>();

		// A hit registers only across sides: the player on a bot or the online opponent, and back.
		// The PLAYER shooter branch also fires the tutorial event until PVP is completed.
		switch (fbpsm._type) {

		case FBShipStateMachine.PlayerType.PLAYER:{
					switch(targetfbpsm._type){
				case FBShipStateMachine.PlayerType.PLAYER:	
					break;
				case FBShipStateMachine.PlayerType.OPPONENT:
				case FBShipStateMachine.PlayerType.BOTS:
					FBGameplayHandler.Instance()._bulletHit = true;
					
						if (MainDriver.Instance()._tutManager != null && !(bool)TutorialSessionSavedData.Instance().GetTutorialData("PVPCOMPLETED")) {
							MainDriver.Instance()._tutManager.FireEvent("MOVEONGRID");
						}
					break;
				}

		}
			break;

		case FBShipStateMachine.PlayerType.OPPONENT:
		case FBShipStateMachine.PlayerType.BOTS:{
				switch(targetfbpsm._type){
				case FBShipStateMachine.PlayerType.PLAYER:	
					FBGameplayHandler.Instance()._bulletHit = true;
					break;
				case FBShipStateMachine.PlayerType.BOTS:
					break;
				}
			}
			break;
		}

	}
}
