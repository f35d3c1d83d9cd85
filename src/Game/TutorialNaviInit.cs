/*
 * Sets up the speaking characters for a navi sequence. OnStateBegin clones the param's m_Sotai
 * coordinator once for each listed clerk under m_Root, records each clone in the shared
 * dictionary, and hides both balloons. The Initialize coroutine then loads each clone's look one
 * at a time behind the loading screen. It puts the first left and right characters in place and
 * moves to m_Next. Later states such as TutorialNaviSpeak look these coordinators up by clerk id.
 */
namespace Game {
    using System.Collections;
    using UnityEngine;

    public class TutorialNaviInit : Arbor.StateBehaviour {
        public TutorialNaviParam Param;

        [SerializeField] private Master.Clerk.ClerkID[] m_Charas;
        [SerializeField] private Master.Clerk.ClerkID m_FirstLeft;
        [SerializeField] private Master.Clerk.ClerkID m_FirstRight;

        [SerializeField] private Arbor.StateLink m_Next;

        public void SetParam (TutorialNaviParam param) {
            this.Param = param;
        }

        public override void OnStateBegin () {
            foreach (var clerk in this.m_Charas) {
                var coorde = Instantiate(this.Param.m_Sotai, this.Param.m_Root);
                coorde.gameObject.SetActive(false);
                // Dictionary.Add throws on a duplicate key, so each clerk may appear only once in
                // m_Charas. Running this state twice on the same param would also throw.
                Param.coordinators.Add(clerk, coorde);
            }

            if (this.Param.m_Left.m_Balloon != null) {
                this.Param.m_Left.m_Balloon.gameObject.SetActive(false);
            }
            if (this.Param.m_Right.m_Balloon != null) {
                this.Param.m_Right.m_Balloon.gameObject.SetActive(false);
            }

            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize () {
            GameSystem.UI.Loading.StartLoading();

            bool isLoaded = false;

            foreach (var pair in Param.coordinators) {
                // The clone is parked far off screen at x = 10000 while its look is attached.
                pair.Value.transform.position = new Vector3(10000, 0, 0);

                LoadChara(pair.Key, pair.Value, () => {
                    isLoaded = true;
                });

                // Each load finishes before the next starts, since the single isLoaded flag is
                // shared and is reset below.
                yield return new WaitWhile(() => !isLoaded);

                // Every loaded clone ends up hidden here. Only the first left and right picks are
                // shown again below.
                pair.Value.gameObject.SetActive(false);

                isLoaded = false;
            }

            // GM works as "no character": here it leaves the slot empty, and in LoadChara it skips
            // loading.
            if (this.m_FirstLeft != Master.Clerk.ClerkID.GM) {
                // The indexer throws if m_FirstLeft is not in m_Charas, so each first pick must
                // also be listed there.
                var coorde = this.Param.coordinators[this.m_FirstLeft];
                coorde.transform.SetParent(this.Param.m_Left.m_Pos, false);
                coorde.transform.localPosition = Vector3.zero;
                coorde.gameObject.SetActive(true);
                // The left slot is flipped and the right slot isn't, the same rule
                // TutorialNaviSpeak uses.
                coorde.Avatar.skeletonAnimation.Skeleton.FlipX = true;
            }
            if (this.m_FirstRight != Master.Clerk.ClerkID.GM) {
                var coorde = this.Param.coordinators[this.m_FirstRight];
                coorde.transform.SetParent(this.Param.m_Right.m_Pos, false);
                coorde.transform.localPosition = Vector3.zero;
                coorde.gameObject.SetActive(true);
                coorde.Avatar.skeletonAnimation.Skeleton.FlipX = false;
            }

            GameSystem.UI.Loading.EndLoading();

            // A stateID of 0 is treated as no link, so the state then stays here once loading
            // ends.
            if (this.m_Next.stateID != 0) {
                this.Transition(this.m_Next);
            }
        }

        private void LoadChara (Master.Clerk.ClerkID id, Avatar.AvatarCoordinator coorde, System.Action end) {
            // The 宇宙人 id takes the player's current slot avatar, while other clerks take their
            // avatar code from ClerkList.
            if (id == Master.Clerk.ClerkID.宇宙人) {
                coorde.AttachCoorde(Avatar.CoordeData.Create(GameSystem.Pattern.Singleton<Avatar.Coorde.CoordeModel>.Instance.GetNowSlot.avatar_code_data), end);
                return;
            }

            if (id != Master.Clerk.ClerkID.GM) {
                coorde.AttachCoorde(Avatar.CoordeData.Create(GameSystem.Pattern.Singleton<Master.Clerk.ClerkList>.Instance[id].avatar_code_data), end);
                return;
            }

            // For GM, the completion callback runs at once, so the coroutine's wait ends without
            // any load.
            end();
        }
    }
}
