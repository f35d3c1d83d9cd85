/*
 * Page showing a paged timeline from Apis.GetFineList for one user and body id, titled with the
 * alien name passed in. The filler calls GetListItem with row indexes, and a call for the last
 * loaded row fetches the next page. m_IsLoad prevents overlapping requests, and a next_page of 0
 * ends paging.
 */
using Game.Network;
using GameSystem;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class Favorite : Game.Page.PageBehaviour
    {
        [SerializeField]
        private TimelineContentFiller m_ContentFiller = default;
        [SerializeField]
        private Text m_AlienName = default;

        public const string USER_ID = "USER_ID";
        public const string BODY_ID = "BODY_ID";
        public const string ALIEN_NAME = "ALIEN_NAME";

        private int m_UserID;
        private int m_BodyID;
        private int m_PageNo = 0;
        private bool m_NextPage = false;

        private bool m_IsLoad = false;

        private void Awake()
        {
            base.Awake();

            // USER_ID is optional and falls back to the logged-in user; BODY_ID and ALIEN_NAME are
            // read without a check.
            if (ParamTable(this).ContainsKey(USER_ID))
                m_UserID = ParamTable<int>(this, USER_ID);
            else
                m_UserID = GameManager.Instance.userData.userbase.user_id;
            
            m_BodyID = ParamTable<int>(this, BODY_ID);
            m_AlienName.text = ParamTable<string>(this, ALIEN_NAME);
        }

        private void Start()
        {
            m_PageNo = 1;
            m_NextPage = true;
            m_IsLoad = false;

           m_ContentFiller.m_GetListItemDelegate += GetListItem;
            // The filler is empty here, so index 0 passes the end test (0 >= -1) and page 1 is
            // requested.
            GetListItem(0);

            // The back button is turned off, leaving OnCloseClicked as the way out.
            navigationBar.isEnableBackButton = false;

        }

        private void GetListItem(int index)
        {
            if (m_IsLoad == true)
                return;

            if (index >= m_ContentFiller.GetItemCount() - 1 && m_NextPage)
            {
                Apis.GetFineList(m_UserID, m_BodyID, m_PageNo, (getData) =>
                {
                    if (getData != null)
                    {
                        AddTimeline(getData.data.timeline);
                        m_PageNo++;
                        m_NextPage = getData.data.next_page != 0;
                    }
                    m_IsLoad = false;
                });

                m_IsLoad = true;
            }
        }

        private void AddTimeline(System.Collections.Generic.List<TimelineData.Timeline> timelines)
        {
            // Select is deferred, so each Contains rescans the current itemList, including items
            // added earlier in this loop. An id repeated within one page is therefore added only
            // once.
            var containsList = m_ContentFiller.itemList.Select(t => t.id);
            foreach (var timeline in timelines)
            {
                if (!containsList.Contains(timeline.id))
                {
                    m_ContentFiller.AddItem(timeline);
                }
            }
            m_ContentFiller.RefleshContent();
        }

        public void OnCloseClicked()
        {
            Hide();
        }
    }
}
