/*
 * Creates one render texture at startup, points every listed camera at it, and shows it through a
 * RawImage whose rect is kept at the texture's size each frame; the texture is destroyed with the
 * component.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameSystem.Text;


/// <summary>
/// 生成RenderTextureからUIRawImageへの接続
/// </summary>
public class CreateRenderTexture : MonoBehaviour
{
    //UIに映し出すもと
    [SerializeField]
    List<Camera> m_RenderCameras;

    //UIのクオリティ合わせ
    [SerializeField]
    private RawImage m_UIRawImage;

    //サイズ合わせ
    [SerializeField]
    private RectTransform m_UIRawRect;

    //UIに映し出すもと
    private RenderTexture m_RenderTexture;

    //UIに表示する東
    private GameObject m_NewUIRawObject;

    //画面サイズ合わせ機能、ONにすると本来のスクリーンスサイズで作成、計算します。
    [SerializeField]
    private bool m_FullScreen = true;

    [SerializeField]
    private int m_ScreenWidth = 640;

    [SerializeField]
    private int m_ScreenHeight = 1136;


    void Awake()
    {
        // With m_FullScreen the serialized width and height are replaced by the current screen
        // size before the texture is made.
        if (m_FullScreen == true)
        {
            m_ScreenWidth = Screen.width;
            m_ScreenHeight = Screen.height;
        }

        //RenderTextureを生成、m_CameraRendererで映し出します。
        m_RenderTexture = new RenderTexture(m_ScreenWidth, m_ScreenHeight, 24, RenderTextureFormat.ARGB32);
        m_RenderTexture.name = "CreateRenderTexture";

        UpdateUV();

        foreach (var cam in m_RenderCameras)
        {
            cam.targetTexture = m_RenderTexture;
        }
    }


    void Start()
    {
    }


    void Update()
    {
        // Reapplied every frame, so size or texture changes made elsewhere to the image are
        // overwritten.
        UpdateUV();
    }

    void UpdateUV()
    {


        if (m_UIRawRect != null)
        {
            m_UIRawRect.sizeDelta = new Vector2(m_ScreenWidth, m_ScreenHeight);
        }

        if (m_UIRawImage != null)
        {
            m_UIRawImage.texture = m_RenderTexture;
        }
    }




    void OnDestroy()
    {
        // Releases the texture created in Awake.
        Destroy(m_RenderTexture);
    }



}
