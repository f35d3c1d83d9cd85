/*
 * Branches on tutorial progress. It goes to m_True while the manager's Flag is still below m_Flag,
 * and to m_False once Flag has reached or passed it.
 */
namespace Game {
    using UnityEngine;

    public class TutorialNaviFlagTransition : Arbor.StateBehaviour {
        [SerializeField] private TutorialFlag m_Flag;

        [SerializeField] private Arbor.StateLink m_True;
        [SerializeField] private Arbor.StateLink m_False;

        public override void OnStateBegin () {
            if (GameSystem.Pattern.Singleton<TutorialNaviManager>.Instance.Flag < this.m_Flag) {
                this.Transition(this.m_True);
            } else {
                this.Transition(this.m_False);
            }
        }
    }
}
