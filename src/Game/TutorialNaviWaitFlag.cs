/*
 * Polls on every late update and transitions to m_Next once the manager's Flag reaches or passes
 * m_WaitFlag.
 */
namespace Game {
    using UnityEngine;

    public class TutorialNaviWaitFlag : Arbor.StateBehaviour {
        [SerializeField] private TutorialFlag m_WaitFlag;

        [SerializeField] private Arbor.StateLink m_Next;

        public override void OnStateLateUpdate () {
            if (GameSystem.Pattern.Singleton<TutorialNaviManager>.Instance.Flag >= this.m_WaitFlag) {
                this.Transition(this.m_Next);
            }
        }
    }
}
