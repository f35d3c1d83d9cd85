/*
 * List item view for one friend entry: it shows the name, the icon and three flag badges, and
 * keeps the entry so that click handlers can read its ids.
 */
using UnityEngine;
using Arbor;
using UnityEngine.UI;
using GameSystem.NetWork;
using GameSystem.Pattern;
using GameSystem.UI;


namespace Game.Page
{
    public class FriendItem : ListContentItem<FriendListData.Friend>
    {
        [SerializeField]
        private RawImage m_Icon = null;
        [SerializeField]
        private Text m_UserName = null;
        [SerializeField]
        private GameObject m_IsFriend = null;
        [SerializeField]
        private GameObject m_IsFine = null;
        [SerializeField]
        private GameObject m_IsPet = null;

        /*----------------------------------------------------------*/

        private Texture m_DefaultTex;

        /// <summary>
        /// Read by the friend states' click handlers for the ids they send.
        /// </summary>
        public FriendListData.Friend m_Info { get; private set; }

        public override void Setup(FriendListData.Friend info)
        {
            m_Info = info;
            m_UserName.text = m_Info.name;
            // The first Setup saves the prefab's icon, and later Setups restore it first. A reused
            // item therefore never shows the previous user's icon while a new one loads or when
            // none is given.
            if (m_DefaultTex == null)
                m_DefaultTex = m_Icon.texture;
            else
                m_Icon.texture = m_DefaultTex;
            if (!string.IsNullOrEmpty(info.iconimage))
                IconDownloader.Instance.CacheOrDownload(info.iconimage, m_Icon);
            m_IsFriend.SetActive(m_Info.friend_flag);
            m_IsFine.SetActive(m_Info.fine_flag);
            m_IsPet.SetActive(m_Info.pet_flag);
        }
    }
}
