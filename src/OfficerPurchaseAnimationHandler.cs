/*
 * Plays the reveal animation for a pack officer on a UI hierarchy, chosen by the stateAnim value
 * that LateUpdate reads each frame. IDEAL reapplies a reset layout on every frame. MOVE_TO_RIGHT
 * and MOVE_DUPLICATE_TO_RIGHT start a single DOTween slide through a coroutine and then set the
 * state back to NONE. FLOAT_IN_AIR bobs the transform vertically. The slides also schedule, via
 * Invoke, PackOpen.ShowNextOfficer on the grandparent transform and the clearing of
 * isWaitingToaddToscroll. Slide targets are measured from the positions recorded in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class OfficerPurchaseAnimationHandler : MonoBehaviour {
   

    /// <summary>
    /// Used only by FloatInAir; speed is units per frame of the counter, and height is the full bob
    /// range.
    /// </summary>
    [HideInInspector] public float speed = 5f;
    [HideInInspector]public int height = 20;
    public OfficerAnimationState stateAnim = OfficerAnimationState.NONE;
    public OfficerPacktype typePack = OfficerPacktype.NONE;
    private float yCenter;
    public float delayTime = .5f;
    /// <summary>
    /// Added to the main officer's recorded x to get the slide target, for example default x 0
    /// gives target x 850.
    /// </summary>
    private float distanceBetweenRightAndleftMainCharacter = 850f;
    /// <summary>
    /// Scales the 1.2 second slide duration.
    /// </summary>
    private float speedFactor = 1f;
    
    public GameObject mainCharacter;
    public GameObject duplicateCharacter;
    public GameObject officerNameObj;
    public GameObject[] imageFlashMask;
    public Transform skillPanelMain;
    public Transform[] skillObjectMain;
    public Transform skillPanelDup;
    public Transform[] skillObjectDuplicate;
    public RectTransform raysObj;
    public Transform dupOfficerFoundTextTrans;
    public Transform infoPanel;
    /// <summary>
    /// Cleared by ResetWaiting after each slide; nothing in this class sets it to true.
    /// </summary>
    public bool isWaitingToaddToscroll = false;

    private Vector3 mainOfficerDefaultPos;
    private Vector3 dupOfficerDefaultPos;
    private float count;

    private void Awake()
    {
        // Recorded before any tween moves the characters, so every later target is measured from
        // the layout position.
        mainOfficerDefaultPos = mainCharacter.transform.localPosition;
        dupOfficerDefaultPos = duplicateCharacter.transform.localPosition;
    }
    void OnEnable () 
    {
	}

    private void DisableMaskImageIndelay()
    {
        if (imageFlashMask!= null && imageFlashMask.Length > 0)
        {
            for (int i = 0; i < imageFlashMask.Length; i++)
            {
                imageFlashMask[i].SetActive(false);
            }
        }
    }  

    private void LateUpdate()
    {
        switch (stateAnim)
        {
            case OfficerAnimationState.IDEAL:
                OfficerIdealAnimation();
                break;
            case OfficerAnimationState.IDEAL_WITH_GLOW:
                break;
            case OfficerAnimationState.MOVE_TO_RIGHT:
                OfficerMoveRightAnimation();
                break;
            case OfficerAnimationState.MOVE_DUPLICATE_TO_RIGHT:
                OfficerDuplicateMoveRightAnimation();
                break;
            case OfficerAnimationState.FLOAT_IN_AIR:
                FloatInAir();
                break;
            case OfficerAnimationState.NONE:
                break;
            default:
                // Unknown state values fall back to NONE.
                stateAnim = OfficerAnimationState.NONE;
                break;
        }
    }    

    /// <summary>
    /// The state is not reset here, so this layout is reapplied every frame while IDEAL holds.
    /// </summary>
    public void OfficerIdealAnimation()
    {      
        mainCharacter.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        duplicateCharacter.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        skillPanelDup.gameObject.SetActive(false);
        duplicateCharacter.SetActive(false);        
        skillPanelMain.gameObject.SetActive(false);
        infoPanel.gameObject.SetActive(false);
        officerNameObj.SetActive(true);
        dupOfficerFoundTextTrans.gameObject.SetActive(false);
        raysObj.sizeDelta = new Vector2(4000, 3000);
    }

    /// <summary>
    /// Waits delay seconds, then tweens objSource to targetPos. It joins a platform tint and, if
    /// fadeIn is set, an opaque tint of every child Image. The callback is attached to the whole
    /// sequence.
    /// </summary>
    IEnumerator MoveObjectToTargetInDelay(float delay,Transform objSource,Vector3 targetPos,bool fadeIn =false, TweenCallback  callback = null)
    {
        Transform platformObj = objSource.Find("Platform");
        // The rays glow plays only for pack types other than COMMON and NONE, and it lasts as long
        // as the delay.
        if(!typePack.Equals(OfficerPacktype.COMMON)&&!typePack.Equals(OfficerPacktype.NONE))
        {
            OfficerIdealWithGlowAnimation(new Vector3(500,500,1),delay, objSource);
        }
        yield return new WaitForSeconds(delay);
        Sequence mySequence = DOTween.Sequence();

        if(callback!=null)
        {
            // Because OnComplete sits on the sequence, the callback waits for the longest joined
            // tween. With a platform that is the 1.5 second tint, not the 1.2 second move.
            mySequence.Append(objSource.transform.DOLocalMove(targetPos, (float)1.2f*speedFactor, false)).OnComplete(callback); 
        }
        else
            mySequence.Append(objSource.transform.DOLocalMove(targetPos, (float)1.2f*speedFactor, false));
        if (platformObj != null)
        {
            mySequence.Join(platformObj.GetComponent<Image>().DOColor(new Color32(255,255,255,255), 1.5f));
        }

        if(fadeIn)
        {
            Image[] allChildimg = objSource.GetComponentsInChildren<Image>();
            for (int i = 0; allChildimg!= null && i < allChildimg.Length; i++)
            {
                // Brings images back to full alpha, including the alpha 100 set on the duplicate
                // before its slide.
                mySequence.Join(allChildimg[i].DOColor(new Color32(255,255,255,255), 1.2f));
            }
        }
    }
    private void GlowOutImage(Image img,float speed)
    {
        img.DOColor(new Color32(255, 255, 255, 255),speed);
    } 
    private void OfficerIdealWithGlowAnimation(Vector3 sizeTo,float duration,Transform OverObj)
    {
        if (raysObj != null)
        {
            raysObj.transform.position = OverObj.position;
            raysObj.gameObject.SetActive(true);
            Sequence mySequence = DOTween.Sequence();
            // The rays shrink to sizeTo while turning, and they are hidden again when the sequence
            // ends.
            mySequence.Append(raysObj.DOSizeDelta(sizeTo, duration, false)).OnComplete(delegate(){ raysObj.gameObject.SetActive(false);});
            mySequence.Join(raysObj.DORotate(new Vector3(0, 0, -360), duration, RotateMode.Fast));
        }
    }

    private void OfficerMoveRightAnimation()
    {
        Vector3 target = mainOfficerDefaultPos;
        skillPanelMain.gameObject.SetActive(false);
        target.x += distanceBetweenRightAndleftMainCharacter;        
        // This timer runs from the call, not from the tween. With delayTime 0.5, ShowNextOfficer
        // fires at 1.5 seconds, while the slide ends at 1.7 seconds, or at 2.0 seconds with a
        // platform.
        Invoke("StartNextStepCommon",1.5f);
        StartCoroutine(MoveObjectToTargetInDelay(delayTime, mainCharacter.transform, target,false, delegate() {
            skillPanelMain.gameObject.SetActive(true);
            infoPanel.gameObject.SetActive(true);
            Invoke("ResetWaiting", 1f);
        }));
        
        
        // Resetting at once stops LateUpdate from starting another coroutine on the next frame.
        ResetAnimationState();
    }
    void ResetWaiting()
    {
        isWaitingToaddToscroll = false;
    }
    void StartNextStepCommon()
    {
        // The grandparent must carry a PackOpen component, or GetComponent returns null.
        transform.parent.parent.GetComponent<PackOpen>().ShowNextOfficer();
    }
    private void OfficerDuplicateMoveRightAnimation()
    {
        Vector3 target = mainOfficerDefaultPos;
        target.x += distanceBetweenRightAndleftMainCharacter;
        // The main officer is placed directly at the right-side spot, and the duplicate then
        // slides in over it.
        mainCharacter.transform.localPosition = target;
        Transform platformObj = mainCharacter.transform.Find("Platform");
        if (platformObj)
        {
            platformObj.GetComponent<Image>().color = new Color32(255, 255, 255, 255);            
        }
        dupOfficerFoundTextTrans.gameObject.SetActive(true);
        skillPanelMain.gameObject.SetActive(true);
        skillPanelDup.gameObject.SetActive(false);
        infoPanel.gameObject.SetActive(true);        
        duplicateCharacter.SetActive(true);
        DupOfficerTitleTextanimation();
        // The duplicate starts from its own recorded position and ends on the same target as the
        // main officer.
        duplicateCharacter.transform.localPosition = dupOfficerDefaultPos;
        Image[] imageList = duplicateCharacter.GetComponentsInChildren<Image>();
        for (int i = 0; imageList!= null && i < imageList.Length; i++)
        {
            // Alpha 100 of 255 makes the duplicate semi-transparent until the fadeIn tweens
            // restore it.
            imageList[i].color = new Color32(255, 255, 255, 100);
        }        
        Invoke("StartNextStepCommon", 1.55f);
        StartCoroutine(MoveObjectToTargetInDelay(delayTime, duplicateCharacter.transform, target,true, delegate() {
            skillPanelDup.gameObject.SetActive(true);
            skillPanelMain.gameObject.SetActive(false);
            // Runs after the slide, once the duplicate's skill panel has replaced the main one.
            transform.parent.parent.GetComponent<PackOpen>().CalltextFlashOndisplay();
            Invoke("ResetWaiting", 1.5f);
        }));
        
        ResetAnimationState();
    }

    private void DupOfficerTitleTextanimation()
    {
        // Skipped entirely when TweenAnimationManager has no instance; the fade is chained to the
        // end of the scale animation.
        if(TweenAnimationManager.Instance()!=null)
        TweenAnimationManager.Instance().ScaleAnimation(dupOfficerFoundTextTrans,Vector3.one,Vector3.one*0.5f,0.5f,delegate() {
            TweenAnimationManager.Instance().FadeTextOutAnimation(2,dupOfficerFoundTextTrans,0.5f);
        });
    }

    #region FLOAT ANIMATION
    void FloatInAir()
    {
        count++;
        // PingPong keeps the offset between yCenter minus height/2 and yCenter plus height/2. For
        // example, speed 5, height 20 and count 3 give PingPong(15, 20) = 15, so y = yCenter + 5.
        // The counter grows per frame, so bob speed follows frame rate.
        transform.localPosition = new Vector3(transform.localPosition.x, yCenter + Mathf.PingPong(count * speed, height) - height / 2f, transform.localPosition.z);
    }
    #endregion
    /// <summary>
    /// Sets the state to NONE, so LateUpdate does nothing until a new state is set.
    /// </summary>
    private void ResetAnimationState()
    {
        stateAnim = OfficerAnimationState.NONE;
    }
}
