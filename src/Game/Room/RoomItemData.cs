using UnityEngine;
using Spine.Unity;
using Spine;
using Game.FurnitureShop;

namespace Game.Room
{
    /// <summary>
    /// Shared base so room and pet item assets can be handled together through their common
    /// category field.
    /// </summary>
    public abstract class RoomItemDataBase : ScriptableObject
    {
        public Category category;
    }

    [CreateAssetMenu(fileName = "RoomItemData", menuName = "ルームアイテムデータ作成/RoomItemData")]
    public class RoomItemData : RoomItemDataBase
    {
        public SkeletonRenderer skeletonObject;
        public int width;
        public int depth;
        public int height;
        /// <summary>
        /// The inspector lists slots from skeletonObject's skeleton, limited to slots holding
        /// bounding box attachments, and stores the chosen slot name as a string.
        /// </summary>
        [SpineSlot(dataField = "skeletonObject", containsBoundingBoxes = true)]
        public string colliderSlotName;
    }

    [CreateAssetMenu(fileName = "PetItemData", menuName = "ルームアイテムデータ作成/PetItemData")]
    public class PetItemData : RoomItemDataBase
    {
        public SkeletonRenderer skeletonRenderer;
    }
}
