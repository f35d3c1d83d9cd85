/*
 * Singleton camera controller with pinch zoom, drag panning clamped to the zoomed area, a
 * double-tap reset, and queued callbacks around an Animator motion. When mActiveDrag_DoubleClick
 * is set, OnEnable subscribes to EasyTouch double-tap, and to pinch too unless room drag mode is
 * on. It also registers this camera with EasyTouch if the first EasyTouch camera is missing or has
 * another name; OnDisable undoes both. Zoom is tracked in m_NowScale as m_BaseOrthographicSize
 * divided by the current size. Above 1 the drag object is active and CheckScreenLimit bounds the
 * camera; at 1 or below the camera is pinned to its start position.
 */
using UnityEngine;
using HedgehogTeam.EasyTouch;
using GameSystem.Pattern;
using System;
using System.Collections.Generic;
/// <summary>
/// カメラFeed　ズーム機能付き
/// </summary>

[RequireComponent(typeof(Camera))]
public class PinchCamera : SingletonMonoBehaviour<PinchCamera> {
	Camera mainCamera;

	/// <summary>
	/// Orthographic size restored by double-tap and by OnEndMotion; IsZoom compares against it.
	/// </summary>
	public float m_StartSize;
	public bool mActiveDrag_DoubleClick;

	public bool m_RoomDragMode = false;
    public bool m_BlockDoubleTap = false;

    /// <summary>
    /// Smallest orthographic size a pinch may reach, which limits zoom-in to 568/100 = 5.68× with
    /// the defaults.
    /// </summary>
    public float m_ZoomMax = 100;

	[SerializeField]
	Animator CameraAnimator;

	[SerializeField]
	QuickDrag m_PinchDrag;//ドラッグ登録したゲームオブジェクトMonobehaviourをContainerにしてる
    [SerializeField]
	GameObject m_PinchDragObject;//ドラッグ登録したゲームオブジェクトMonobehaviourをContainerにしてる
	Vector3 m_PinchDragPos;//ドラッグしてる場所

	Vector3 m_PinchCameraStartPos;

    public Action<Vector3> m_DragCallback = null;

	/// <summary>
	/// True only when OnEnable added this camera to EasyTouch, so OnDisable removes only what it
	/// added.
	/// </summary>
	private bool m_addCamFlag;
    [SerializeField]
    private float m_NowScale = 1.0f;
    [SerializeField]
    private float m_BaseOrthographicSize = 568f;

    private const float eAdjustSize = 100f;


	/// <summary>
	/// Assigning m_StartAnimationCallback or m_EndAnimationCallback enqueues rather than replaces;
	/// OnStartMotion and OnEndMotion empty these queues, so each callback runs once.
	/// </summary>
	Queue<Action> m_startAnimationCallback = new Queue<Action>();
	Queue<Action> m_endAnimationCallback = new Queue<Action>();

	public Action m_StartAnimationCallback
	{
		set
		{
			m_startAnimationCallback.Enqueue(value);
		}
	}

	public Action m_EndAnimationCallback
	{
		set
		{
			m_endAnimationCallback.Enqueue(value);
		}
	}

	void Awake()
	{
		mainCamera = GetComponent<Camera>();

		if (m_PinchDrag != null)
		{
			
			RectTransform testRect = m_PinchDrag.GetComponent<RectTransform>();
			if( testRect != null)
			{
				m_PinchDragPos = testRect.localPosition;
			}
			else
			{
				m_PinchDragPos = m_PinchDrag.transform.localPosition;
			}
		}
        m_PinchCameraStartPos = this.transform.localPosition;
        // Sets the drag object's active state from the initial scale.
        ScaleCheck();
	}

