/*
 * Editor-created asset holding avatar colour data: colour pairs, lists of Spine slot names for
 * hair, gradation hair and eyebrows, slot lists per avatar category, the slots tinted on the body
 * and a skin colour palette. Avatar loads it from Resources at start.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Avatar
{
    [CreateAssetMenu(menuName = "アバター設定データ作成/AvatarColorSettings", fileName = "AvatarColorSettings")]
    public class AvatarColorSettings : ScriptableObject
    {
        [System.Serializable]
        public class ColorSet
        {
            [SerializeField]
            public UnityEngine.Color mainColor;

            [SerializeField]
            public UnityEngine.Color gradationColor;
        }

        [System.Serializable]
        public class CategorySlotsPair
        {
            public Game.Avatar.Category category;
            public List<string> slots = new List<string>();
        }

        [SerializeField]
        public List<ColorSet> colors = new List<ColorSet>();

        [SerializeField]
        public List<string> hairSlots = new List<string>();

        [SerializeField]
        public List<string> gradationHairSlots = new List<string>();

        [SerializeField]
        public List<string> ebrowSlots = new List<string>();

        [SerializeField]
        public List<CategorySlotsPair> categorySlotsPairList = new List<CategorySlotsPair>();

        /// <summary>
        /// Avatar.ChangeSlotColor(Slot, string) tints the skeleton slots named here with the
        /// current skin colour and resets every other slot to white.
        /// </summary>
        [SerializeField]
        public List<string> sotaiColorChangeSlotNames = new List<string>();

        /// <summary>
        /// Avatar copies these into its own m_SkinColor at start when the list is not empty.
        /// Entries are picked by skin colour number, so order matters.
        /// </summary>
        [SerializeField]
        public List<Color> m_SkinColor = new List<Color>();

    }
}
