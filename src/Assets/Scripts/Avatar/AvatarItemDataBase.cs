/*
 * Base for avatar item assets: the categories an item belongs to, a camera number, a base skeleton
 * used in the editor to pick slot names, and the slot names to hide while the item is worn.
 * Subclasses report a Type, which AvatarCoordinator switches on.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

namespace Game.Avatar
{
    public abstract class AvatarItemDataBase : ScriptableObject
    {
#region enum

        public enum Type
        {
            Normal,
            Animation,
        }

        #endregion
        #region inspecter

        [SerializeField]
        public Category[] Categorys;

        [SerializeField]
        public int cameranum;

        [SerializeField, Header("素体を設定してください。下の追尾ボーンの設定が可能になります。")]
        public SkeletonRenderer SotaiB;

        /// <summary>
        /// The SpineSlot attribute offers slot names from SotaiB's skeleton data in the inspector.
        /// </summary>
        [Spine.Unity.SpineSlot("", "SotaiB", false, true), Header("非表示にするスロットを選択してください")]
        public List<string> Lists = new List<string>();

        #endregion

        public abstract Type type { get; }
    }
}
