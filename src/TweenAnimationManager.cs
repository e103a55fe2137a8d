/*
 * Provides shared DOTween animations for moves, jumps, scale pops, text fades, color flashes and a
 * cycling-dots text effect. Callers reach one component through the static Instance accessor,
 * which looks it up lazily on the loading object held by MainDriver. Most methods build a DOTween
 * Sequence that starts playing by itself and is not kept, so this class gives no way to stop it
 * later. Delayed variants run coroutines on this component, so they only proceed while its object
 * is active. Resource effects map a ship resource type to a HUD fill bar, an icon object and a
 * flash color.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;

public class TweenAnimationManager : MonoBehaviour
{
	static TweenAnimationManager instance;

	/// <summary>
	/// Caches the component on the first call. Unity's overloaded null check treats a destroyed
	/// component as null, so the lookup runs again after the cached one is destroyed.
	/// </summary>
	public static TweenAnimationManager Instance()
	{
		if (instance == null)
			instance = MainDriver.Instance().LoadingGO.GetComponent<TweenAnimationManager>();

		return instance;
	}

	/// <summary>
	/// Absolute scales rather than multipliers. PopUpIncoming starts from this scale, and
	/// PopUpOutgoing ends at it.
	/// </summary>
	const float ScaleToToggleIncoming   = 0.6f;
	const float ScaleToToggleoutgoing   = 0.6f;

	/// <summary>
	/// Flash colors per resource, returned by GetColorBuyResource; all four are fully opaque.
	/// </summary>
	Color colorYellow = new Color32 (255, 240, 141,255);
	Color colorBlue = new Color32 (150, 206, 255,255);
	Color colorRed = new Color32 (255, 148, 148,255);
	Color colorPink = new Color32 ( 203,67,233 ,255);

	//TO Move Object to Any Target
	public void MoveObjectToTarget(Transform objSource, Transform objTarget, float duration, TweenCallback callback = null, int loopCount = 0)
	{
		// The target position is read once here, so later movement of objTarget does not change
		// the destination. With loopCount 3 the move plays three times and snaps back to the start
		// before each repeat; the callback fires once, after the last loop.
		if(objSource!=null && objTarget!=null)
		{
			Sequence mySequence = DOTween.Sequence ();
			mySequence.Append (objSource.DOMove (objTarget.position, duration));
			if (callback != null)
				mySequence.OnComplete (callback);
			
			if (loopCount > 0)
				mySequence.SetLoops (loopCount, LoopType.Restart);
		}
	}

	//TO Move Object to Any Target Position
	public void MoveObjectToTarget(Transform objSource, Vector3 objTargetPos, float duration, TweenCallback callback = null,int loopCount = 0)
	{
		if(objSource != null )
		{
			Sequence mySequence = DOTween.Sequence ();
			// SetEase is applied to the sequence that Append returns, so InCirc shapes the whole
			// sequence timeline.
			mySequence.Append(objSource.DOMove (objTargetPos, duration)).SetEase (Ease.InCirc);
			if (callback != null)
				mySequence.OnComplete (callback);
			
			if (loopCount > 0)
				mySequence.SetLoops (loopCount, LoopType.Restart);
		}
	}
		
	//To move the Object to Any Target with Some Time
	public void MoveObjectToTarget(float delay,Transform objSource, Transform objTarget, float duration, int loopCount = 0)
	{
		// The coroutine runs on this component. With delay 2 the move starts about two seconds
		// later, and it never starts if this object is disabled first.
		StartCoroutine(MoveObjectToTargetInDelay(delay,objSource, objTarget, duration, loopCount));
	}

	//To move the Object to Any Target with Some Time
	IEnumerator MoveObjectToTargetInDelay(float delay,Transform objSource, Transform objTarget, float duration, int loopCount = 0)
	{
		yield return new WaitForSeconds (delay);

		// objTarget's position is read after the wait, not when the method was called.
		Sequence mySequence = DOTween.Sequence ();
		mySequence.Append (objSource.DOMove (objTarget.position, duration));
		if (loopCount > 0)
			mySequence.SetLoops (loopCount, LoopType.Restart);
	}

    //To Move Object to HUD Target
    public void MoveObjectToHUDAnimation(Transform objSource, Transform objTarget, Vector3[]  objTargetsPositions , float duration , TweenCallback  callback=null )
    {
		// objTargetsPositions needs at least three entries. Index 0 is the local jump target and
		// index 2 is the final world target.
		if(objSource!=null && objTarget!=null && objTargetsPositions!=null)
		{
			Sequence mySequence = DOTween.Sequence ();
			Vector2 origMarkerScale = objTarget.localScale;
			// Index 1 is overwritten in the caller's array. The new value is a random point within
			// ±20 on x and ±10 on y of the old one, passed through this object's TransformVector.
			objTargetsPositions [1] = (transform.TransformVector(new Vector3 
				(Random.Range(objTargetsPositions[1].x -20,objTargetsPositions[1].x +20 ), 
					Random.Range(objTargetsPositions[1].y - 10,objTargetsPositions[1].y +10 ), 
				0)));


			// Disabling the Animator keeps it from writing over the positions the tweens set.
			// objSource must have an Animator.
			objSource.GetComponent<Animator>().enabled = false;
			// Timeline: a 1 s wait, then a 0.5 s jump of height 60 to local position [0], a 2 s
			// pause, and a 1 s move to world position [2]. The callback runs at about 4.5 s.
			mySequence.PrependInterval (1)
				.Append(objSource.DOLocalJump(objTargetsPositions[0], 60f, 1, .5f,false))
				.AppendInterval(2f)
				.Append(objSource.DOMove(objTargetsPositions[2], 1f,false))
			.OnComplete(callback);
		}
    }
		
    public void LoopBump(Transform objSource, bool isInLoop, Vector3 fromScale, Vector3 toScale)
	{
		if(objSource!=null )
		{
			Sequence mySequence = DOTween.Sequence ();
			// Scales to toScale and then back to fromScale, 0.1 s each way.
			mySequence.Append(objSource.DOScale(toScale,0.1f)).Append(objSource.DOScale(fromScale,0.1f));

			// A loop count of -1 repeats indefinitely; Yoyo plays every other cycle backwards.
			if (isInLoop)
				mySequence.SetRelative().SetLoops (-1, LoopType.Yoyo);
		}
	}

	public void PingPonganimation(Transform sourceObj ,float offsetvalue ,float motionValue , bool isInLoop)
	{
		if(sourceObj!=null )
		{
			Sequence mySequence = DOTween.Sequence();
			// The start is read in world space, but the targets are applied as local positions.
			// Example: position (1,2,0) with offset 0.5 gives local targets (1,2.5,0) and then
			// (1,1.5,0), each leg taking motionValue seconds.
			Vector3 objectpos = sourceObj.position;
			mySequence.Append (sourceObj.DOLocalMove(new Vector3(objectpos.x, objectpos.y + offsetvalue + objectpos.z ),motionValue));
			mySequence.Append (sourceObj.DOLocalMove(new Vector3(objectpos.x, objectpos.y - offsetvalue + objectpos.z ),motionValue));

			if (isInLoop)
				mySequence.SetLoops(-1, LoopType.Restart);
		}
	}

	public void ShakeObjectAnimation(Transform sourceObj , bool isInLoop)
	{
		// The object is set to scale 0.2. After 0.25 s it grows to 0.25 over 0.8 s, with the Flash
		// ease set on the sequence.
		sourceObj.localScale = (Vector3.one * 0.2f);
		if(sourceObj!=null )
		{
			Sequence mySequence = DOTween.Sequence();
			mySequence.AppendInterval(.25f);
			mySequence.Append(sourceObj.DOScale(Vector3.one * 0.25f,0.8f)).SetEase(Ease.Flash); 
		}
	}

	//To Add 2 texts in with delay
	public void AddTwoTextAnimation(Text textA, Text textB , int finalValue)
	{
		if(textA!=null && textB!=null )
		{	
			// After the 0.5 s move, textB shows finalValue and textA is hidden. textB then gets
			// one bump to scale 0.35 and back to 0.25.
			textA.transform.DOMove(textB.transform.position,0.5f).SetEase(Ease.Flash).OnComplete(delegate() {
				textB.text = finalValue.ToString();
				textA.gameObject.SetActive(false);
				LoopBump(textB.transform,false,new Vector3(.25f,.25f,.25f),new Vector3(.35f,.35f,.35f));

			});
		}
	}

	//To Scale in any Node
	public void ScaleAnimation(Transform obj , Vector3 scaleTo ,Vector3 scaleFrom,float duration,TweenCallback callback=null)
	{
		if(obj!=null)
		{
			// Forcing scaleFrom first means the tween always starts there, even if an earlier
			// tween left the object at another scale.
			obj.localScale = scaleFrom;
			obj.DOScale(scaleTo,duration).OnComplete(callback);
		}
	}

	//Fade Text Animation
	public void FadeTextOutAnimation(float delay,Transform obj, float duration)
	{
		StartCoroutine(WaitandFadeOut(delay,obj, duration));
	}

	IEnumerator WaitandFadeOut(float delay,Transform obj, float duration)
	{
		yield return new WaitForSeconds (delay);
		if(obj!=null)
		{
			// Every active Text on obj or its children fades its alpha to 0 at the same time.
			// Inactive ones are skipped because GetComponentsInChildren leaves them out by
			// default.
			Text[] childTextObj = obj.GetComponentsInChildren<Text>();
			if(childTextObj!=null && childTextObj.Length>0) 
			{
				for(int i = 0;i< childTextObj.Length;i++ )
				{
					childTextObj[i].DOFade(0,duration);	
				}
			}
		}
	}

	//Entry Stay and Exit the banner
	public void EntryStayExitBanner(Transform sourceObj,Vector3 entryPos , Vector3 stayPos,Vector3 exitPos,float stayDelay)
	{
		if(sourceObj!=null)
		{
			sourceObj.transform.position = entryPos;
			Sequence mySequence = DOTween.Sequence();
			mySequence.Append(sourceObj.DOMove(stayPos,0.5f));

			mySequence.AppendInterval(stayDelay);

			mySequence.Append(sourceObj.DOMove(exitPos,0.5f));
		}
	}

	public void PopUpIncoming(Transform obj, float duration = 0.4f)
	{
		// The current scale becomes the end value. The object jumps to 0.6 and bounces back to
		// that scale over duration seconds.
		Vector3 origScale = obj.localScale;
		obj.localScale = (Vector3.one * ScaleToToggleIncoming);
		obj.DOScale(origScale,duration).SetEase(Ease.OutBounce);
	}

	public void PopUpOutgoing(Transform obj, float duration=0.15f, TweenCallback callback=null)
	{
		// The shrink always waits 0.2 s first. The callback runs when the object reaches scale
		// 0.6, not zero.
		StartCoroutine(PopUpOutgoingInDelay( obj,  duration , callback,0.2f));
	}
	IEnumerator PopUpOutgoingInDelay(Transform obj, float duration=0.15f, TweenCallback callback=null,float delay =0.2f)
	{
		yield return new WaitForSeconds (delay);
		Vector3 scaletoggleValue = Vector3.one*ScaleToToggleoutgoing;

		obj.DOScale(scaletoggleValue,duration).OnComplete(callback);
	}

    //To control the Size Button Animation at the time of Popup
    public void ButtonFeedback(Transform objSource, Vector3 fromScale, Vector3 toScale)
    {
		if(objSource != null )
		{
			Sequence mySequence = DOTween.Sequence ();
			mySequence.Append(objSource.DOScale(toScale,0.1f)).Append(objSource.DOScale(fromScale,0.1f)).SetEase(Ease.InOutBounce);
        }
    }

	//Flash any given Text
	public void FlashText(Text textObj, int flashCount)
	{
		// The color captured here is what each flash returns to. A negative flashCount loops
		// forever, and 0 builds an empty sequence. Each flash takes 0.25 s, so flashCount 3 runs
		// for 0.75 s.
		Color orgColor = textObj.color;
		Sequence flashSeqence;
		flashSeqence = DOTween.Sequence();
		if (flashCount < 0)
		{
			flashSeqence.Append(textObj.DOColor(Color.clear, 0.1f)).AppendInterval(0.05f).Append(textObj.DOColor(orgColor, 0.1f));
			flashSeqence.SetLoops(-1);
		}
		else
		{
			for(int i=0; i<flashCount; i++)
				flashSeqence.Append(textObj.DOColor(Color.clear, 0.1f)).AppendInterval(0.05f).Append(textObj.DOColor(orgColor, 0.1f));
		}
	}

	public void AdElipcesToText(Text textObj)
	{
		StartCoroutine(AdElipcesToTextStep(textObj));
	}
	IEnumerator AdElipcesToTextStep(Text textObj)
	{
		// The base text is captured once. The loop then writes the base plus one, two and three
		// dots, 0.15 s apart, and ends only when the Text is destroyed or the coroutine stops.
		string textMain =  textObj.text.ToString();
		while(true)
		{
			if(textObj)
				textObj.text = textMain + ".";
			else
				yield break;
			yield return new WaitForSeconds (0.15f);
			if(textObj)
				textObj.text = textMain + "..";
			else
				yield break;
			yield return new WaitForSeconds (0.15f);

			if(textObj)
				textObj.text = textMain + "...";
			else
				yield break;
			yield return new WaitForSeconds (0.15f);
		}
	}

	//To Flash Any Bar
	public void FlashBar(Image fillImage ,ShipView.RESOURCE type, float duration = 0.25f)
	{
		if (fillImage != null)
		{
			var flashColor = GetColorBuyResource(type);

			Sequence flashSeqence;
			flashSeqence = DOTween.Sequence();
			// The bar goes white for 0.1 s, holds for 0.05 s, then takes the resource color. It
			// ends tinted with that color rather than its previous one.
			flashSeqence.Append(fillImage.DOColor(Color.white, 0.1f)).AppendInterval(0.05f).Append(fillImage.DOColor(flashColor, 0.1f));
		}
	}

	Color GetColorBuyResource (ShipView.RESOURCE type)
	{
		switch(type)
		{
		case ShipView.RESOURCE.COMMAND:
			return colorYellow;

		case ShipView.RESOURCE.RESEARCH:
			return colorBlue;

		case ShipView.RESOURCE.POWER:
			return colorRed;

		case ShipView.RESOURCE.DILITHIUM:
			return colorPink;

		}
		// Any type not listed above falls back to white.
		return Color.white;
	}

	Image GetFillBarByCode (ShipView.RESOURCE type)
	{
		Image img = null;

		switch(type)
		{
		case ShipView.RESOURCE.COMMAND:
			img = Hud.Instance()._commandBar;
			break; 
		case ShipView.RESOURCE.RESEARCH:
			img = Hud.Instance()._researchBar;
			break;
		case ShipView.RESOURCE.POWER:
			img = Hud.Instance()._powerBar;
			break;
		case ShipView.RESOURCE.DILITHIUM:
			// Dilithium has no fill bar, so FlashBar receives null and skips the flash.
			img = null;
			break;
		}
		return img;
	}

	GameObject GetAnimationResourceObject (ShipView.RESOURCE type)
	{
		GameObject go = null;
		switch (type) {
		case ShipView.RESOURCE.COMMAND:
			// Each icon is found by name under the bar's parent. If that child is missing, reading
			// gameObject throws. For an unlisted type go stays null, and the SetActive call in
			// RepeatAnimationMoveHUD throws.
			go = Hud.Instance()._commandBar.transform.parent.Find ("cmd").gameObject;
			break;

		case ShipView.RESOURCE.RESEARCH:
			go = Hud.Instance()._researchBar.transform.parent.Find ("rsh").gameObject;
			break;

		case ShipView.RESOURCE.POWER:
			go = Hud.Instance()._powerBar.transform.parent.Find ("pwr").gameObject;
			break;

		case ShipView.RESOURCE.DILITHIUM:
			go = Hud.Instance().DilithiumCountText.transform.parent.Find ("dil").gameObject;
			break;
		}
		return go;
	}

	//To move Objects From and To HUD with delay
	public void MoveObjectToResourceAnimation(ShipView.RESOURCE type, float duration = 1)
	{
		StartCoroutine(RepeatAnimationMoveHUD(type,duration));
	}
		
	IEnumerator RepeatAnimationMoveHUD(ShipView.RESOURCE type, float duration)
	{
		var obj = GetAnimationResourceObject(type);
		var count = (int)(duration / 0.15f);
		// The icon stays visible for a fixed 0.25 s, which matches the flash length of 0.1 + 0.05
		// + 0.1 s.
		obj.SetActive(true);

		FlashBar(GetFillBarByCode(type),type,duration);
		yield return new WaitForSeconds(0.25f);
		obj.SetActive(false);
	}

    public void MoveObjectInCurve(Transform objTrans , Vector3 sourcePos ,Vector3 desPos)
    {
		// Nothing happens until Instance() has cached the static reference.
		if (instance != null)
		{
			var path = new[]
            {
				sourcePos,
				desPos
            };

			if (path != null && path.Length > 0)
			{
				var sm = DOTween.Sequence();
				// The object snaps to sourcePos and makes one 1 s jump of height 1 to desPos. It
				// is then destroyed, so the caller must not use objTrans afterwards.
				objTrans.position = path[0];
				for (int i = 1; i < path.Length; i++)
				{
                    sm.Append(objTrans.transform.DOJump(path[i], 1f , 1 , 1f));
				}
				sm.OnComplete(() => {
					Destroy(objTrans.gameObject);
				});
			}
		}
    }

}
