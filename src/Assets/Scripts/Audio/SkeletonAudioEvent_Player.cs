/*
 * Plays a sound effect for every Spine animation event, using the event's name as the effect name.
 * Start hooks up the serialized SkeletonAnimation, or a caller can pass any SkeletonRenderer to
 * Init.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Game.Audio
{
    public class SkeletonAudioEventPlayer : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation skeletonAnimation = default;

        void Start()
        {
            if (skeletonAnimation == null) { return; }

            Init(skeletonAnimation);
        }

        public void Init(SkeletonRenderer skeletonRenderer)
        {
            if (skeletonRenderer != null)
            {
                // A renderer that is not a SkeletonAnimation casts to null and nothing is
                // subscribed. Calling Init twice subscribes twice, so each event then plays its
                // sound twice.
                skeletonAnimation = skeletonRenderer as SkeletonAnimation;

                if (skeletonAnimation != null && skeletonAnimation.AnimationState != null)
                {
                    skeletonAnimation.AnimationState.Event += HandleEvent;
                }
            }
        }

        /// <summary>
        /// アニメーション上でのＳＥ再生イベントを拾って、イベントの名前の音声を再生する　
        /// </summary>
        /// <param name="trackEntry"></param>
        /// <param name="e"></param>
        void HandleEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // 現状はボイスではないので、全部SE再生でいい
            Audios.PlaySe(e.Data.Name);
        }
    }
}