	void OnEnable()
	{

		if (mActiveDrag_DoubleClick)
		{
			if (!m_RoomDragMode)
			{
				m_PinchDrag.axesAction = QuickBase.AffectedAxesAction.XY;
				EasyTouch.On_Pinch += new EasyTouch.PinchHandler(OnPinch);
			}
			else
			{
				m_PinchDrag.axesAction = QuickBase.AffectedAxesAction.Y;
			}
            m_BlockDoubleTap = false;
            EasyTouch.On_DoubleTap += new EasyTouch.DoubleTapHandler(OnDoubleTap);
		}
		else if (m_RoomDragMode)
		{
			m_PinchDrag.axesAction = QuickBase.AffectedAxesAction.Y;
		}

		m_addCamFlag = false;
		// Cameras are matched by name against EasyTouch's first camera.
		var TmpCamera = EasyTouch.GetCamera(0);
		if (TmpCamera == null)
		{
			m_addCamFlag = true;
		}
		else if (TmpCamera.name != mainCamera.name)
		{
			m_addCamFlag = true;
		}
		if (m_addCamFlag)
		{
			EasyTouch.AddCamera(mainCamera, false);
		}


        ScaleCheck();
	}

	void RemoveEvent()
	{
		// Unsubscribes under the same mode conditions OnEnable used to subscribe.
		if (mActiveDrag_DoubleClick)
		{
			if (!m_RoomDragMode)
			{
				EasyTouch.On_Pinch -= new EasyTouch.PinchHandler(OnPinch);
			}
			EasyTouch.On_DoubleTap -= new EasyTouch.DoubleTapHandler(OnDoubleTap);
		}
	}

	void OnDisable()
	{
		RemoveEvent();

		if (m_addCamFlag)
		{
			EasyTouch.RemoveCamera(mainCamera);
			m_addCamFlag = false;
		}
	}

	void OnDestroy()
	{
		RemoveEvent();

		mainCamera = null;
	}
    
	void OnPinch(Gesture gesture)
	{
		if (mainCamera != null)
		{
			float tmpOrthographicSize = mainCamera.orthographicSize;
			// The pinch delta is subtracted one-for-one from the orthographic size.
			tmpOrthographicSize = tmpOrthographicSize - (gesture.deltaPinch * 1.0f);
            tmpOrthographicSize = CaldeLin.DalleRix.RoundLimit(tmpOrthographicSize, eAdjustSize);

            // Clamped to [m_ZoomMax, m_BaseOrthographicSize]; with the defaults, 60 becomes 100
            // and 700 becomes 568.
            if (tmpOrthographicSize < m_ZoomMax)
            {
                tmpOrthographicSize = m_ZoomMax;
            }
            else if (tmpOrthographicSize >= m_BaseOrthographicSize)
            {
                tmpOrthographicSize = m_BaseOrthographicSize ;

            }
            mainCamera.orthographicSize = tmpOrthographicSize;

            // Scale is base over current, so a size of 284 gives 568/284 = 2 and 568 gives 1.
            float resultScale = m_BaseOrthographicSize / mainCamera.orthographicSize; 
            m_NowScale = CaldeLin.DalleRix.RoundLimit(resultScale, eAdjustSize);
            ScaleCheck();
            CheckScreenLimit();
        }
	}

	void OnDoubleTap(Gesture gesture)
	{
        if (m_BlockDoubleTap) return;
        // Restores the start size and position, zeroes the drag helper's x and y, and sets the
        // scale to 1 so ScaleCheck hides the drag object.
        mainCamera.orthographicSize = m_StartSize;
		this.transform.localPosition = m_PinchCameraStartPos;

		Vector3 v = m_PinchDrag.transform.localPosition;
		v.x = v.y = 0;
        m_PinchDrag.transform.localPosition = v;
        m_NowScale = 1;
        ScaleCheck();
    }

	void OnStartMotion()
	{
		// コールバック
		if (m_startAnimationCallback.Count > 0)
		{
			// Do-while checks Count on each pass, so callbacks enqueued while draining also run,
			// in order.
			do
			{
				var act = m_startAnimationCallback.Dequeue();
				act();
			} while (m_startAnimationCallback.Count > 0);
		}
	}

