/*
 * Takes an email address entered twice, checks that both fields are filled and equal, and posts it
 * to changeuuid/sendchangemail.json. Every failed check and every server result is reported in an
 * OK dialog, and only success closes the page, once its dialog is dismissed.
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
    /// 機種変構築地
    /// </summary>
    public class ModelChange : PageBehaviour
    {
        [SerializeField] private Text m_Comment;
        [SerializeField] private InputField m_Email1;
        [SerializeField] private InputField m_Email2;

        [SerializeField] NavigationBar m_SubNavi;

        private void Start()
        {
            m_SubNavi.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, GetTitleNumber));
        }

        public void Return()
        {
            Hide();
        }

        public void OnSendClicked()
        {
            // Checks run in order and stop at the first failure, so an empty first field is
            // reported even when the second is empty too.
            if (string.IsNullOrEmpty(m_Email1.text))
            {
                PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 2), null);
                return;
            }

            if (string.IsNullOrEmpty(m_Email2.text))
            {
                PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 4), null);
                return;
            }

            // Equals is an ordinal, case-sensitive comparison, so addresses that differ only in
            // letter case count as a mismatch.
            if (!m_Email1.text.Equals(m_Email2.text))
            {
                PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.RegistMail, Texts.Family.Etc, 5), null);
                return;
            }

            string url = "changeuuid/sendchangemail.json";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("email", m_Email1.text);

            // A null result falls through to message 4, as does any status other than 0 and -14.
            Apis.WebRequest<ErrorCode>(url, wwwForm,
                (result) =>
                {
                    if (result != null && result.status == 0)
                    {
                        PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.ModelChange, Texts.Family.Etc, 2), () =>
                        {
                            // Hiding waits until the user dismisses the success dialog.
                            Hide();
                        });
                    }
                    else if (result != null && result.status == -14)
                    {
                        PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.ModelChange, Texts.Family.Etc, 3), null);
                    }
                    else
                    {
                        PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.ModelChange, Texts.Family.Etc, 4), null);
                    }
                }, false);
        }

        public void GotoPrevPage()
        {
            Hide();
        }
    }
}
