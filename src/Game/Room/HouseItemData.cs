/*
 * Asset type for house items that adds a Spine SkeletonRenderer reference.
 */
using UnityEngine;

namespace Game.Room
{
    [CreateAssetMenu(menuName = "ルームアイテムデータ作成/HouseItemData", fileName = "HouseItemData")]
    public class HouseItemData : RoomItemDataBase
    {
        public Spine.Unity.SkeletonRenderer skeletonRenderer;
    }
}
