/*
 * Shows the registered email address and lets the user register a new one, typed twice. Start puts
 * the current address into the first field's placeholder and the comment label, or a fallback text
 * when there is none. OnRegistClicked checks for empty and mismatched fields, then posts to
 * user/setemail.json. On status 0 it stores the address in GameManager's user data and shows it in
 * the label; -501 and other failures each get their own dialog.
 */
using GameSystem;
using Game.Network;
using GameSystem.Web;
using UnityEngine;
using UnityEngine.UI;
using Game.UI;
using GameSystem.Pattern;
using GameSystem.UI;

namespace Game.Page
{
    /// <summary>
    /// 機種変準備ページ
    /// </summary>
    public class EmailRegist : PageBehaviour
    {
        [SerializeField] private Text m_Comment;
        [SerializeField] private InputField m_Field;
        [SerializeField] private InputField m_Field2;

        [SerializeField] NavigationBar m_SubNavi;

        private void Start()
        {
            m_SubNavi.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, GetTitleNumber));

            UserData userdata = GameManager.Instance.userData;

            // Null and empty addresses both count as not registered.
            if (!string.IsNullOrEmpty(userdata.userbase.email))
            {
                (m_Field.placeholder as Text).text = userdata.userbase.email;
                m_Comment.text = userdata.userbase.email;
            }
            else
            {
                m_Comment.text = Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 3);
            }
        }


        public void OnRegistClicked()
        {
            if (string.IsNullOrEmpty(m_Field.text))
            {
                PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 2), null);
                return;
            }

            if (string.IsNullOrEmpty(m_Field2.text))
            {
                PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 4), null);
                return;
            }

            // An ordinal, case-sensitive comparison, so a difference only in letter case is
            // rejected.
            if (!m_Field.text.Equals(m_Field2.text))
            {
                PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 5), null);
                return;
            }

            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("email", m_Field.text);


            Apis.WebRequest<ErrorCode>("user/setemail.json", wwwForm,
                (result) =>
                {
                    // A null result ends in the last branch with message 1.
                    if (result != null && result.status == 0)
                    {
                        var user = GameManager.Instance.userData;
                        user.userbase.email = m_Field.text;
                        PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 0), () =>
                        {
                            user.userbase.email = m_Field.text;
                            // The label changes only after the dialog closes, and it reads the
                            // field text at that moment.
                            m_Comment.text = m_Field.text;
                        });

                    }
                    else if (result != null && result.status == -501)
                    {
                        // Status -501 gets its own message 6 instead of the generic failure text.
                        PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 6), null);
                    }
                    else
                    {
                        PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 1), null);
                    }
                });
        }

        public void GotoPrevPage()
        {
            // Leaves without sending anything.
            Hide();
        }
    }
}
