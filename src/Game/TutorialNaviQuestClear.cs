/*
 * Shows a quest-clear popup for the saved tutorial quest while progress Flag is at or below
 * m_Flag. After the popup closes, the quest list is refreshed before moving on. If the flag has
 * passed m_Flag or the quest isn't found, it goes straight to m_Next.
 */
namespace Game {
    using UnityEngine;

    public class TutorialNaviQuestClear : Arbor.StateBehaviour {
        [SerializeField] private TutorialFlag m_Flag;

        [SerializeField] private Arbor.StateLink m_Next;

        public override void OnStateBegin () {
            if (GameSystem.Pattern.Singleton<TutorialNaviManager>.Instance.Flag <= this.m_Flag) {
                var save = GameSystem.GameManager.Instance.saveData.tutorial_quest;
                var quest = GameSystem.Pattern.Singleton<QuestListManager>.Instance.Find(save.id);

                if (quest != null) {
                    var o = Instantiate(Resources.Load("Prefab/QuestClear")) as GameObject;
                    var compo = o.GetComponent<QuestClear>();
                    compo.Initialize(quest, CloseEnd);
                } else {
                    this.Transition(this.m_Next);
                }
            } else {
                this.Transition(this.m_Next);
            }
        }

        /// <summary>
        /// QuestClear calls this when it closes. The transition waits until the quest list request
        /// answers.
        /// </summary>
        private void CloseEnd () {
            GameSystem.Pattern.Singleton<QuestListManager>.Instance.Request((questList) => {
                this.Transition(this.m_Next);
            });
        }
    }
}
