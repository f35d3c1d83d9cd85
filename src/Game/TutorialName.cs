/*
 * Builds the name-entry tutorial screen and a small Arbor state that fires a UnityEvent. Start
 * dresses the coordinator in the player's current slot avatar and waits for that to finish. It
 * then shows a balloon line and waits for it to finish, which reveals the name field. OnNameChange
 * keeps the typed name to one line of at most 8 characters. OnNameClicked posts the name and, on
 * success, stores it and shows a closing line before moving to the next scene. On failure it shows
 * the field again.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Game {
    using System.Collections;
    using Game.Common.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialName : SceneBehaviour {
        [SerializeField] private Balloon m_Balloon;
        [SerializeField] private Text    m_StartButton;
        [SerializeField] private InputField m_NameField;
        [SerializeField] private Dropdown m_Dropdown;
        [SerializeField] private Text m_DropdownText;


        [SerializeField] private Game.Avatar.AvatarCoordinator m_Coordinator;


        private petGetMast m_petGetMast;
        petGetMast.Data.Pet_mast m_NowSelectPet;




        protected override void Awake() {
            base.Awake();
            // The start button label is set here in Awake, so it is in place before Start's
            // coroutine begins.
            this.m_StartButton.text = Texts.get(Texts.Category.Tutorial, Texts.Family.UI, 1);
            this.m_NameField.gameObject.SetActive(false);
            this.m_Balloon.gameObject.SetActive(false);
        }

        private IEnumerator Start() {

            var block = false;

            var model = GameSystem.Pattern.Singleton<Game.Avatar.Coorde.CoordeModel>.Instance;
            var avatarcode = model.GetNowSlot.avatar_code_data;
            Game.Avatar.CoordeData coordeData = Game.Avatar.CoordeData.Create(avatarcode);


            Audios.PlayBgm(Audios.Bgm.TopPage);

            // 着せ替えアニメーションを再生
            this.m_Coordinator.AttachCoorde(coordeData, () => block = true);
            // The one local flag gates both waits: each callback sets it, and it is reset below
            // before the second wait.
            yield return new WaitUntil(() => block);

            block = false;

            this.m_Balloon.gameObject.SetActive(true);
            // This passes 8 as the format argument, the same number OnNameChange caps the name
            // length at.
            this.m_Balloon.Execute(Texts.format(Texts.Category.Tutorial, Texts.Family.Character, 0, new object[] { 8 }), 0.1f, () => {
                this.m_NameField.gameObject.SetActive(true);
                block = true;
            });

            yield return new WaitUntil(() => block);


        }


        


        public void OnNameClicked() {
            // Empty text, or text that IsNullorSpace flags, returns without sending any request
            // and leaves the field visible.
            if (string.IsNullOrEmpty(this.m_NameField.text) || this.m_NameField.text.IsNullorSpace()) {
                return;
            }

            var form = new WWWForm();
            form.AddField("name", this.m_NameField.text);

            Game.Network.Apis.WebRequest<ErrorCode>("user/setname.json", form, (result) => {
                // A null result and any nonzero status both count as failure, and failure only
                // shows the field again for another try.
                if (result != null && result.status == 0) {
                    GameSystem.GameManager.Instance.SetName(this.m_NameField.text);

                    this.m_Balloon.Execute(Texts.get(Texts.Category.Tutorial, Texts.Family.Character, 2), 0.1f, () => {
                        this.GotoNext(0, isAddHistory:false);
                        
                    });
                } else {
                    this.m_NameField.gameObject.SetActive(true);
                }
            });

            // The field is hidden as soon as the request is sent, so the same name can't be
            // submitted twice while waiting.
            this.m_NameField.gameObject.SetActive(false);
        }

        public void OnNameChange() {
            // The pattern removes every CR and LF, so pasted multi-line text collapses to one line
            // before the length check.
            m_NameField.text = System.Text.RegularExpressions.Regex.Replace(m_NameField.text, "[\r\n]*", string.Empty);

            // For example, "abc\r\ndefghij" first becomes "abcdefghij" (10 characters) and is then
            // cut to "abcdefgh".
            if (m_NameField.text.Length > 8) {
                m_NameField.text = m_NameField.text.Substring(0, 8);
            }
        }

        public void OnValueChanged(int result) {
            m_NowSelectPet = m_petGetMast.data.pet_mast[result];
        }
    }
}

/// <summary>
/// Runs the UnityEvent set up in the inspector each time the owning Arbor state begins.
/// </summary>
public class TutorialNaviAction : Arbor.StateBehaviour {
    [SerializeField] private UnityEvent m_Events = new UnityEvent();

    public override void OnStateBegin () {
        this.m_Events.Invoke();
    }
}
