/*
 * State for finding users by numeric id or by name. An id search opens OtherProfile for an
 * accepted match, or otherwise shows a dialog built with the entered id. A name search fills the
 * shared Friend list with the matches it keeps. While a request runs, every mode object is hidden;
 * the response then shows either the search panel or the list through SetMode.
 */
using System;
using System.Globalization;
using System.Linq;
using Arbor;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class UserSearch : StateBehaviour
    {
        /// <summary>
        /// The values double as indexes into m_ModeObjs: Search activates element 0 and List
        /// activates element 1.
        /// </summary>
        public enum Mode
        {
            Search,
            List
        }

        /// <summary>
        /// Response body: userinfo is read for an id search and userinfolist for a name search.
        /// </summary>
        [Serializable]
        public class Result : ErrorCode
        {
            public FriendListData.Friend userinfo;

            public FriendListData.Friend[] userinfolist;
        }

        [SerializeField]
        private Friend m_Friend = null;
        [SerializeField]
        private FriendItem m_Prefab = null;
        [SerializeField]
        private GameObject[] m_ModeObjs = null;
        [SerializeField]
        private InputField m_SearchID = null;
        [SerializeField]
        private InputField m_SearchName = null;

        private Mode m_Mode = Mode.Search;

        /// <summary>
        /// Pending request, cancelled and cleared when the state ends.
        /// </summary>
        private Coroutine m_Web;

        /// <summary>
        /// Unity's InputField drops a character when validation returns '\0', so the id field takes
        /// decimal digits only.
        /// </summary>
        private char ValidateDigit(string text, int charIndex, char addedChar)
        {
            if (char.GetUnicodeCategory(addedChar) != UnicodeCategory.DecimalDigitNumber)
                return '\0';

            return addedChar;
        }

        public override void OnStateAwake()
        {
            m_SearchID.onValidateInput += ValidateDigit;
        }

        public override void OnStateBegin()
        {
            // The shared list gets no endpoint here; its entries come from AddFriends after a name
            // search.
            m_Friend.SetFriendMode(string.Empty, m_Prefab);
            SetMode(Mode.Search);
        }

        public override void OnStateEnd()
        {
            SetMode(Mode.List);
            // Cancels a pending request, if there is one, and forgets it.
            Network.Apis.CancelRequest(m_Web);
            m_Web = null;
        }

        public void OnSearchIDClicked()
        {
            if (string.IsNullOrEmpty(m_SearchID.text))
                return;

            // Hides every mode object until the response arrives.
            foreach (var obj in m_ModeObjs)
                obj.SetActive(false);

            var param = new WWWForm();
            param.AddField("user_id", m_SearchID.text);

            m_Web = Network.Apis.WebRequest<Result>("user/idsearch.json",
              param, (result) =>
              {
                  if (result != null && result.status == 0)
                  {
                      // A match opens its profile only when the id is nonzero, is not the player's
                      // own and is at least 10000; for example, 9999 shows the dialog instead.
                      if (result.userinfo.user_id != 0 &&
                        result.userinfo.user_id != GameSystem.GameManager.Instance.userData.userbase.user_id &&
                        result.userinfo.user_id >= 10000)
                      {
                          // Stores the id under user_id before moving on to OtherProfile.
                          DontDestroyClass.ParamTable(this, "user_id", (object)result.userinfo.user_id);
                          m_Friend.GotoNext("OtherProfile", false);
                      }
                      else
                      {
                          GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.UI.PopupManager>.Instance.OpenOKDialogBox(
                            Texts.format(Texts.Category.Friend, Texts.Family.Dialog, 10, m_SearchID.text));
                      }
                  }
                  // Runs for every response, including a null or failed one, so the search panel
                  // always comes back.
                  m_Web = null;
                  SetMode(Mode.Search);
              }, isDisableScreen: true, isEnableFacilityCache: false);
        }

        public void OnSeachNameClicked()
        {
            if (string.IsNullOrEmpty(m_SearchName.text))
                return;

            foreach (var obj in m_ModeObjs)
                obj.SetActive(false);

            var param = new WWWForm();
            param.AddField("name", m_SearchName.text);

            m_Web = Network.Apis.WebRequest<Result>("user/namesearch.json",
              param, (result) =>
              {
                  if (result != null && result.status == 0)
                  {
                      // A missing list only refreshes the current content; otherwise entries below
                      // id 10000 and the player's own entry are dropped before the rest are added.
                      if (result.userinfolist == null)
                        m_Friend.contentFiller.RefleshContent();
                      else
                        m_Friend.AddFriends(result.userinfolist.Where(u => u.user_id >= 10000 && u.user_id != GameSystem.GameManager.Instance.userData.userbase.user_id).ToArray());
                      SetMode(Mode.List);
                  }
                  else
                      SetMode(Mode.Search);
              }, isDisableScreen: true, isEnableFacilityCache: false);

            // The name field is cleared as soon as the request is sent, not when the response
            // returns.
            m_SearchName.text = string.Empty;
        }

        private void SetMode(Mode mode)
        {
            m_Mode = mode;
            // Only the object at the mode's index stays active.
            for (var i = 0; i < m_ModeObjs.Length; i++)
                m_ModeObjs[i].SetActive(i == (int)m_Mode);
        }
    }
}
