/*
 * Comment thread state. On entry it empties the scroll content and requests the comments for
 * BBS.parentId. It then builds one row for the parent post followed by one row per comment,
 * creating them off-screen in a coroutine and attaching them to the content a frame later.
 * Deleting the parent post flags the board for reload and returns to the board state. Deleting a
 * comment destroys only its row, and a report posts the row's id with the logged-in user as
 * reporter.
 */
using System.Collections;
using System.Linq;
using GameSystem;
using GameSystem.Pattern;
using Arbor;
using GameSystem.UI;
using Game.Network;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class BBSComment : StateBehaviour
    {
        [SerializeField]
        private BBS m_BBS = default;

        [SerializeField]
        private GameObject m_Comment = default;

        [SerializeField]
        private ScrollRect m_Scroll = default;

        [SerializeField]
        private BBSItem m_BoardItem = default;

        [SerializeField]
        private BBSItem m_CommentItem = default;

        [SerializeField]
        private Button m_CloseButton = default;
        
        [SerializeField]
        private StateLink m_Board = default;
        
        public override void OnStateAwake()
        {
        }

        public override void OnStateBegin()
        {
            // Rows from the previous thread are removed before the new request is sent.
            var children = m_Scroll.content.GetChildren(true);
            for (int i = 0; i < children.Length; i++)
            {
                UnityEngine.Object.DestroyImmediate(children[i]);
            }

            WWWForm form = new WWWForm();
            form.AddField("parent_id", m_BBS.parentId);

            Apis.WebRequest<BBS.BoardData>("userbbs/commentlist.json", form,
                (result) =>
                {
                    // On a null response or a nonzero status the content stays empty.
                    if (result != null && result.status == 0)
                    {
                        // 先にオブジェクトだけ作成して画面外に移動
                        StartCoroutine(LoadComment(result.data.list));
                    }
                }, true, true);

            m_Comment.SetActive(true);
        }

        /// <summary>
        /// Fills an array of list.Length rows: slot 0 holds the post whose id equals parentId, and
        /// the rest follow in response order. With 4 entries including the parent, the parent goes
        /// to slot 0 and the three comments to slots 1 to 3.
        /// </summary>
        private IEnumerator LoadComment(BBS.BoardData.Board[] list)
        {
            BBSItem[] commentList = new BBSItem[list.Length];

            var board = list.FirstOrDefault(i => i.id == m_BBS.parentId);

            {
                var inst = Instantiate(m_BoardItem);
                inst.gameObject.SetActive(true);
                inst.transform.localPosition = new Vector3(0, -10000, 0);
                inst.Setup(board);
                // The parent row's Button component is disabled; comment rows keep theirs.
                inst.GetComponent<Button>().enabled = false;
                commentList[0] = inst;
            }

            int cnt = 1;
            foreach (var item in list)
            {
                if (item.id == m_BBS.parentId)
                    continue;

                var inst = Instantiate(m_CommentItem);
                inst.gameObject.SetActive(true);
                inst.transform.localPosition = new Vector3(0, -10000, 0);
                inst.Setup(item);
                commentList[cnt] = inst;
                cnt++;
            }

            // Waits one frame after every row is created and set up before attaching them to the
            // scroll content.
            yield return null;

            foreach (var item in commentList)
            {
                item.gameObject.SetActive(true);
                // Rows are appended in array order, so the parent post comes first in the content.
                item.transform.SetParent(m_Scroll.content.transform);
                item.transform.localScale = Vector3.one;
            }
        }

        public override void OnStateEnd()
        {
            m_Comment.SetActive(false);
        }

        public void OnBoardClicked(GameObject obj)
        {
            var item = obj.GetComponent<BBSItem>();
            // The selected post becomes the thread that OnStateBegin requests.
            m_BBS.parentId = item.data.id;

            stateMachine.Transition(state);
        }

        public void OnDeleteClicked(GameObject obj)
        {
            if (stateMachine.currentState != state)
                return;

            var item = obj.GetComponent<BBSItem>();

            // Dialog text 0 is shown for the parent post and text 1 for a comment.
            PopupManager.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.BBS, Texts.Family.Dialog, (item.data.id == m_BBS.parentId) ? 0 : 1), () =>
            {
                WWWForm form = new WWWForm();
                form.AddField("id", item.data.id);

                Apis.WebRequest<ResultCode>("userbbs/delete.json", form, (result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        // Deleting the parent ends the thread: the board reloads on its next
                        // entry, and this state returns to it.
                        if (item.data.id == m_BBS.parentId)
                        {
                            m_BBS.isBoardInit = true;
                            Hide();
                        }
                        else
                        {
                            // Only the deleted comment's row is destroyed; the other rows stay.
                            DestroyImmediate(obj);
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

        public void OnCloseClicked()
        {
            Hide();
        }

        /// <summary>
        /// Leaves the board base panel alone; BBSBoard.OnStateBegin shows it itself.
        /// </summary>
        private void Hide()
        {
            stateMachine.Transition(m_Board);
        }
    }
}
