using GameSystem;
using Game.Network;
using GameSystem.Pattern;
using GameSystem.Web;
using GameSystem.UI;

using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    /// <summary>
    /// Sends a one-time code from the input text to option/changeuuid.json. On status 0, the
    /// returned uuid replaces both uuid fields of the save data, the data is written, and the page
    /// hides after the OK dialog. Empty input or any other status shows an error dialog and leaves
    /// the page open.
    /// </summary>
    public class ModelChangeStart : PageBehaviour
    {
        [SerializeField]
        private Text m_InputNumber;
        [SerializeField]
        private Game.UI.NavigationBar m_SubNavigationBar;

        protected void Awake()
        {
            base.Awake();
            // Turns on the back button of the sub navigation bar when the page wakes.
            m_SubNavigationBar.isEnableBackButton = true;
        }
        private void Start()
        {

        }

        private void Update()
        {

        }

        protected override void ShowComplete()
        {
            base.ShowComplete();
        }

        private void OnCloseButtonClicked()
        {
            Hide();
        }

        protected override void Hide()
        {
            // Hide goes straight to HideComplete instead of running the base Hide.
            this.HideComplete();
        }

        /// <summary>
        /// 機種変コードを送信する
        /// </summary>
        public void SendChange()
        {
            if(!String.IsNullOrEmpty(m_InputNumber.text))
            {
                var gamemgr = GameManager.Instance;
                WWWForm form = new WWWForm();
                form.AddField("onetime_password", m_InputNumber.text);
                Apis.WebRequest<ChangeCode>("option/changeuuid.json", form, (ChangeCode data) =>
                {
                    if (data.status == 0)
                    {
                        PopupManager.Instance.OpenOKDialogBox("機種変成功しました。", () =>
                        {
                            // The save data changes only after the user confirms the success
                            // dialog. uuid and Regular_uuid get the same value, and WriteSaveData
                            // then persists both.
                            gamemgr.saveData.uuid = data.uuid;
                            gamemgr.saveData.Regular_uuid = data.uuid;
                            gamemgr.WriteSaveData();
                            Hide();
                        });

                    }

                    else
                    {

                        PopupManager.Instance.OpenOKDialogBox("機種変失敗しました。正しい番号を入力してください", () =>
                        {
                        });
                    }
                }, false, false);
            }
            else
            {
                PopupManager.Instance.OpenOKDialogBox("正しい番号を入力してください", () =>
                {
                });
            }
        }

        [Serializable]
        public class ChangeCode : ErrorCode
        {
            /// <summary>
            /// Adds the uuid returned by the server to ErrorCode's fields, whose status is checked
            /// in SendChange.
            /// </summary>
            public string uuid;
        }
    }
}
