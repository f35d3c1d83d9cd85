/*
 * Plays a looping Spine animation on a town shop once the avatar's trigger collider enters it, and
 * exposes the scene name set in the inspector.
 */
using UnityEngine;
using Spine.Unity;

namespace Game
{
    [RequireComponent(typeof(SkeletonAnimation))]
    public class TownShop : MonoBehaviour
    {
        [SerializeField]
        private string m_Scene = null;
        public string scene
        {
            get
            {
                return m_Scene;
            }
        }

        [SerializeField]
        private string m_Animation = null;
        SkeletonAnimation m_Skeleton = null;

        void Awake()
        {
            m_Skeleton = GetComponent<SkeletonAnimation>();
        }

        // プレイヤー（アバター）への反応があった的を決定
        void OnTriggerEnter2D(Collider2D collision)
        {
            // Only a collider whose GameObject is named exactly "7_avatar" starts the animation.
            if(collision.gameObject.name.Equals("7_avatar"))
            {
                if(!string.IsNullOrEmpty(m_Animation))
                {
                    // Track 0 with loop true, so the animation keeps repeating after the first
                    // trigger.
                    m_Skeleton.AnimationState.SetAnimation(0, m_Animation, true);
                }
            }           
        }
    }
}
