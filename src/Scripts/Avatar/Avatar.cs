/*
 * Drives a Spine-animated avatar. It plays and queues animations on fixed tracks, keeps the
 * horizontal flip across animation changes and swaps stay/walk for umbrella variants. It also
 * recolours skin, ears, hair and named slots. Start loads AvatarColorSettings at once, then after
 * a second and a frame fetches the SortingGroup, hooks the animation start event and copies the
 * skin palette; until then sortingOrder reads 0. When a Motion-track animation whose name begins
 * with a number starts, the random blink loop stops; any other Motion-track name starts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Network;
using GameSystem;
using GameSystem.Pattern;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;

namespace Game.Avatar
{

    public class Avatar : MonoBehaviour
    {
        public enum AnimationTrack
        {
            Normal = 0,
            Motion = 1,
            Blink = 2,
            Talk = 3,
            /// <summary>
            /// StepTalk is an alias of Talk, so both drive track 3.
            /// </summary>
            StepTalk = Talk,
            Robot = 4,
            /// <summary>
            /// Hair colour is applied by playing a palette animation on this track.
            /// </summary>
            Hair = 10,
        }

        [Serializable]
        public class AnimationName
        {
            [SpineAnimation(dataField = "skeletonAnimation")]
            public string animationName;
        }

        public SkeletonAnimation skeletonAnimation = default;

        [SpineAnimation( dataField:"skeletonAnimation")]
        public string blinkName = default;

        public Dictionary<string, SkeletonAnimation> followerItemDict = new Dictionary<string, SkeletonAnimation>();

        public List<Color> m_SkinColor = new List<Color>();

        /// <summary>
        /// A value of -1 means no skin colour has been chosen yet. An ear number of -1 makes
        /// ChangeEarColor fall back to the skin number.
        /// </summary>
        public int m_SkinColorNumber = -1;
        public int m_EarColorNumber = -1;
        /// <summary>
        /// ChangeHairColor indexes this list, and each entry names an animation for the Hair track.
        /// </summary>
        public List<AnimationName> colorPelette = default;

        public bool m_ChangeAnimation = false;
        public bool m_umbrellaflag;
        /// <summary>
        /// Base animation names that have an umbrella variant, formed by appending _kasa.
        /// </summary>
        private string[] Umbrella_change_motions = new string[] { "stay", "walk" };

        private SortingGroup m_Sort;

        public bool m_UmbrellaFlag
        {
            get { return m_umbrellaflag; }
            // Setting the flag immediately restarts track 0, switching stay or walk to or from its
            // _kasa variant.
            set { m_umbrellaflag = value; UmbrellaRestartTrackMotion(value); }
        }

        public int sortingOrder
        {
            get
            {
                if (null != m_Sort)
                {
                    return m_Sort.sortingOrder;
                }
                return 0;
            }
            set
            {
                if (null != m_Sort)
                {
                    m_Sort.sortingOrder = value;
                }
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {

            // アバターの初期化（この時点では同期とれていない）
            skeletonAnimation.Initialize(true);
        }

        /// <summary>
        /// アバターイベント時の処理
        /// </summary>
        private Coroutine blinkCorutine;

        private AvatarColorSettings settings;
        private IEnumerator Start()
        {
            settings = Resources.Load<AvatarColorSettings>("Avatar/AvatarColorSettings");

            // StartAnimation is not subscribed until after this wait, so animations started
            // earlier do not toggle blinking.
            yield return new WaitForSeconds(1);

            yield return new WaitForEndOfFrame();

            m_Sort = GetComponent<SortingGroup>();

            skeletonAnimation.state.Start += StartAnimation;

            // An empty palette in the asset keeps whatever m_SkinColor was set on the component.
            if (0 != settings.m_SkinColor.Count)
            {
                m_SkinColor.Clear();
                foreach (var color in settings.m_SkinColor)
                {
                    m_SkinColor.Add(color);
                }
            }

            yield return null;
        }
        

        private void OnDestroy()
        {
            skeletonAnimation = null;
        }

        /// <summary>
        /// アニメーション開始処理
        /// </summary>
        /// <param name="entry"></param>
        private void StartAnimation(TrackEntry entry)
        {
            // Start events arriving while the component is inactive or disabled are ignored, so
            // blinking is left as it is.
            if (!isActiveAndEnabled)
            {
                return;
            }

            // 表情の時
            if (entry.trackIndex == (int)AnimationTrack.Motion)
            {
                string[] array = entry.animation.Name.Split('_');
                // Motion names such as 31_mission_comp3_lvUp start with a number and stop
                // blinking, while names such as stay start it again.
                int i;

                // 表情は動作が入っていなかったら　存在していない
                if (int.TryParse(array[0], out i))
                {
                    StopBlink();
                }
                else
                {
                    StartBlink();
                }
            }
        }
        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="trackIndex"></param>
        /// <param name="animationName"></param>
        /// <param name="loop"></param>
        public Avatar Play(AnimationTrack trackIndex, string animationName, bool loop)
        {
            //アニメーションが再生されたら、左右の変更は編集も保存されるようにする。
            bool flip = skeletonAnimation.Skeleton.FlipX;
            // If SetAnimation throws, for example on an unknown name, the exception is ignored.
            // The FlipX captured above is restored in every case, so the avatar keeps facing the
            // same way.
            try
            {
                skeletonAnimation.state.SetAnimation((int)trackIndex, animationName, loop);
            }
            catch (Exception)
            {

            }
             skeletonAnimation.Skeleton.FlipX = flip;
            return this;
        }
        public Avatar NewPlay(AnimationTrack trackIndex, string animationName, bool loop)
        {
            bool flip = skeletonAnimation.Skeleton.FlipX;
            // With the umbrella flag on, stay becomes stay_kasa and walk becomes walk_kasa.
            if (0 <= Array.IndexOf<string>(Umbrella_change_motions, animationName))
            // 傘持ち用モーションの時
            {
                // 傘持ちフラグがオンの時
                if (m_UmbrellaFlag) { animationName = animationName + "_kasa"; }
            }
            TrackEntry entry = skeletonAnimation.state.GetCurrent((int)trackIndex);
            // Unlike Play, this call sets the animation only when the track is empty or playing
            // another name. Repeating the call does not restart a running loop.
            if (entry == null || entry.animation.name != animationName)
            // 前のアニメーションが指定したアニメーションでない時是正
            {
                try
                {
                    skeletonAnimation.state.SetAnimation((int)trackIndex, animationName, loop);
                }
                catch (Exception)
                {
                }
            }
            skeletonAnimation.Skeleton.FlipX = flip;
            return this;

        }
        // 傘ボタン押下時のモーション再生用メソッド
        public void UmbrellaRestartTrackMotion(bool value)
        {
            bool flip = skeletonAnimation.Skeleton.FlipX;    // 左右反転保持
            // Track 0 must already be playing something, because its name and loop setting are
            // reused.
            TrackEntry entry = skeletonAnimation.state.GetCurrent(0);    // 現在のアニメーション取得
            string anim_name = entry.animation.name;
            // Only the part before the first underscore is kept, so stay_kasa becomes stay. The
            // _kasa suffix is then added back only when value is true.
            string[] _split = anim_name.Split('_');
            anim_name = _split[0];
            if (0 <= Array.IndexOf<string>(Umbrella_change_motions, _split[0]))
            {
                if (value){
                    // 傘持ちモーションへチェンジ
                    anim_name  = anim_name + "_kasa";
                }
            }
            try
            {
                skeletonAnimation.state.SetAnimation(0, anim_name, entry.loop);
            }
            catch (Exception)
            {
            }
            skeletonAnimation.Skeleton.FlipX = flip;    // 左右反転をセットしなおす
        }


        /// <summary>
        /// 仕草用の見た目下地
        /// </summary>
        /// <param name="trackIndex"></param>
        /// <param name="delay"></param>
        public Avatar Default(AnimationTrack trackIndex, float delay)
        {
            // Both entries are queued behind whatever the track is already playing, not set
            // immediately.
            Add(trackIndex, "face_stop", false, delay)
                .Add(trackIndex, "stop", false, delay);

            return this;
        }

        /// <summary>
        /// 再生追加
        /// </summary>
        /// <param name="trackIndex"></param>
        /// <param name="animationName"></param>
        /// <param name="loop"></param>
        /// <param name="delay"></param>
        public Avatar Add(AnimationTrack trackIndex, string animationName, bool loop, float delay = 0)
        {
            // Queues after the track's current entry instead of replacing it. Returning this
            // allows calls to be chained.
            skeletonAnimation.state.AddAnimation((int)trackIndex, animationName, loop, delay);

            return this;
        }

        /// <summary>
        /// 肌色を変える
        /// </summary>
        /// <param name="SkinNumber"></param>
        public bool ChangeSkinColor(int SkinNumber = 0, List<string> slotNameList = null)
        {
            bool isChanged = false;

            // Nothing happens when the number equals the current one or lies beyond the palette.
            // In that case the method returns false.
            if (m_SkinColorNumber != SkinNumber &&
                SkinNumber < m_SkinColor.Count)
            {
                if (this.skeletonAnimation != null &&
                    this.skeletonAnimation.skeleton != null &&
                    this.skeletonAnimation.skeleton.slots != null)
                {
                    m_SkinColorNumber = SkinNumber;
                    isChanged = true;

                    foreach (var slot in this.skeletonAnimation.skeleton.slots)
                    {
                        // Every slot is reset to white first, so only the listed slots keep the
                        // skin tint. A null list leaves every slot white.
                        slot.SetColor(UnityEngine.Color.white);
                        bool flag = false;
                        if (slotNameList != null)
                        {
                            flag = slotNameList.Contains(slot.data.name);
                        }
                        if (flag) { slot.SetColor(m_SkinColor[SkinNumber]); }
                    }
                }
            }

            return isChanged;
        }

        /// <summary>
        /// 肌色を変える
        /// </summary>
        /// <param name="inslot"></param>
        /// <param name="name"></param>
        public void ChangeSlotColor(Slot inslot, string name) {

            // This uses the skin number set by ChangeSkinColor, so -1 would be an invalid index.
            // It also needs settings, which Start loads. Slots are taken from inslot's skeleton.
            var skinColorNumber = m_SkinColorNumber;
            var color = m_SkinColor[skinColorNumber];
            var slotNames = settings.sotaiColorChangeSlotNames;
            var slots = inslot.Skeleton.slots;

            foreach (var slot in slots) {
                slot.SetColor(UnityEngine.Color.white);
                bool flag = false;
                if (null != slotNames) {
                    flag = slotNames.Contains(slot.data.name);
                }
                if (flag) { slot.SetColor(color); }
            }

        }

        /// <summary>
        /// 耳の色を変える
        /// </summary>
        /// <param name="inslot"></param>
        /// <param name="name"></param>
        public void ChangeEarColor(Slot inslot, string name) {

            // Attachments whose names end in _s or _S are set to white instead of taking the tint.
            if (inslot.attachment.Name.EndsWith("_s") || inslot.attachment.Name.EndsWith("_S")) {
                // パーツ名の後ろに「_s」「_S」がついている時はスルーする
                inslot.SetColor(UnityEngine.Color.white);
                return;
            }
            else {
            // A set ear colour number takes priority; -1 falls back to the skin colour number.
            var skinColorNumber = m_EarColorNumber != -1 ? m_EarColorNumber : m_SkinColorNumber ;
            var color = m_SkinColor[skinColorNumber];
            inslot.SetColor(color);
            }
        }

        /// <summary>
        /// 髪色変える
        /// </summary>
        /// <param name="colorIndex"></param>
        public bool ChangeHairColor(int colorIndex)
        {
            // An index past the end of the palette returns false and leaves the hair unchanged.
            if (colorIndex >= colorPelette.Count)
            {
                return false;
            }

            skeletonAnimation.state.SetAnimation((int)AnimationTrack.Hair, colorPelette[colorIndex].animationName, false);

            return true;
        }

        /// <summary>
        /// 色変え
        /// </summary>
        /// <param name="color"></param>
        /// <param name="slotNameList"></param>
        public void ChangeSlotColor(UnityEngine.Color color, List<string> slotNameList)
        {
            // Unlike ChangeSkinColor, slots that are not in the list keep their current colour.
            foreach (var slot in skeletonAnimation.skeleton.slots)
            {
                if (slotNameList.Contains(slot.data.name))
                {
                    slot.SetColor(color);
                }

            }
        }

        /// <summary>
        /// レベル通知イベント
        /// </summary>
        /// <param name="levelInfo"></param>
        public void OnLevelEvent(LevelInfo levelInfo)
        {
            if (null == levelInfo)
            {
                return;
            }

            // Both motions start with a number, so they stop blinking. The queued stay loop then
            // restarts blinking through StartAnimation.
            if (levelInfo.level_up)
            {
                Play(AnimationTrack.Motion, "31_mission_comp3_lvUp", false);
            }
            else
            {
                Play(AnimationTrack.Motion, "09_tanoshi5_oohashagi", false);
            }

            Add(AnimationTrack.Motion, "stay", true, 0);
        }

        public void StartBlink()
        {
            // An already running loop is not started again, so repeated calls keep a single blink
            // coroutine.
            if (null == blinkCorutine)
            {
                blinkCorutine = StartCoroutine(BlinkCoroutine());
            }
        }

        /// <summary>
        /// Runs until StopBlink stops it, playing the blink animation once on the Blink track every
        /// 5 to 10 seconds.
        /// </summary>
        IEnumerator BlinkCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(5.0f, 10.0f));
                skeletonAnimation.state.SetAnimation((int)AnimationTrack.Blink, blinkName, false);
            }
        }


        public void StopBlink()
        {
            if (null != blinkCorutine)
            {
                StopCoroutine(blinkCorutine);
                // Clearing the track also ends a blink that is in the middle of playing.
                skeletonAnimation.state.ClearTrack((int)AnimationTrack.Blink);
                blinkCorutine = null;
            }
        }
    }

}
