using UnityEngine;
using UnityEngine.UI;

using Game.UI;

namespace Game.Page
{
    //ゲーム起動日時申告ページ
    public class GamedateProcedure : PageBehaviour
    {
        [SerializeField] private NavigationBar m_SubNavi;

        // Use this for initialization
        private void Start()
        {
            // The title text is looked up by this page's title number.
            m_SubNavi.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, GetTitleNumber));
        }

        // Update is called once per frame
        private void Update()
        {

        }

        public void GotoPrevPage()
        {
            // The back action only hides this page.
            Hide();
        }
    }
}
