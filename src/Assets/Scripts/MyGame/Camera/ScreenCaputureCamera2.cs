/*
 * After each render of the attached camera, reads the frame into one full-size texture, then
 * copies a rectangle of it into a separate texture for each CaptureData entry. Each entry's
 * texture is passed to SsTextureScale.Bilinear with that entry's target size. Caputure(n) returns
 * the texture last built for entry n. Entries with m_ViewTexture set are shown in the RawImage, so
 * when several are set, the last one in the list is shown.
 */
using CaldeLin;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.Camera
{
    public class ScreenCaputureCamera2 : MonoBehaviour
    {
        [SerializeField]
        private RawImage m_CapureRawImage;

        private Texture2D m_GetTex;

        [SerializeField]
        private Vector2 m_RenderTextureSize = new Vector2(640, 1136);
        [SerializeField]
        private List<CaptureData> m_Captures = new List<CaptureData>();
        [System.Serializable]
        class CaptureData
        {
            [SerializeField]
            public bool m_ViewTexture;
            [SerializeField]
            public bool m_ViewLine;
            [SerializeField]
            public Vector2 m_TextureSize = new Vector2(128f,128f);
            [SerializeField]
            public Rect m_ReadRect = new Rect(0,0,0,0);
            [SerializeField]
            public Color m_LineColor = Color.white;

            [HideInInspector]

            public Texture2D m_CreateTex;
        }

        private void Start()
        {
            // Full-frame buffer, 640×1136 by default, created once in Start; OnPostRender reads
            // into it every frame.
            m_GetTex = new Texture2D((int)m_RenderTextureSize.x,(int)m_RenderTextureSize.y);
        }


        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// getnum must be a valid index into m_Captures; the texture is null until OnPostRender has
        /// run once.
        /// </summary>
        public Texture2D Caputure(int getnum)
        {
            return m_Captures[getnum].m_CreateTex;
        }

        void OnPostRender()
        {

            // During OnPostRender the active target holds what this camera just rendered; the read
            // starts at the bottom-left corner.
            m_GetTex.ReadPixels(new Rect(0f, 0f, m_RenderTextureSize.x, m_RenderTextureSize.y), 0, 0);
            m_GetTex.Apply();

            foreach(var cap in m_Captures)
            {
                // The first frame allocates the texture at the read rectangle's size; later frames
                // resize it to that size again so SetPixels gets an array of matching length.
                if (cap.m_CreateTex == null)
                {
                    cap.m_CreateTex = new Texture2D((int)cap.m_ReadRect.width, (int)cap.m_ReadRect.height);
                }
                else
                {
                    cap.m_CreateTex.Resize((int)cap.m_ReadRect.width, (int)cap.m_ReadRect.height);
                }

                // For example, a ReadRect of (100, 200, 128, 64) copies 8192 pixels starting at x
                // 100, y 200.
                Color[] getColor = m_GetTex.GetPixels( (int)cap.m_ReadRect.x, (int)cap.m_ReadRect.y, (int)cap.m_ReadRect.width, (int)cap.m_ReadRect.height);
                cap.m_CreateTex.SetPixels(getColor);
                cap.m_CreateTex.Apply();

                SsTextureScale.Bilinear(cap.m_CreateTex, (int)cap.m_TextureSize.x, (int)cap.m_TextureSize.y);

                if (cap.m_ViewTexture)
                {
                    m_CapureRawImage.texture = cap.m_CreateTex;
                }      
            }
        }
    }
}
