/*
 * Asset type for frame items that adds a Spine SkeletonRenderer reference.
 */
using UnityEngine;

namespace Game.Room
{
    [CreateAssetMenu(menuName = "ルームアイテムデータ作成/FrameItemData", fileName = "FrameItemData")]
    public class FrameItemData : RoomItemDataBase
    {
        public Spine.Unity.SkeletonRenderer skeletonRenderer;
    }
}
