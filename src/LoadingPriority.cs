using UnityEngine;

public class LoadingPriority : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // High gives asynchronous loading more time per frame, at the cost of frame rate.
        Application.backgroundLoadingPriority = ThreadPriority.High;
        
	}
	
	// Update is called once per frame
	void Update () {
       
    }
}
