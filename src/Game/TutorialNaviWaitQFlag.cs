/*
 * Polls on every late update and transitions to m_Next once any bit of m_WaitQFlag is set in the
 * manager's QFlag.
 */
namespace Game {
    using UnityEngine;

    public class TutorialNaviWaitQFlag : Arbor.StateBehaviour {
        [SerializeField] private TutorialQuestFlag m_WaitQFlag;

        [SerializeField] private Arbor.StateLink m_Next;

        public override void OnStateLateUpdate () {
            if ((GameSystem.Pattern.Singleton<TutorialNaviManager>.Instance.QFlag & this.m_WaitQFlag) != 0) {
                this.Transition(this.m_Next);
            }
        }
    }
}
