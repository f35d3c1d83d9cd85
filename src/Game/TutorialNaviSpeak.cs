/*
 * Makes one clerk speak a line from a chosen side. It puts that clerk's coordinator into the
 * side's slot and sends any other coordinator there back to the root, hidden. It shows only that
 * side's balloon and moves to m_Next when the text has finished. The coordinators come from the
 * map that TutorialNaviInit filled, so this state must run after that setup.
 */
namespace Game {
    using System;
    using Master.Clerk;
    using UnityEngine;

    public class TutorialNaviSpeak : Arbor.StateBehaviour {
        [SerializeField] private ClerkID                   m_ID;
        [SerializeField] private TutorialNaviParam.Place   m_Place;
        [SerializeField] private Texts.Category            m_TextCategory;
        [SerializeField] private Texts.Family              m_TextFamily;
        [SerializeField] private Int32                     m_TextID;

        [SerializeField] private Arbor.StateLink           m_Next;

        private TutorialNaviParam m_Param;
        private TutorialNaviParam.NaviChara m_Chara;

        public override void OnStateBegin () {
            var isLeft = this.m_Place.Equals(TutorialNaviParam.Place.Left);

            this.m_Param = this.GetComponent<TutorialNaviInit>().Param;

            this.m_Chara = isLeft ? this.m_Param.m_Left : this.m_Param.m_Right;

            // The indexer throws if m_ID was not listed in TutorialNaviInit's m_Charas.
            var coorde = this.m_Param.coordinators[this.m_ID];
            var isAttached = false;

            // Only the first child of the slot is checked, since each slot is expected to hold at
            // most one coordinator.
            if (this.m_Chara.m_Pos.childCount > 0) {
                var oldCoorde = this.m_Chara.m_Pos.GetChild(0);

                if (oldCoorde.gameObject.Equals(coorde.gameObject) == false) {
                    oldCoorde.SetParent(this.m_Param.m_Root, false);
                    oldCoorde.gameObject.SetActive(false);
                } else {
                    // If the same clerk already stands here, it is left as is, so it isn't
                    // reparented or flipped again.
                    isAttached = true;
                }
            }

            if (isAttached == false) {
                coorde.transform.SetParent(this.m_Chara.m_Pos, false);
                coorde.transform.localPosition = Vector3.zero;

                coorde.gameObject.SetActive(true);
                // Left-side characters are flipped, which matches TutorialNaviInit's first
                // placement.
                coorde.Avatar.skeletonAnimation.Skeleton.FlipX = isLeft;
            }

            // The balloon is given this clerk's avatar before the text plays.
            this.m_Chara.m_Balloon.SetAvatar(coorde.Avatar);

            // Only the speaking side's balloon stays active, and a missing balloon on either side
            // is skipped.
            if (this.m_Param.m_Left.m_Balloon != null) {
                this.m_Param.m_Left.m_Balloon.gameObject.SetActive(isLeft);
            }
            if (this.m_Param.m_Right.m_Balloon != null) {
                this.m_Param.m_Right.m_Balloon.gameObject.SetActive(!isLeft);
            }

            this.m_Chara.m_Balloon.Execute(Texts.get(this.m_TextCategory, this.m_TextFamily, this.m_TextID), 0.1f, () => {
                this.Transition(this.m_Next);
            });
        }
    }
}
