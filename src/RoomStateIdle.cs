using System.Linq;
using UnityEngine;
using Framework;
using Framework.StateMachine;

/// <summary>
///  Idle state of the room.
/// </summary>
public class RoomStateIdle : State
{
    private RoomStateMachine _instance;                                          // pointer to the RoomStateMachine object.
    const int _iONE = 1;                                                         // constant
    private Vector3 _v3ONE = new Vector3(1.0f, 1.0f, 1.0f);                      // local scale vector to set room storage bar
    private Vector3 _v3PREFABSRPARENT = new Vector3(0.77f, 0.141f, 0.5f);        // local position vector to set room storage bar
    private Vector3 _v3PREFABSRSILO = new Vector3(-0.047f, 0.268f, 0.0f);        // local position vector to set room storage bar
    private Vector3 _v3SRSBAR = new Vector3(0.0f, -0.013f, 0.0f);                // local position vector to set room storage bar
    private Vector3 _v3SRSBARSCALE = new Vector3(1.0f, 0.0f, 1.0f);              // local scale vector to set room storage bar

    private Sprite _tempSprite = null;                                           // to hold temporary sprite    
    GameObject svroomPrefab = null;
    public GameObject _collectibleIcon;
    public float _speed;

    /// <summary>
    ///  Enter the instance.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        
       _instance = GetMachine<RoomStateMachine>();                                // get the pointer to RoomStateMachine
       _instance.roomState = ShipView.RoomState.Idle;                              // set normal state to idle.

       _instance.assignCrewOnceForWorkSchedule = false;
       _speed = 5.0f;

        if (_instance._uiSprite != null)                                           // set the sprite if not null
        {
            _instance._spriteRenderer.sprite = _instance._uiSprite;
        }

        // A held temporary sprite overrides the one set just above.
        if (_tempSprite != null )
        {
            _instance._spriteRenderer.sprite = _tempSprite;
        }

        // The UI sprite is cleared after use so a later state does not reapply it.
        _instance._uiSprite = null;


        // setting the COMMAND, POWER and RESEARCH room storage bars.

        if (_instance.GetRoomType() == ShipView.RoomType.BinCommandRoom
            || _instance.GetRoomType() == ShipView.RoomType.BinPowerRoom
            || _instance.GetRoomType() == ShipView.RoomType.BinResearchRoom)                     // storage room
        {
            // instantiate a prefab containing the three storage bar and a green level bar.
            if (_instance._prefabSRParent != null)                                   // destoy the current instance
                GameObject.Destroy(_instance._prefabSRParent);

            _instance._prefabSRParent = GameObject.Instantiate(Resources.Load("Prefabs/ShipView/StorageRooms")) as GameObject;

            _instance._prefabSRParent.SetActive(false);


            // get the reference to the image component whose filling is to be modified.

            if (_instance.GetRoomType() == ShipView.RoomType.BinCommandRoom)
            {
                _instance._prefabSRBar = _instance._prefabSRParent.transform.Find("yellow").gameObject;
            }
            else if (_instance.GetRoomType() == ShipView.RoomType.BinPowerRoom)
            {
                _instance._prefabSRBar = _instance._prefabSRParent.transform.Find("red").gameObject;
            }
            else if (_instance.GetRoomType() == ShipView.RoomType.BinResearchRoom)
            {
                _instance._prefabSRBar = _instance._prefabSRParent.transform.Find("blue").gameObject;
            }

            _instance._prefabSRSilo = _instance._prefabSRParent.transform.Find("silo").gameObject;       // silo image from the prefab SR

            _instance._prefabSRParent.transform.parent = _instance.transform;
            _instance._prefabSRParent.transform.localPosition = _v3PREFABSRPARENT;
            _instance._prefabSRParent.transform.localScale = _v3ONE;

            _instance._prefabSRSilo.transform.localPosition = _v3PREFABSRSILO;
            _instance._prefabSRSilo.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
            _instance._prefabSRSilo.GetComponent<SpriteRenderer>().sortingOrder = _iONE;
            _instance._prefabSRSilo.SetActive(true);

            // The bar starts with zero height, so it looks empty until filled.
            _instance._prefabSRBar.transform.localScale = _v3SRSBARSCALE;       // setting up the filling to half that of its size.
            _instance._prefabSRBar.transform.localPosition = _v3SRSBAR;
            _instance._prefabSRBar.GetComponent<SpriteRenderer>().sortingLayerName = "Foreground";
            _instance._prefabSRBar.SetActive(true);
        }

        // set the idle state
		if ((_instance.GetRoomType() != ShipView.RoomType.CrewRoom) && (!_instance._isRoomStatic))                                   // set the playerAssigned only if it is
		{                                                                       // not a crew room.
			_instance.playerAssigned = null;                                         // remove from any player assigned to it		
		}
        if (_instance.IsParentRoom())
        {
            SessionRoomSavedData.Instance().SaveRoomData(_instance);
        }
        
        // A reward room whose reward was collected moves straight on to production.
        if ((_instance.GetRoomType() == ShipView.RoomType.UnlockRewardRoom) && (_instance.isRewardCollectedRoomTypeUnlock))
        {
            _instance.ChangeState<RoomStateGenerate>();
        }

        _instance.AddRoomAnimations();

        _instance.PlayRoomAnimation(_instance, _instance.code, _instance.upgradeLevelCount);


        _instance.EnableDisableRoomAnimationBasedOnAssignedCharacter();        
    }//end function Enter

    /// <summary>
    ///  Continius execution of this instance.
    /// </summary>
    public override void Execute()
	{
        ShipView.Instance().TextUpDown(_instance, 0.25f);
	}//end function Execute

    /// <summary>
    ///  Leave this instance.
    /// </summary>
    public override void Exit()
	{
		base.Exit();
	}//end function Exit


}//end class RoomStateIdle
