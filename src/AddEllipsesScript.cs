/*
 * Cycles a Text through one, two and three dots after baseTextvalue every 0.2 seconds, starting a
 * coroutine when enabled and stopping it when disabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AddEllipsesScript : MonoBehaviour {

	Text textToUpdate;
	Coroutine ellipsesRoutine;
	public string baseTextvalue;
	void OnEnable()
	{
		textToUpdate =  GetComponent<Text>();
		ellipsesRoutine = StartCoroutine(AddEllipsesToText ());
	}
	IEnumerator AddEllipsesToText()
	{
		// The loop ends once the Text is destroyed or the object leaves the active hierarchy.
		while(textToUpdate && gameObject.activeInHierarchy)
		{
			textToUpdate.text = baseTextvalue + ".";
			yield return new WaitForSeconds (0.2f);
			textToUpdate.text =baseTextvalue + "..";
			yield return new WaitForSeconds (0.2f);
			textToUpdate.text = baseTextvalue + "...";
			yield return new WaitForSeconds (0.2f);
		}
	}
	void OnDisable()
	{
		if (ellipsesRoutine != null)
		{
			StopCoroutine(ellipsesRoutine);
			ellipsesRoutine = null;
		}
	}
}
