/*
 * Letterboxes or pillarboxes a camera so that a fixed design resolution, 1080×1920 by default and
 * compared as height over width, keeps its shape on any screen. Awake and Update compute the
 * screen ratio, and SetAspect runs only when that ratio has changed; it rewrites the camera
 * viewport as a rect centered on the screen. With m_CalcOhto set, the viewport stays full-screen
 * and the orthographic size is adjusted instead.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AspectCamera : MonoBehaviour
{
    [SerializeField]
    private bool m_CalcOhto;//外壁の大きさを計算に入れる

    /// <summary>
    /// Last ratio applied; Update compares against it so the viewport is rebuilt only when the
    /// ratio changes.
    /// </summary>
    private float m_Ratio;
    private Camera m_Camera;
    [SerializeField]
    private int m_Width = 1080;
    [SerializeField]
    private int m_Height = 1920;

    /// <summary>
    /// Copy of the last viewport rect applied by SetAspect.
    /// </summary>
    public Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
    public Rect m_InvRect = new Rect(0f, 0f, 1f, 1f);

    private void Awake()
    {
        m_Camera = GetComponent<Camera>();

        var ratio = CheckRatio(Screen.height, Screen.width);
        SetAspect(ratio);
    }
    void Update()
    {
        var ratio = CheckRatio(Screen.height, Screen.width);
        if (ratio != m_Ratio)
        {
            SetAspect(ratio);
        }
    }

    /// <summary>
    /// A 640×1136 screen is treated as exactly 16:9 (about 1.778) instead of its own 1.775.
    /// </summary>
    private float CheckRatio(float height, float width)
    {
        float ret;
        if (width == 640 && height == 1136)
        {
            ret = 16.0f / 9.0f;
        }
        else
        {
            ret = height / width;
        }
        return ret;
    }

    void SetAspect(float ratio)
    {
        // Design ratio in the same height-over-width form as CheckRatio: 1920/1080 ≈ 1.778 by
        // default.
        float ProjectSize = m_Height / (float)m_Width;
		Rect rect = new Rect(0f, 0f, 1f, 1f);

        if (!m_CalcOhto)
        {
            // Screen is taller than the design, so the viewport height shrinks and is centered
            // vertically. For example, 1080×2400 gives a ratio of 2.222 and a scale of 0.8, so
            // height is 0.8 and y is 0.1.
            if (ratio > ProjectSize)
            {
                float scale = ProjectSize / ratio;
                rect.height = scale;
                rect.y = (1f - scale) / 2;
            }
            else if (ratio < ProjectSize)
            {
                // Screen is wider than the design, so the viewport width shrinks and is centered
                // horizontally. For example, a ratio of 1.333 gives width 0.75 and x 0.125.
                float scale = ratio / ProjectSize;
                rect.width = scale;
                rect.x = (1f - scale) / 2;
            }
        }
        else
        {
            // The viewport stays full and the size starts at 568. For a wider screen it is divided
            // by 1920/Screen.height; a height of 1536 gives 568/1.25 = 454.4.
            float OhtoSize = 568f;
            m_Camera.orthographicSize = OhtoSize;
            if (ratio < ProjectSize)
            {
                float ohtoRate = 1920f / Screen.height;
                m_Camera.orthographicSize = OhtoSize /(float)ohtoRate;
            }
        }
        m_Camera.rect = rect;
        m_Rect = rect;
        m_Ratio = ratio;
    }

}
