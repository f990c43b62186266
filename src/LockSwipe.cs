/*
 * Locks the swipe camera while a pointer is held on this UI element and unlocks it on release,
 * passing this object to UILock and UIUnlock. If the pointer is released at the end of a drag, the
 * unlock waits for Update, which fires it once the left mouse button reads up.
 */
using UnityEngine;
using UnityEngine.EventSystems; 

public class LockSwipe :  MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private SwipeCamera oSwipeCamera;
	private bool bBUGGEDWaitingOnMouseUp = false;


	// Use this for initialization
	void Start () 
	{
		oSwipeCamera = GameObject.Find("CameraJoystickSystem 1").GetComponent<SwipeCamera>();	
	}
	
	public void OnPointerUp(PointerEventData data)
	{
		if(!data.dragging)
		{
			oSwipeCamera.UIUnlock (gameObject);
		}
		else
		{
			bBUGGEDWaitingOnMouseUp = true;
		}

	}

	void Update()
	{
		if(bBUGGEDWaitingOnMouseUp)
		{
			if( !Input.GetMouseButton(0) )
			{
				bBUGGEDWaitingOnMouseUp = false;
				oSwipeCamera.UIUnlock (gameObject);
			}
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		oSwipeCamera.UILock (gameObject);

	}

}
