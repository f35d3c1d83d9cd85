/*
 * Comment form state for the post in BBS.parentId. Entering clears the text and disables Write,
 * and OnTextChanged enables Write only for text with non-blank characters. A successful write
 * returns to the comment state.
 */
using Arbor;
using Game.Network;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class BBSCommentWrite : StateBehaviour
    {
        [SerializeField]
        private BBS m_BBS = default;

        [SerializeField]
        private GameObject m_CommentWrite = default;

        [SerializeField]
        private InputField m_Text = default;

        [SerializeField]
        private Button m_WriteButton = default;

        [SerializeField]
        private Button m_CloseButton = default;

        [SerializeField]
        private StateLink m_Comment = default;

        public override void OnStateAwake()
        {
        }

        public override void OnStateBegin()
        {
            m_Text.text = string.Empty;
            m_WriteButton.interactable = false;
            m_CommentWrite.SetActive(true);
        }

        public override void OnStateEnd()
        {
            m_CommentWrite.SetActive(false);
        }

        public void OnTextChanged()
        {
            // Newlines, ASCII spaces and full-width spaces are removed only for this check; the
            // posted text keeps them.
            string str = m_Text.text.Replace("\n", string.Empty);
            str = str.Replace(" ", string.Empty);
            str = str.Replace("　", string.Empty);

            m_WriteButton.interactable = !string.IsNullOrEmpty(str);
        }

        public void OnWriteClicked()
        {
            WWWForm form = new WWWForm();
            form.AddField("user_id", m_BBS.userId);
            form.AddField("text", m_Text.text);
            // Sends the same fields as BBSBoardWrite plus the selected post's id as parent_id.
            form.AddField("parent_id", m_BBS.parentId);

            Apis.WebRequest<ResultCode>("userbbs/write.json", form,
                (result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        // The board list reloads on its next entry. Returning to the comment state
                        // runs its OnStateBegin again, which requests the thread afresh.
                        m_BBS.isBoardInit = true;
                        Hide();
                    }
                }, true, true);
        }

        public void OnCloseClicked()
        {
            Hide();
        }

        private void Hide()
        {
            stateMachine.Transition(m_Comment);
        }
    }
}
