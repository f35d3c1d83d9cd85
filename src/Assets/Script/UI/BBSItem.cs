/*
 * List row for one board post or comment. Setup stores the Board data and fills the name, date,
 * text and optional comment count. It also sets whether delete or report can be used and loads the
 * writer's avatar icon.
 */
using Game.Asset;
using GameSystem;
using GameSystem.Pattern;
using GameSystem.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Page
{
    public class BBSItem : GameSystem.UI.ListContentItem<BBS.BoardData.Board>
    {
        [SerializeField]
        private RawImage m_Icon = default;

        [SerializeField]
        private Text m_UserName = default;

        [SerializeField]
        private Text m_Time = default;

        [SerializeField]
        private Text m_Text = default;

        [SerializeField]
        private Text m_CommentNum = default;

        [SerializeField]
        private Button m_DeleteButton = default;

        [SerializeField]
        private Button m_ReportButton = default;

        private BBS.BoardData.Board m_Data;

        public BBS.BoardData.Board data { get { return m_Data; } }
          

        public override void Setup(BBS.BoardData.Board obj)
        {
            
            var userData = GameManager.Instance.userData.userbase;
            m_Data = obj;

            m_UserName.text = m_Data.name;
            m_Time.text = m_Data.regist_date;
            m_Text.text = m_Data.text;
            // Rows that have no comment-count text skip it.
            if(m_CommentNum != null)
                 m_CommentNum.text = Texts.format(Texts.Category.BBS, Texts.Family.UI, 0, m_Data.child_count);

            // Compares write_user_id, not the board owner's user_id: only the writer may delete,
            // and everyone else may only report.
            if (m_Data.write_user_id == userData.user_id)
            {
                m_DeleteButton.interactable = true;
                m_ReportButton.interactable = false;
            }
            else
            {
                m_DeleteButton.interactable = false;
                m_ReportButton.interactable = true;
            }
            // The first Setup records the row's current icon texture as its default. Later Setup
            // calls restore that default before requesting the new avatar, so the icon does not
            // keep the previous post's image.
            if (m_DefaultTex == null)
            {
                m_DefaultTex = m_Icon.texture;
            }
            else
            {
                m_Icon.texture = m_DefaultTex;
            }

            Singleton<IconLoader>.Instance.LoadAvatarIcon(m_Icon, m_Data.iconimage);
        }

        private Texture m_DefaultTex;
    }
}
