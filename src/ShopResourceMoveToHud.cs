/*
 * Flies a collected shop resource icon toward a HUD target, then hides it and plays the target's
 * scale animation. Init must be called first to set the destination and start the motion, which
 * Update advances each frame.
 */
using UnityEngine;

public class ShopResourceMoveToHud : MonoBehaviour
{
	public void Init(GameObject destObj, string collection)
	{
		this.moveToHUD = true;
		this.startTime = Time.time;
		this.speed = 100f;
		this.destPos = destObj.transform.position;
		// The destination is offset 50 units left of the target object's position.
		this.destPos.x = this.destPos.x - 50f;
		this.journeyLength = Vector3.Distance(base.transform.position, this.destPos);
		this.collectionType = collection;
		this.anim = destObj.GetComponent<Animator>();
		this.anim.SetBool("scale", false);
	}

	private void Update()
	{
		if (this.moveToHUD)
		{
			if (Vector3.Distance(base.transform.position, this.destPos) > 0.01f)
			{
				float num = (Time.time - this.startTime) * this.speed;
				float t = num / this.journeyLength;
				// Lerp runs from the current position with t growing over time, so the icon eases
				// in and reaches the target once elapsed × 100 reaches the journey length. For
				// example, a 500-unit journey ends within 5 seconds.
				base.transform.position = Vector3.Lerp(base.transform.position, this.destPos, t);
			}
			else
			{
				this.moveToHUD = false;
				this.anim.enabled = true;
				this.anim.SetBool("scale", true);
				// The icon is moved back to the origin and the child named after the collection
				// type is hidden.
				base.transform.position = Vector3.zero;
				base.transform.Find(this.collectionType).gameObject.SetActive(false);
			}
		}
	}

	private void AddResource()
	{
		// Adds 10 of the named resource; the argument slot depends on the type (Command first,
		// Research second, Power third, Dilithium fourth). Probe adds one probe, and any other
		// name does nothing.
		string text = this.collectionType;
		switch (text)
		{
		case "Command":
			Hud.Instance().UpdateResources(10, 0, 0, 0, false, false, false, true, true);
			break;
		case "Power":
			Hud.Instance().UpdateResources(0, 0, 10, 0, false, false, false, true, true);
			break;
		case "Research":
			Hud.Instance().UpdateResources(0, 10, 0, 0, false, false, false, true, true);
			break;
		case "Dilithium":
			Hud.Instance().UpdateResources(0, 0, 0, 10, false, false, false, true, true);
			break;
		case "Probe":
			Hud.Instance().IncreaseProbeCountFromReward(1);
			break;
		}
	}

	private bool moveToHUD;

	private Vector3 destPos;

	private float journeyLength;

	private float speed;

	private float startTime;

	private Animator anim;

	private string collectionType;
}
