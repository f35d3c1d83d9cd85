/*
 * Runs the shared param's end events, found through the TutorialNaviInit on the same object.
 */
namespace Game {
    public class TutorialNaviEnd : Arbor.StateBehaviour {
        public override void OnStateBegin () {
            var param = GetComponent<TutorialNaviInit>().Param;
            param.m_EndEvents.Invoke();
        }
    }
}
