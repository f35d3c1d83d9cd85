/*
 * Controls an expandable group of social buttons on the my-page screen, and opens screens through
 * the view model's GotoNext. Start records the background's width and collapses the group. After
 * that, each click toggles between the buttons' width and that recorded width. Every frame, Update
 * checks whether friend mail is new and shows the badge that matches the expanded or collapsed
 * state. The random-room action chains two web requests: one picks a random entry from the
 * returned list, the other loads that user's data, stores it with DontDestroyClass.ParamTable and
 * moves to the visit screen.
 */
using Game.Network;
using UnityEngine;

namespace Game
{
    public class MyPageKouryu : MonoBehaviour
    {
        [SerializeField]
        MyPageViewModel m_MyPage;
        [SerializeField]
        RectTransform m_Background;
        [SerializeField]
        RectTransform m_Buttons;
        [SerializeField]
        GameObject m_CloseNew;
        [SerializeField]
        GameObject m_OpenNew;


        /// <summary>
        /// The expanded state; SetButtons changes it, and Update reads it to choose a badge.
        /// </summary>
        bool m_IsActive = false;
        float m_InitialWidth;

        // Use this for initialization
        void Start()
        {
            // This must happen before SetButtons(false), which restores this width when the group
            // is collapsed.
            m_InitialWidth = m_Background.sizeDelta.x;
            SetButtons(false);
        }

        // Update is called once per frame
        void Update()
        {
            var main = Main.Instance;
            if(main != null)
            {
                // With new friend mail, the badge shown is m_OpenNew when expanded and m_CloseNew
                // when collapsed. With no new mail, both are hidden.
                if(main.CheckNewMail(MailType.Friend, -1))
                {
                    if (m_IsActive)
                    {
                        if(null !=  m_CloseNew)
                        {
                            m_CloseNew.SetActive(false);
                        }
                        if(null != m_OpenNew)
                        {
                            m_OpenNew.SetActive(true);
                        }
                    }
                    else
                    {
                        if(null != m_CloseNew)
                        {
                            m_CloseNew.SetActive(true);
                        }
                        if(null != m_OpenNew)
                        {
                            m_OpenNew.SetActive(false);
                        }
                    }
                }
                else
                {
                    if(null != m_CloseNew)
                    {
                        m_CloseNew.SetActive(false);
                    }
                    if(null != m_OpenNew)
                    {
                        m_OpenNew.SetActive(false);
                    }
                }
            }
        }

        public void OnKouryuClicked()
        {
            SetButtons(!m_IsActive);
        }

        public void OnFineListClicked()
        {
            m_MyPage.GotoNext("VisitersList");
        }
        public void OnRandomClicked()
        {
            // The lambda runs only if the response reports status 0 and has at least one entry, so
            // an empty list does nothing.
            Apis.WebRequest<TownRocket>(
                "town/getrocket.json",
                new WWWForm(),
                response =>
                {
                    if (response != null && response.status == 0 && response.data.body_list.Length > 0)
                    {
                        // ランダムでおまかせルーム
                        var index = Random.Range(0, response.data.body_list.Length);
                        // UnityEngine.Random.Range with int arguments excludes the maximum. For a
                        // list of 3 entries, the index is 0, 1 or 2.
                        var data = response.data.body_list[index];


                        GotoRandomRoom(data);
                    }
                }, true, true);
        }

        /// <summary>
        /// Asks for the chosen user's data by user_id. On status 0 it clears the "other" entry,
        /// stores the result under "otherUserData" and opens the "RelayVisit" screen.
        /// </summary>
        void GotoRandomRoom(TownRocket.Body body)
        {
            WWWForm form = new WWWForm();

            form.AddField("user_id", body.user_id);

            Apis.WebRequest<OtherUserData>(
                "user/getotherdata.json",
                form,
                (OtherUserData result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        DontDestroyClass.ParamTable(this, "other", null);
                        DontDestroyClass.ParamTable(this, "otherUserData", result);
                        m_MyPage.GotoNext("RelayVisit");
                    }
                }, true, false);
        }

        public void OnFriendListClicked()
        {
            // New friend mail is marked as read before the friend screen opens, so Update hides
            // both badges after that.
            Main.Instance.ReadNewMail(MailType.Friend);
            m_MyPage.GotoNext("Friend");
        }

        public void OnUserSearchClicked()
        {
            m_MyPage.GotoNext("UserSearch");
        }

        /// <summary>
        /// When active, the background takes the width of the button strip and the strip is shown.
        /// When inactive, the background returns to the width recorded in Start and the strip is
        /// hidden. Only x changes; the height stays the same.
        /// </summary>
        void SetButtons(bool active)
        {
            m_IsActive = active;

            Vector2 size = m_Background.sizeDelta;
            if (m_IsActive)
            {
                size.x = m_Buttons.sizeDelta.x;
            }
            else
            {
                size.x = m_InitialWidth;
            }
            m_Background.sizeDelta = size;
            m_Buttons.gameObject.SetActive(m_IsActive);
        }
    }
}
