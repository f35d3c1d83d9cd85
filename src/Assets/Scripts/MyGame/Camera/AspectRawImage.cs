/*
 * Computes in Awake the design aspect ratio, height over width (1136/640 = 1.775 by default), and
 * the current screen's ratio, and stores both in public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class AspectRawImage : MonoBehaviour
{
    public float m_BasicRatio;
    public float m_TargetRatio;
    [SerializeField]
    private RectTransform m_Trans;
    [SerializeField]
    private RawImage m_RawImage;
    [SerializeField]
    private int m_Width = 640;
    [SerializeField]
    private int m_Height = 1136;

    private void Awake()
    {
        m_BasicRatio = (float)m_Height/(float)m_Width;
        m_TargetRatio = (float)Screen.height / (float)Screen.width;
    }
    void Update()
    {
       
    }
}
