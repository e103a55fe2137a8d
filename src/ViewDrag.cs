using UnityEngine;

/// <summary>
/// Moves this object with one finger and keeps its position inside the minX..maxX, minY..maxY box.
/// </summary>
public class ViewDrag : MonoBehaviour {
	
	private float minX = -6f;
	private float minY = -6f;
	private float maxX = 10f;
	private float maxY = -2.2f;
	public bool canDragMap;
	private bool dragging = false;

	public Vector3 cameraOriginalPotition;
	Vector3 mouseOrigin;
	float speed = 1f;
	
	void Start(){
		
		canDragMap=true;
		cameraOriginalPotition=this.transform.position;
	}
	
	/// <summary>
	/// Replaces the default drag box. If a min is larger than its max, the max test runs later in
	/// checkLimits and wins.
	/// </summary>
	public void SetDragData(float minx,float miny,float maxx,float maxy)
	{
		minX=minx;
		minY=miny;
		maxX=maxx;
		maxY=maxy;
	}
	
	// Update is called once per frame
	void Update () {
		
		if(canDragMap)
		{
            // While the room options panel exists, dragging is blocked.
            if (ShipView.Instance().roomOptionsPanel != null)
                return;

			//Touch based dragging
			if(Input.touchCount>0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved && STGameManager.Instance().CanAllowTouch())
				{
					// Clamping runs before this frame's move, so the position can pass a limit by
					// one frame's movement until the next moved touch.
					checkLimits ();
					Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
					// The negated delta moves the object against the finger, scaled by deltaTime.
					transform.Translate(-touchDeltaPosition.x * speed*Time.deltaTime, -touchDeltaPosition.y * speed *Time.deltaTime, 0);
				}
			}
		}
	}
	
	void checkLimits()
	{
		if (transform.position.x < minX) {
			transform.position = new Vector3(minX,transform.position.y,transform.position.z);
		}
		if (transform.position.y < minY) {
			transform.position = new Vector3(transform.position.x,minY,transform.position.z);
		}
		if (transform.position.y > maxY) {
			transform.position = new Vector3(transform.position.x,maxY,transform.position.z);
		}
		if (transform.position.x > maxX) {
			transform.position = new Vector3(maxX,transform.position.y,transform.position.z);
		}
	}
}
