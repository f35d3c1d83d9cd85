/*
 * Board list state for the BBS page's userId. On entry it may load posts into a scrolling filler,
 * and the filler's GetItem callback fetches further pages once the last loaded row is reached.
 * BBS.isBoardInit, which the write and comment states set, decides whether entering starts over
 * from page 1. OnDeleteClicked and OnReportClicked take a clicked row, ask for confirmation, then
 * post to the server.
 */
using GameSystem;
using GameSystem.Pattern;
using GameSystem.UI;
using Game.Asset;
using Arbor;
using Game.Network;
using UnityEngine.UI;
using UnityEngine;
using LitJson;
using System.Linq;

namespace Game.Page
{
    [RequireComponent(typeof(BBSBoardFiller))]
    public class BBSBoard : StateBehaviour
    {
        [SerializeField]
        private BBS m_BBS = default;

        [SerializeField]
        private GameObject m_Board = default;

        private BBSBoardFiller m_Filler = default;

        /// <summary>
        /// Next page number to request; set to 1 on reload and raised by one after each non-null
        /// response.
        /// </summary>
        private int m_PageNo = 0;
        private bool m_NextPage = false;

        /// <summary>
        /// True while a list request is pending, so repeated GetItem calls do not start overlapping
        /// requests.
        /// </summary>
        private bool m_IsLoad = false;
        private void Awake()
        {
            m_Filler = GetComponent<BBSBoardFiller>();
            m_Filler.m_GetListItemDelegate += GetItem;
            
        }
        public override void OnStateAwake()
        {
        }

        public override void OnStateBegin()
        { 
           // Reloads only on first entry or after a write or a thread delete; otherwise the rows
           // already loaded are kept.
           if(m_BBS.isBoardInit == true)
            {
                m_PageNo = 1;
                m_NextPage = true;
                m_IsLoad = false;
                m_Filler.Clear();
                m_Filler.RefleshContent();
                // The filler was just cleared, so its count is 0 and index 0 passes the end test
                // (0 >= -1), which requests page 1.
                GetItem(0);

                m_BBS.isBoardInit = false;
            }

            m_BBS.parentId = -1;
            m_BBS.OnOffBoardBase(true);
        }

        public override void OnStateEnd()
        {
            m_BBS.OnOffBoardBase(false);
        }

        public void OnDeleteClicked(GameObject obj)
        {
            // Clicks are ignored unless this board state is the active one.
            if (stateMachine.currentState != state)
                return;

            var item = obj.GetComponent<BBSItem>();


            PopupManager.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.BBS, Texts.Family.Dialog, 0), () =>
            {
                WWWForm form = new WWWForm();
                form.AddField("id", item.data.id);

                Apis.WebRequest<ResultCode>("userbbs/delete.json", form, (result) =>
                {
                    if (result != null)
                    {
                        // The row is removed locally only when the server returns status 0; on
                        // failure the list is left unchanged.
                        if (result.status == 0)
                        {
                            m_Filler.RemoveItem(item.data);
                            m_Filler.RefleshContent();
                        }
                    }
                }, true, true);
            }, () => { });
        }

        public void OnReportClicked(GameObject obj)
        {
            if (stateMachine.currentState != state)
                return;

            var item = obj.GetComponent<BBSItem>();


            PopupManager.Instance.OpenYesNoDialogBox(Texts.format(Texts.Category.BBS, Texts.Family.Dialog, 2, item.data.name), () =>
            {
                WWWForm form = new WWWForm();
                // The reporter is the logged-in user, and report_id is the reported post's id.
                form.AddField("report_user_id", GameManager.Instance.userData.userbase.user_id);
                form.AddField("kind", 2);
                form.AddField("report_id", item.data.id);

                Apis.WebRequest<ReportData>("violationreport/report.json", form,
                    (result) =>
                    {
                        if (result != null && result.status == 0)
                            PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Common, Texts.Family.Etc, 1), null);
                        else
                            PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Common, Texts.Family.Etc, 2), null);
                    }, true, true);
            }, () => { });
        }

        private void GetItem(int index)
        {
           
       
            if (m_IsLoad == true)
                return;

            // Fetches only when the requested row is the last loaded one or beyond and more pages
            // exist. With 20 rows loaded, index 19 fetches page m_PageNo while index 18 does
            // nothing.
            if (index >= m_Filler.GetItemCount() - 1 && m_NextPage)
            {
                WWWForm form = new WWWForm();
                form.AddField("page", m_PageNo);
                form.AddField("bbs_user_id", m_BBS.userId);

                Apis.WebRequest<BBS.BoardData>("userbbs/list.json",
                    form,
                    (result) =>
                    {
                        if (result != null)
                        {
                            for (int j = 0; j < result.data.list.Length; j++)
                            {
                                var board = result.data.list[j];
                                // Skips posts already present by id, so a post returned again on a
                                // later page is not added twice.
                                var onlyCheck = m_Filler.itemList.FirstOrDefault(i => i.id == board.id);

                                if (onlyCheck == null)
                                {
                                    m_Filler.AddItem(board);
                                }
                            }
                            m_Filler.RefleshContent();
                            m_PageNo++;
                            m_NextPage = result.data.next_page != 0;
                        }
                        // Cleared even when result is null, so the next GetItem call can retry the
                        // same page.
                        m_IsLoad = false;
                    }, true, false);

                m_IsLoad = true;
            }
        }

        private void Hide()
        {
            m_BBS.BBSBack();
        }
    }

    /// <summary>
    /// Filler binding BBSItem rows to Board data, in the form RequireComponent needs.
    /// </summary>
    public class BBSBoardFiller : ListContentFiller<BBSItem, BBS.BoardData.Board> {
        private void Awake()
        {
            base.Awake();
        }
    }
}
