/*
 * Lets the player name the alien for the current body. Awake reads the first-contact flag, fills
 * in the stored name, and dresses the preview avatar from the active slot's avatar codes. Start
 * passes the flag on and shows a balloon message that depends on it. Confirming posts the name
 * with the body id, stores it locally once the server answers, and advances only on a zero status.
 * Edits are cut to 8 characters.
 */
using Game.Common;
using Game.Common.UI;
using Game.Avatar.Coorde;
using GameSystem;
using GameSystem.Pattern;
using static Game.Network.Apis;
using Game.Page;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Proto.User;

namespace Game
{
    //============
    //名前入力
    //============
    public class AddAlienName : PageBehaviour
    {
        [SerializeField]
        Balloon m_Balloon = null;

        [SerializeField]
        InputField m_NameField = null;
        [SerializeField]
        Text m_StartButton = null;

        [SerializeField]
        Avatar.AvatarCoordinator m_Coordinator = null;

        private AvatarCode[] m_AvatarCode;
        bool m_isContact = false;

        private void Awake()
        {
            base.Awake();

            if (DontDestroyClass.ParamTable(this).ContainsKey("FIRST_CONTACT"))
            {
                m_isContact = DontDestroyClass.ParamTable<bool>(this, "FIRST_CONTACT");
            }

            var gamemgr = GameManager.Instance;

            m_NameField.text = gamemgr.GetAlienName();
            m_StartButton.text = Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 1);

            var coordemdl = CoordeModel.Instance;

            // The preview uses the avatar codes of the currently active slot, so the active alien
            // must already exist.
            m_AvatarCode = coordemdl.getNowActiveSlot().avatar_code_data;

            var coorde = Avatar.CoordeData.Create(m_AvatarCode);

            m_Coordinator.AttachCoorde(coorde);
        }

        private void Start()
        {
            DontDestroyClass.ParamTable(this, "FIRST_CONTACT", m_isContact);

            // First contact and adding to an existing account show different dialog texts; both
            // get 8, the name length limit, as the format argument.
            if (m_isContact)
            {
                m_Balloon.Execute(
                    new string[]{
                        string.Format(Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 0), 8)
                    });
            }
            else
            {
                m_Balloon.Execute(
                    new string[]{
                        string.Format(Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 7), 8)
                    });
            }
        }

        public void OnNameClicked()
        {
            // A blank or whitespace-only name sends nothing.
            if (m_NameField.text.IsNullorSpace())
            {
                return;
            }

            var bodyid = CoordeModel.Instance.BodyId;

            WWWForm wwwform = new WWWForm();
            wwwform.AddField("name", m_NameField.text);
            wwwform.AddField("body_id", bodyid);
            WebRequest<ErrorCode>("body/setname.json", wwwform, (result) =>
            {
                var gamemgr = GameManager.Instance;
                // The local name is stored on any callback, before the status is checked.
                gamemgr.SetAlienName(m_NameField.text);

                if (result != null && result.status == 0)
                {
                    GotoNext();
                }
            }, exceptionWhenError: true);
            // Hidden as soon as the request is sent, before the response comes back, so the name
            // cannot be sent twice.
            m_NameField.gameObject.SetActive(false);
        }

        public void OnNameChange()
        {
            // Keeps the first 8 characters, e.g. a 10-character entry is cut to its first 8.
            if (m_NameField.text.Length > 8)
            {
                m_NameField.text = m_NameField.text.Substring(0, 8);
            }
        }
    }
}
