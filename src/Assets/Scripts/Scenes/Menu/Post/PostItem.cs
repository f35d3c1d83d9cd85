/*
 * Row in the post list that shows one entry's name, title, time, read state and icon. Setup copies
 * the data into the UI and keeps it. The click handlers pass the stored item data to callbacks
 * carried by that same data, and OnClickedItem also passes the row itself.
 */
using Game.Asset;
using GameSystem;
using GameSystem.NetWork;
using GameSystem.Pattern;
using GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    /// <summary>
    /// 投稿リストのアイテム一つを表示するクラス.
    /// </summary>
    public class PostItem : ListContentItem<PostRoot.PostItemData>
    {
        /// <summary>
        /// Sender and Reciver rows show read and not-read icons; Normal rows use the NEW badge.
        /// </summary>
        public enum PlateMode
        {
            Normal,
            Sender,
            Reciver,
        }

        [SerializeField]
        private Image m_BackGround = default;
        [SerializeField]
        private RawImage m_Icon = default;
        [SerializeField]
        private Text m_NameField = default;
        [SerializeField]
        private Text m_Title = default;
        [SerializeField]
        private Text m_Time = default;
        [SerializeField]
        private Image m_New = default;
        [SerializeField]
        private GameObject m_NotReadIcon = default;
        [SerializeField]
        private GameObject m_IsReadIcon = default;
        [SerializeField]
        private Image m_NoticeIcon = default;
        [SerializeField]
        private Sprite[] m_NoticeIcons = default;

        private PostRoot.PostItemData m_Data = default;
        /// <summary>
        /// Icon texture captured on the first Setup and restored before every later load, so a row
        /// does not keep the previous entry's icon.
        /// </summary>
        private Texture m_DefaultTex = default;  //デフォルトField

        public override void Setup(PostRoot.PostItemData data)
        {
            m_Data = data;

            // An empty name leaves the field's current text.
            if (!string.IsNullOrEmpty(m_Data.name))
                m_NameField.text = m_Data.name;

            m_Title.text = m_Data.title;

            m_Time.text = m_Data.time;


            //NEW処理
            if (m_New != null)
            {
                // All read-state display is skipped when m_New is unassigned, in every mode.
                switch (m_Data.m_plateMode)
                {
                    case PlateMode.Sender:
                    case PlateMode.Reciver:
                        if (m_IsReadIcon != null)
                            m_IsReadIcon.SetActive(!m_Data.isnew);

                        m_NotReadIcon.SetActive(m_Data.isnew);
                        break;
                    default:
                        m_New.gameObject.SetActive(m_Data.isnew);
                        break;
                }
            }

            //IconLoad
            if (m_Icon)
            {
                if (m_DefaultTex == null)//init時は生成時の黒を反映しているので、反映が失敗した時だけデフォルトを読む
                    m_DefaultTex = m_Icon.texture;
                else
                    m_Icon.texture = m_DefaultTex;
                //Set Image

                if (!string.IsNullOrEmpty(m_Data.iconimage))
                {
                    // A non-empty iconimage is fetched through the download cache; otherwise the
                    // icon comes from the item type and id.
                    SingletonMonoBehaviour<IconDownloader>.Instance.CacheOrDownload(m_Data.iconimage, m_Icon);
                }
                else
                {
                    Singleton<IconLoader>.Instance.LoadIcon(m_Icon, m_Data.itemtype, m_Data.itemid);
                }
                // Visibility follows iconenable, whichever loader ran.
                m_Icon.gameObject.SetActive(data.iconenable);
            }

            //NoticeIcon
            if(m_NoticeIcon != null && data.category >= 0 && data.category < m_NoticeIcons.Length) {
                // Example: category 1 with three sprites shows sprite 1 and hides the regular
                // icon; a category of -1 or 3 leaves both as they are.
                m_NoticeIcon.sprite = m_NoticeIcons[data.category];
                m_NoticeIcon.gameObject.SetActive(true);
                if (m_Icon != null)
                    m_Icon.gameObject.SetActive(false);
            }
        }


        public void ReadSet()
        {
            // Marks the entry read and hides the NEW badge.
            m_Data.isnew = false;
            m_New.gameObject.SetActive(false);
        }

        public void OnClickedItem()
        {
            // Also passes this row to the handler.
            if (m_Data.callback != null)
                m_Data.callback(m_Data.m_itemData, this);
        }

        public void OnClickIcon()
        {
            if (m_Data.iconcallback != null)
                m_Data.iconcallback(m_Data.m_itemData);
        }
    }
}
