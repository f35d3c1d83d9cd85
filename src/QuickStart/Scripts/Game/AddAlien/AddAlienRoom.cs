/*
 * Shows the screen that introduces the newly added alien and moves on when the screen is touched.
 * Awake reads the first-contact flag handed over from the previous page. Start fills the title and
 * info texts and has the room controller set up the room. OnTouchScreen builds the active alien
 * and its room index, passes the flag on to the next page and advances.
 */
using Game.Avatar.Coorde;
using Game.Page;
using Game.Room;
using Game.UI;
using GameSystem;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    //============
    //コンタクトのドキュメント
    //============

    public class AddAlienRoom : PageBehaviour
    {
        [SerializeField]
        TutorialRoomCtrl m_Scr = null;

        [SerializeField]
        Text m_Title = null;
        [SerializeField]
        Text m_Info = null;

        private bool m_isContact = false;

        private void Awake()
        {
            base.Awake();

            // Without this key the flag keeps its default of false.
            if (DontDestroyClass.ParamTable(this).ContainsKey("FIRST_CONTACT"))
            {
                m_isContact = DontDestroyClass.ParamTable<bool>(this, "FIRST_CONTACT");
            }
        }

        void Start()
        {
            string RoomAlienName = GameManager.Instance.GetAlienName();
            // The current alien name goes into the format slot of dialog text 5.
            string RoomAlienNameStr = string.Format(Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 5), RoomAlienName);
            m_Title.text = RoomAlienNameStr;
            m_Info.text = Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 6);
            m_Scr.AddAlienRoom();
        }

        public void OnTouchScreen()
        {
            CoordeModel.Instance.CreateActiveAlien(GameManager.Instance.userData.userbase.main_body_id);

            int roomid = CoordeModel.Instance.RoomId;
            RoomServerDataModel.Instance.CreateRoomIndex(roomid);

            // Writes the flag back under the same key so the next page can still read it.
            DontDestroyClass.ParamTable(this, "FIRST_CONTACT", m_isContact);

            //EasyTouchのコンポーネントを作らないためにここで
            EasyTouch.SetUICompatibily(true);

            GotoNext();
        }
    }
}
