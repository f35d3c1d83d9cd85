/*
 * Hosts one tutorial navi prefab and picks the scene that follows it. Awake reads BODY_ID and
 * FIRST_CONTACT from the param table and loads the prefab named after the current state. It then
 * gives that prefab's TutorialNaviInit the TutorialNaviParam on this object. OnEnd passes BODY_ID
 * on and chooses the next state.
 */
using System;

namespace Game
{
    public class TutorialNavi3 : SceneBehaviour
    {
        /// <summary>
        /// A value of -1 means no BODY_ID was passed in, and OnEnd then doesn't forward it.
        /// </summary>
        private Int32 m_BodyID = -1;
        private Boolean m_isContact = false;

        protected override void Awake()
        {
            base.Awake();
            
            if (this.ParamTable().ContainsKey("BODY_ID"))
            {
                this.m_BodyID = this.ParamTable<Int32>("BODY_ID");
            }

            if (this.ParamTable().ContainsKey("FIRST_CONTACT"))
            {
                this.m_isContact = this.ParamTable<Boolean>("FIRST_CONTACT");
            }


            var stateName = this.scene.state.name;

            // For example, a state named "Navi3" loads "Prefab/Tutorial/Navi3" from Resources.
            var prefab = UnityEngine.Resources.Load(string.Format("Prefab/Tutorial/{0}", stateName)) as UnityEngine.GameObject;

            var obj = Instantiate(prefab, this.transform);
            var init = obj.GetComponent<TutorialNaviInit>();

            // TutorialNaviInit reads Param in its OnStateBegin, so this call links the prefab to
            // the shared param on this scene object.
            init.SetParam(this.GetComponent<TutorialNaviParam>());

            if (Main.Instance != null) {
                Main.Instance.BottomScreenOutCheck(true);
            }

        }

        public void OnEnd()
        {
            if (this.m_BodyID != -1)
            {
                this.ParamTable("BODY_ID", m_BodyID);

            }

            // With several next states, the choice is by name based on FIRST_CONTACT. With one,
            // the choice is by index 0.
            if (scene.nextStates.Length > 1)
            {
                if ( m_isContact )
                {
                    this.GotoNext("MyPage", isAddHistory: false);
                }
                else
                {
                    this.GotoNext("Main", isAddHistory: false);
                }
            }
            else
            {
                this.GotoNext(0,isAddHistory: false);

            }
        }
    }
}
