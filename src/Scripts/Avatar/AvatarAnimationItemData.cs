/*
 * Editor-created avatar item asset for parts that carry their own Spine animation. It reports the
 * Animation item type and holds the part's SkeletonAnimation prefab, plus the bone it follows,
 * which the inspector picks from the skeleton in the Sotai field.
 */
using UnityEngine;
using Spine.Unity;

namespace Game.Avatar
{
    [CreateAssetMenu(menuName = "アバターパーツデータ作成/AvatarAnimationItemData", fileName = "AvatarAnimationItemData")]
    public class AvatarAnimationItemData : AvatarItemDataBase
    {
        /// <summary>
        /// アバターアイテムタイプ
        /// </summary>
        public override Type type
        {
            get
            {
                return Type.Animation;
            }
        }

        [SerializeField]
        [Tooltip("アニメーションありのアバターアイテムデータ(プレハブ)はこちら、どのボーンにフォローするかを設定")]
        public SkeletonAnimation SkeletonAnimation = default;

        [SpineBone(dataField: "Sotai")]
        [Header("アニメーションありのアバターの場合は")]
        public string followingBoneName = default;

    }
}
