/*
 * Each frame while the primary button is held with exactly one touch, restarts tapObject by
 * deactivating and reactivating it, then moves it to the pointer while keeping its depth.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnTapHandler : MonoBehaviour
{
	public GameObject tapObject;

	private void OnEnable()
	{
		tapObject.gameObject.SetActive(false);
	}
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButton(0) && Input.touchCount == 1)
		{
			Vector3 mousePos = Input.mousePosition;
			tapObject.gameObject.SetActive(false);
			tapObject.gameObject.SetActive(true);
			tapObject.transform.position = new Vector3(mousePos.x, mousePos.y, tapObject.transform.position.z);
		}
	}
}
