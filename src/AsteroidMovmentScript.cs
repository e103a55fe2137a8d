/*
 * Scrolls a pool of asteroid objects from a spawn area toward a destination point, and sends each
 * one back to a random spot near the source once its x position is no longer past the
 * destination's. Update decides each frame whether the pool moves or is hidden. ObjectMovement
 * moves or recycles each object. On the ship layer, RepositionobjectTosource also gives each
 * object a fresh Timer, and the object only moves again once that timer completes.
 */
using UnityEngine;

public class AsteroidMovmentScript : MonoBehaviour
{
	public AsteroidsData[] asteroidParticle;

	public Transform sourceGen;
	public Transform destinationGen;

	/// <summary>
	/// Index 0 is the extent below or left of sourceGen and index 1 the extent above or right, so
	/// both arrays need at least two entries.
	/// </summary>
	public float[] offsetY;
	public float[] offsetX;
	public bool isOverShipLayer;

	public int waitForDelay=30;

	/// <summary>
	/// Static, so one zoom state is shared by every instance of this script.
	/// </summary>
	public static bool inZoomInState=false;


	void Update()
	{  
		if (isOverShipLayer)
		{
			// On the ship layer, objects move only while not zoomed in and after the ship-view
			// tutorial is done; otherwise the pool is hidden.
			if (inZoomInState == false)
			{
				if (MainDriver.Instance().IsShipViewTutorialCompleted() == true)
				{
					ObjectMovement();
				}
				else
				{
				if ((asteroidParticle != null) && (asteroidParticle.Length > 0))
				{
					// The first object's state stands for the whole pool, since
					// EnableOrDisableObjects always toggles every object together.
					if (asteroidParticle[0].obj.gameObject.activeInHierarchy == true)
					{
						EnableOrDisableObjects(true);
					}
				}
				}
			}
			else
			{
				if ((asteroidParticle != null) && (asteroidParticle.Length > 0))
				{
				if (asteroidParticle[0].obj.gameObject.activeInHierarchy == true)
				{
						EnableOrDisableObjects(true);
					}
				}
			}
		}
		else
		{
			ObjectMovement();
		}
	}
	void ObjectMovement()
	{
		if ((asteroidParticle != null) && (asteroidParticle.Length > 0))
		{
			if (asteroidParticle[0].obj.gameObject.activeInHierarchy == false)
			{
				// Passing false reactivates every object after the pool was hidden.
				EnableOrDisableObjects(false);
			}
			for(int i = 0; i < asteroidParticle.Length; i++)
			{
				if(asteroidParticle[i].obj.transform.position.x > destinationGen.position.x)
				{
					if (isOverShipLayer)
					{
						if (asteroidParticle[i].timer != null)
						{
							if(asteroidParticle[i].timer.isTimerCompleted == true)
							{
								// The step is destinationGen's position scaled by frame time and
								// speed, not the difference to the destination.
								Vector3 movVec = destinationGen.position * Time.deltaTime *  asteroidParticle[i].speed;
								asteroidParticle[i].obj.transform.Translate(new Vector2(movVec.x, movVec.y));
							}
						}
						else
						{
							// A ship-layer object without a timer is sent to the source, which
							// also creates its timer.
							RepositionobjectTosource(i);
						}
					}
					else
					{
						Vector3 movVec = destinationGen.position * Time.deltaTime *  asteroidParticle[i].speed;
						asteroidParticle[i].obj.transform.Translate (new Vector2 (movVec.x, movVec.y));
					}
				}
				else
				{
					RepositionobjectTosource(i);
				}
			}
		}
	}
	
	
	void RepositionobjectTosource(int i)
	{
		Vector3 newPos = sourceGen.position;
		// Example: a source x of 10 with offsetX {2, 3} gives an x between 8 and 13.
		newPos.x = Random.Range(newPos.x - offsetX[0],newPos.x + offsetX[1]);
		newPos.y = Random.Range(newPos.y - offsetY[0],newPos.y + offsetY[1]);
		asteroidParticle[i].obj.position = newPos;

		if (isOverShipLayer)
		{
			if (asteroidParticle[i].timer != null)
			{
				// The old timer is destroyed before it is replaced.
				asteroidParticle[i].timer.Destroy();
				asteroidParticle[i].timer = null;
			}

			asteroidParticle[i].timer = new Timer(Random.Range(waitForDelay,15),1,0,0);
		}
	}
	void EnableOrDisableObjects(bool isDisable)
	{
		if(isDisable == true)
		{
			for(int i = 0; i < asteroidParticle.Length; i++)
			{
				asteroidParticle[i].obj.gameObject.SetActive(false);
			}
		}
		else
		{
			for(int i = 0; i < asteroidParticle.Length; i++)
			{
				asteroidParticle[i].obj.gameObject.SetActive(true);
			}
		}
		
	}
}
