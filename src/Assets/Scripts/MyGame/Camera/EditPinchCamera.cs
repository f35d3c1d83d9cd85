/*
 * Singleton camera controller for vertical drag scrolling with a double-tap reset. The EasyTouch
 * double-tap event is subscribed in Awake and OnEnable and removed in OnDisable and OnDestroy. The
 * public OnDrag moves the camera against the finger's vertical motion, clamps its local y, then
 * invokes m_DragCallback. OnDragEnd puts the QuickDrag object back at the position recorded in
 * Awake and invokes m_DragEndCallback.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using GameSystem.Pattern;
using System;

[RequireComponent(typeof(Camera))]
public class EditPinchCamera : SingletonMonoBehaviour<EditPinchCamera> {
    Camera mainCamera;

	[SerializeField]
	QuickDrag m_PinchDrag;//ドラッグ登録したゲームオブジェクトMonobehaviourをContainerにしてる

    Vector3 m_PinchDragPos;//ドラッグしてる場所
    public System.Action m_DragCallback = null;
    public System.Action m_DragEndCallback = null;
    /// <summary>
    /// Camera localPosition in Awake; double-tap restores it and GetNowCameraMoveSize measures from
    /// it.
    /// </summary>
    public Vector3 m_StartLocalPos;
    public bool m_BlockDoubleTap = false;
	void Awake()
	{
		mainCamera = GetComponent<Camera>();

		if (m_PinchDrag != null)
		{

			RectTransform testRect = m_PinchDrag.GetComponent<RectTransform>();
			if (testRect != null)
			{
				m_PinchDragPos = testRect.localPosition;
			}
			else
			{
				m_PinchDragPos = m_PinchDrag.transform.localPosition;
			}
		}
        m_StartLocalPos = this.transform.localPosition;
		EntryEvent ();
	}

	void OnEnable()
	{
		EntryEvent ();
	}

	void OnDisable()
	{
		RemoveEvent();
	}

	void OnDestroy()
	{
		RemoveEvent ();

		mainCamera = null;
	}

	void EntryEvent()
	{
		m_PinchDrag.axesAction = QuickBase.AffectedAxesAction.Y;

		// Removing before adding keeps a single subscription, because both Awake and OnEnable call
		// this on startup.
		EasyTouch.On_DoubleTap -= new EasyTouch.DoubleTapHandler(OnDoubleTap);
		EasyTouch.On_DoubleTap += new EasyTouch.DoubleTapHandler(OnDoubleTap);
	}

	void RemoveEvent()
	{
		EasyTouch.On_DoubleTap -= new EasyTouch.DoubleTapHandler(OnDoubleTap);
	}

    public void OnDoubleTap(Gesture gesture)
    {
        if (m_BlockDoubleTap) return;

        this.transform.localPosition = m_StartLocalPos;

    }

	public void OnDragStart(Gesture gesture)
	{
	}
	public void OnDrag(Gesture gesture)
	{
		Rect pixelRect = mainCamera.pixelRect;
		Vector2 deltaPos = gesture.deltaPosition;
        // Horizontal motion is dropped, and subtracting the delta moves the camera opposite to the
        // finger.
        deltaPos.x = 0;

		Vector3 v = this.transform.position;
		v.Set(v.x - deltaPos.x, v.y - deltaPos.y, v.z);

		this.transform.position = v;

        // The move above is in world space, while the clamp works on localPosition.
        LimitCheck(this.transform);

        if (m_DragCallback != null)
        {
            m_DragCallback();
        }
	}

	public void OnDragEnd(Gesture gesture)
	{		
		// Returns the drag helper to its Awake position; only the RectTransform case is clamped as
		// well.
		RectTransform testRect = m_PinchDrag.GetComponent<RectTransform>();
		if (testRect != null)
		{
			testRect.localPosition = m_PinchDragPos;
            LimitCheck(testRect);
		}
		else
		{
			m_PinchDrag.transform.localPosition = m_PinchDragPos;
		}


        if (m_DragEndCallback != null)
        {
            m_DragEndCallback();
        }
    }

    private void LimitCheck(Transform intransform)
    {
        Vector3 v = intransform.localPosition ;
        // Allowed y range is -142..568, because 568/4 is 142 in integer division.
        int viewSize = 568;
        int minViewSize = -(viewSize / 4);
        if (v.y > viewSize) v.y = viewSize;
        else if (v.y < minViewSize) v.y = minViewSize;

        intransform.localPosition = v;
    }

    public Vector3 GetNowCameraMoveSize()
    {
        // Start minus current, so scrolling the camera up by 100 local units gives (0, -100, 0).
        Vector3 ret = m_StartLocalPos - this.transform.localPosition; 
        return ret;
    }
}
