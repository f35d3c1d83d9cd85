/*
 * A page that holds state shared by the board, comment and write states. userId is read once from
 * the page parameters under "user_id". parentId names the post whose comments are shown, and
 * isBoardInit tells the board list to reload from page 1. BoardData is the response shape for both
 * the list request and the comment-list request.
 */
using System;

using UnityEngine;

using GameSystem.Pattern;
using GameSystem.UI;
using Game.Asset;
using Game.Network;

namespace Game.Page
{
    public class BBS : PageBehaviour
    {
        public const string USER_ID = "user_id";

        public int userId { get; private set; }

        public int parentId { get; set; }

        public bool isBoardInit { get; set; }
        
        public void OnOffBoardBase(bool flag)
        {
            m_BaseBoard.SetActive(flag);
        }

        [SerializeField]
        public GameObject m_BaseBoard;

        private void Awake()
        {
            base.Awake();

            userId = ParamTable<int>(this, USER_ID);
            // -1 means no post is selected; BBSBoard sets it back to -1 each time the board state
            // begins.
            parentId = -1;
            isBoardInit = true;
        }

        public void BBSBack()
        {
            GotoBack();
        }

        public void OnCloseButton()
        {
            GotoBack();
        }

        [Serializable]
        public class BoardData : ErrorCode
        {
            [Serializable]
            public class Data
            {
                public Board[] list;
                /// <summary>
                /// Nonzero means the server has another page; BBSBoard stops paging once it reads
                /// 0.
                /// </summary>
                public byte next_page;
            }
            [Serializable]
            public class Board
            {
                public int id;
                public int user_id;
                public int write_user_id;
                public string text;
                public string regist_date;
                public string iconimage;
                public string name;
                public int lv;
                public int parent_id;
                public int child_count;
            }

            public Data data;
        }
    }
}
