/*
 * Page that shows one mail's text: Awake takes the mail passed under DATA in the parameter table,
 * and Start, which runs after it, puts the text on screen.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class PostDetail : PageBehaviour
    {
        public const string DATA = "data";

        [SerializeField]
        private Text m_Text = default;

        private MailboxData.Mail m_Data;

        private void Awake()
        {
            base.Awake();

            m_Data = DontDestroyClass.ParamTable<MailboxData.Mail>(this, DATA);
        }

        private void Start()
        {
            this.m_Text.text = m_Data.text;
        }
    }
}
