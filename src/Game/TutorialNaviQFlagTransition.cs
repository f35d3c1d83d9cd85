/*
 * Takes m_True when none of m_QFlag's bits are set in the manager's QFlag. If m_QFlag has several
 * bits, any one of them being set sends it to m_False.
 */
namespace Game {
    using UnityEngine;

    public class TutorialNaviQFlagTransition : Arbor.StateBehaviour {
        [SerializeField] private TutorialQuestFlag m_QFlag;

        [SerializeField] private Arbor.StateLink m_True;
        [SerializeField] private Arbor.StateLink m_False;

        public override void OnStateBegin () {
            if ((GameSystem.Pattern.Singleton<TutorialNaviManager>.Instance.QFlag & this.m_QFlag) == 0) {
                this.Transition(this.m_True);
            } else {
                this.Transition(this.m_False);
            }
        }
    }
}
