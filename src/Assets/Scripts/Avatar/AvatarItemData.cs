/*
 * Asset for avatar parts without their own animation: it holds the Spine skeleton data whose skins
 * AvatarCoordinator copies onto the avatar, and it reports Type.Normal so that path is taken.
 */
using System;
using UnityEngine;
using Spine.Unity;

namespace Game.Avatar
{
    [CreateAssetMenu(menuName = "アバターパーツデータ作成/AvatarItemData", fileName = "AvatarItemData")]
    public class AvatarItemData : AvatarItemDataBase
    {
#region inspecter

        [SerializeField,Header("アバターデータ、どちらかを入力") ,Tooltip("服などアニメーションなしはこちら")]
        public Spine.Unity.SkeletonDataAsset SkeletonData;

#endregion

        public override Type type
        {
            get
            {
                return Type.Normal;
            }
        }
    }
}
