/*
 * Pick-up trigger for a resource collectible. Start finds the HUD resource button that matches its
 * Type and resets that button's "scale" animator flag. When a Player collider enters outside an
 * attack, the amount is added to the mission totals, achievements, HUD and objectives, and a sound
 * and floating text play. The collectible is then saved through its parent CollectibleStateMachine
 * and the whole root object is destroyed. Command, power and research amounts come from master
 * values, while dilithium is a fixed 20.
 */
using UnityEngine;

public class TriggerCollectible : MonoBehaviour {
	
	/// <summary>
	/// Each value picks a HUD button path in Start and a branch in OnTriggerEnter2D.
	/// </summary>
	public enum Type{Command,Power,Research,Dilithum}
	public Type type;

	private Hud _HudInstance;
	private Animator anim;
	private int resourceValue;
	public GameObject destination;
	public GameObject research;
	public GameObject power;
	public GameObject dilithum;

	bool move = false;

	void Awake(){
		_HudInstance = Hud.Instance();
	}

	void Start () {

		// Any lookup here must succeed, since the Animator is read from destination right after.
		switch (type)
		{
		case Type.Command:
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/CommandBtn").gameObject;break;
		case Type.Power:
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/PowerBtn").gameObject;break;
		case Type.Research:
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/ResearchBtn").gameObject;break;
		case Type.Dilithum:
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/DilithiumBtn").gameObject;break;
		}

		anim = destination.GetComponent<Animator> ();
		anim.SetBool ("scale", false);
		resourceValue = 0;
	}

	public void unlockOfficer() {
		// Removes the whole collectible hierarchy, not just this object.
		Destroy(transform.root.gameObject);
	}

	void Update () {
		if (move) {
			move = false;
			anim.enabled = true;
			anim.SetBool("scale", true);
			transform.root.gameObject.GetComponent<SpriteRenderer>().enabled = false;
			Destroy(transform.root.gameObject);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other){
		// Only colliders tagged Player collect, and only while move is false.
		if (!other.CompareTag ("Player"))
			return;
		if (move)
			return;
		// Nothing is collected while an attack animation plays or the mission is in its attack
		// state; the pickup stays for a later entry.
		if (PlayerManager.Instance().isAttackAnimRunning() || AMManager.Instance().amsm.IsCurrentState<AMStateAttack>())
		return;
		
		// The state machine sits on the parent object; its currentTile places the resource icon,
		// and it is what gets saved below.
		CollectibleStateMachine csm = transform.parent.GetComponent<CollectibleStateMachine> ();
		
		switch (type) {
		case TriggerCollectible.Type.Command:{
			int i = MVController.Instance().getMasterValueBasedOnKey("AMCommand");
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_COMMAND, false, false, 1f, false);
			Utility.CreateFlyingText(transform,"+"+i+" "+LocalizationManager.Instance.GetText("UI_COMMAND"), Color.yellow, new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f),0.75f);
			// The CheckCollectResource and InstantUpdateHUDData amounts go command, research,
			// power, then dilithium, as the four branches show.
			AchievementManager.Instance().CheckCollectResource(true,i,0,0,0);
			AMManager.Instance ().commandColletedInAMBattle += i;
			_HudInstance.InstantUpdateHUDData(i,0,0,0,false);
			_HudInstance.MoveResourceIconToHUD(ShipView.RoomType.CommandGenRoom, csm.currentTile.transform.position +Const.AM_COLLECTIBLE_PARTICLE_OFFSET);
			_HudInstance.SaveTempDataOfResorces(ShipView.RoomType.CommandGenRoom, i);
			// destination is moved to the button's Fill child, replacing the one found in Start.
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/CommandBtn/Fill").gameObject;
			AMObjective.Instance().UpdateResourceCollectObjective(i,AMObjective.RESOURCE_TYPE.command);
			break;}
		case TriggerCollectible.Type.Power:{
			int i = MVController.Instance().getMasterValueBasedOnKey("AMPower");
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_POWER, false, false, 1f, false);
			Utility.CreateFlyingText(transform,"+"+i+" "+LocalizationManager.Instance.GetText("UI_POWER"), Color.red, new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f),0.75f);
			AMManager.Instance ().powerColletedInAMBattle += i;
			AchievementManager.Instance().CheckCollectResource(true,0,0,i,0);
			_HudInstance.InstantUpdateHUDData(0,0,i,0,false);
			_HudInstance.MoveResourceIconToHUD(ShipView.RoomType.PowerGenRoom, csm.currentTile.transform.position +Const.AM_COLLECTIBLE_PARTICLE_OFFSET);
			_HudInstance.SaveTempDataOfResorces(ShipView.RoomType.PowerGenRoom, i);
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/PowerBtn/Fill ").gameObject;
			AMObjective.Instance().UpdateResourceCollectObjective(i,AMObjective.RESOURCE_TYPE.power);
			break;}
		case TriggerCollectible.Type.Research:{
			int i = MVController.Instance().getMasterValueBasedOnKey("AMReserach");
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_RESEARCH, false, false, 1f, false);
			Utility.CreateFlyingText(transform,"+"+i+" "+LocalizationManager.Instance.GetText("UI_RESEARCH"), Color.blue, new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f),0.75f);
			AMManager.Instance ().researchColletedInAMBattle += i;
			AchievementManager.Instance().CheckCollectResource(true,0,i,0,0);
			_HudInstance.InstantUpdateHUDData(0,i,0,0,false);
			_HudInstance.MoveResourceIconToHUD(ShipView.RoomType.ResearchGenRoom, csm.currentTile.transform.position +Const.AM_COLLECTIBLE_PARTICLE_OFFSET);
			_HudInstance.SaveTempDataOfResorces(ShipView.RoomType.ResearchGenRoom, i);
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/ResearchBtn/Fill").gameObject;
			AMObjective.Instance().UpdateResourceCollectObjective(i,AMObjective.RESOURCE_TYPE.research);
			break;}
		case TriggerCollectible.Type.Dilithum:{
			SoundManager.Instance().playSound(SoundManager.SOUND_ID.SFX_SV_DILITHIUM, false, false, 1f, false);
			// Dilithium skips the objective update and updates the HUD through UpdateResources and
			// UpdateHUDData.
			AMManager.Instance ().dilithiumColletedInAMBattle += 20;
			Utility.CreateFlyingText(transform,"+"+20+" "+LocalizationManager.Instance.GetText("UI_DILITHIUM"), Color.magenta, new Vector3(Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP,Const.FLOAT_TEXTSCALE_PVP), new Vector3(0f, 0.5f, 0f),0.75f);
			AchievementManager.Instance().CheckCollectResource(true,0,0,0,20);
			_HudInstance.UpdateResources(0,0,0,20,false,true,false,true,true);
			destination = Hud.Instance().gameObject.transform.Find("HudPanel/ResourcePanel/DilithiumBtn/Fill ").gameObject;
			_HudInstance.UpdateHUDData();
			resourceValue = 20;
			break;}
		}
		// Saved before the destroy so the session keeps a record of this collectible.
		SessionAwayMissionData.getSessionAwayMissionData().saveCollectibleData(csm);
		transform.root.gameObject.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
		transform.root.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 100;
		transform.root.gameObject.GetComponent<SpriteRenderer>().enabled = false;
		// Unity destroys the root at the end of the frame, so the hidden sprite is gone from then
		// on.
		Destroy(transform.root.gameObject);
	}
}