	void OnEndMotion()
	{
		// Stops the Animator from driving the camera, then restores the start size before the
		// callbacks run.
		CameraAnimator.enabled = false;
        mainCamera.orthographicSize = m_StartSize;
        // コールバック
        while (m_endAnimationCallback.Count > 0)
        {
            var act = m_endAnimationCallback.Dequeue();
            act();
        }
    }
    //カメラが画面外に出るので、カメラの場所をクランプする
    void CheckScreenLimit()
    {
        float Screenw = UnityEngine.Screen.width;
        float Screenh = UnityEngine.Screen.height;
        Vector3 startPos= m_PinchCameraStartPos;
        Vector3 nowpos = this.gameObject.transform.localPosition;
        float sc = m_NowScale;
        // The bound is the screen scaled by m_NowScale/√2. At scale 2 on a 1080×1920 screen, sc ≈
        // 1.414, giving about 1527×2715 before RoundLimit, centered on the start position.
        sc /= 1.4142135f;
        // At 1× or below there is no area to pan, so the camera snaps back to its start.
        if(m_NowScale<=1f)
        {
            this.gameObject.transform.localPosition = m_PinchCameraStartPos;
            return;
        }
        Rect OriginRect;

        float gw = CaldeLin.DalleRix.RoundLimit((Screenw * sc), 100);
        float gh = CaldeLin.DalleRix.RoundLimit((Screenh * sc), 100);
        float halfx = gw / 2;
        float halfy = gh / 2;
        OriginRect = new Rect(startPos.x - halfx,startPos.y-halfy,gw,gh); 

        halfx = Screenw / 2;
        halfy = Screenh / 2;
        // The visible area is taken as Screen.width × Screen.height in local units, centered on
        // the camera.
        Rect NowRect = new Rect(nowpos.x - halfx, nowpos.y-halfy, Screenw, Screenh); 
      // Clamping applies only when the bound is larger than the screen on both axes, which before
      // rounding means m_NowScale above √2 ≈ 1.414.
      if(Screenw<gw && Screenh<gh)
        {//カメラ画面の外に行かないようにする
            // Each edge shifts the camera back by its overshoot; a NowRect.xMin that is 50 left of
            // OriginRect.xMin adds 50 to x.
            if(NowRect.xMin <OriginRect.xMin)
            {
                nowpos.x = CaldeLin.DalleRix.RoundLimit(nowpos.x - (NowRect.xMin-OriginRect.xMin),100);
            }
            if (NowRect.xMax > OriginRect.xMax)
            {
                nowpos.x = CaldeLin.DalleRix.RoundLimit(nowpos.x - (NowRect.xMax - OriginRect.xMax), 100);
            }
            if (NowRect.yMin < OriginRect.yMin)
            {
                nowpos.y = CaldeLin.DalleRix.RoundLimit(nowpos.y - (NowRect.yMin - OriginRect.yMin), 100);
            }
            if (NowRect.yMax > OriginRect.yMax)
            {
                nowpos.y = CaldeLin.DalleRix.RoundLimit(nowpos.y - (NowRect.yMax- OriginRect.yMax), 100);
            }
        }
        this.transform.localPosition = nowpos;
    }

    public void OnDragStart(Gesture gesture)
	{
	}
	public void OnDrag(Gesture gesture)
	{
		Vector2 deltaPos = gesture.deltaPosition;
		// Room mode drops horizontal motion; the camera then moves opposite to the delta in local
		// space and is clamped.
		if (m_RoomDragMode)
		{
			deltaPos.x = 0;
		}

		Vector3 v = new Vector3(-deltaPos.x, -deltaPos.y, 0);

		this.transform.localPosition += v;
        CheckScreenLimit();
        if (m_DragCallback != null)
        {
            // The callback receives the drag delta after room-mode zeroing, not the clamped camera
            // displacement.
            m_DragCallback(deltaPos);
        }
	}

	public void OnDragEnd(Gesture gesture)
	{
		// Puts the drag helper back at the position recorded in Awake.
		RectTransform testRect = m_PinchDrag.GetComponent<RectTransform>();
		if (testRect != null)
		{
			testRect.localPosition = m_PinchDragPos;
		}
		else
		{
			m_PinchDrag.transform.localPosition = m_PinchDragPos;
		}
	}

	public void StartCameraAnimator()
	{
		// Plays the Animator state named StartMotion.
		CameraAnimator.Play("StartMotion");
	}

    private void ScaleCheck()
    {
        // The drag object is active only while zoomed in beyond 1×.
        if(m_PinchDragObject != null)
        {
            if (m_NowScale <= 1f)
            {
                m_PinchDragObject.SetActive(false);
            }
            else
            {
                m_PinchDragObject.SetActive(true);
            }
        }
    }

    public bool IsZoom()
    {
        // Exact float comparison between the current size and m_StartSize.
        return m_StartSize != mainCamera.orthographicSize;
    }
}
