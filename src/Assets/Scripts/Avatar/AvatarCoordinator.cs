/*
 * Dresses a Spine avatar by copying attachments from item skeleton data onto the avatar's
 * SkeletonAnimation, hiding the slots each item lists, spawning bone-following skeletons for
 * animated items, and recoloring skin, hair and other categories from a settings asset loaded in
 * Awake. Start applies the skin color and the items assigned in the inspector. AttachCoorde
 * instead runs a coroutine that waits for a CoordeData to load, gathers every item's hidden slots,
 * attaches the skin item, then the rest, then applies category colors. m_ViewOffSlots is shared
 * across calls: attaching an item adds to it, detaching removes from it, and every attach
 * re-applies the whole list. Detaching a normal item reuses the attach routine in clearing mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;


namespace Game.Avatar
{
    public class AvatarCoordinator : MonoBehaviour
    {
        /// <summary>
        /// Items attached in Start with init true, so each one's hidden slot list is merged into
        /// m_ViewOffSlots before that item is attached.
        /// </summary>
        [SerializeField]
        private AvatarItemDataBase[] avatarItemSourceDataArray;

        [SerializeField]
        private Game.Avatar.Avatar avatar;

        public Game.Avatar.Avatar Avatar
        {
            get
            {
                return avatar;
            }
            set
            {
                avatar = value;
            }
        }

        /// <summary>
        /// Copied into followSkeletonFlip on each BoneFollower created for an animated item.
        /// </summary>
        [SerializeField]
        private bool skeletonFlip = true;

        /// <summary>
        /// Categories whose color index from a CoordeData is applied through ChangeColor at the end
        /// of _AttachCoorde; _38_skin is skipped there even if listed, because skin color goes
        /// through m_SkinColorNumber instead.
        /// </summary>
        public List<Category> colorSelecttionCategorys = new List<Category>
        {
            Category._14_eyebrow,
            Category._15_hair,
            Category._24_top,
            Category._25_bottom
        };

        /// <summary>
        /// Slot names to hide, kept free of duplicates. ViewOnOff first resets every slot's alpha
        /// to 1 and then sets these slots to 0, so a name removed from this list shows again on the
        /// next attach.
        /// </summary>
        private List<string> m_ViewOffSlots = new List<string>();

        /// <summary>
        /// Loaded in Awake; ChangeSkinColor and ChangeColor index into it, so neither can run
        /// before Awake.
        /// </summary>
        private AvatarColorSettings settings;

        private int m_SkinColorIndex;
        public int SkinColorIndex
        {
            get
            {
                return m_SkinColorIndex;
            }
            set
            {
                m_SkinColorIndex = value;
            }
        }

        /// <summary>
        /// Handle of the running _AttachCoorde, or null; AttachCoorde stops an unfinished one so
        /// that a new outfit request replaces it.
        /// </summary>
        private Coroutine m_AttachCoorde = null;

        private void Awake()
        {
            // The skin index is reset to 0 here, and Start then applies that index.
            settings = Resources.Load<AvatarColorSettings>("Avatar/AvatarColorSettings");
            SkinColorIndex = 0;
        }

        void Start()
        {
            // Without an avatar nothing is applied, not even the skin color.
            if (!avatar) return;

            ChangeSkinColor(SkinColorIndex);

            if (avatarItemSourceDataArray != null)
            {
                foreach (var avatarItemDate in avatarItemSourceDataArray)
                {
                    AttachAvatarItem(avatarItemDate, true);
                }
            }
        }

        public void ChangeSkinColor(int index)
        {
            SkinColorIndex = index;
            // The settings' sotaiColorChangeSlotNames tell the avatar which slots take the skin
            // color.
            avatar.ChangeSkinColor(SkinColorIndex, settings.sotaiColorChangeSlotNames);
        }

        public void AttachCoorde(CoordeData data, Action endFunc = null)
        {
            // The skeleton animation stays disabled until _AttachCoorde has attached every item
            // and applied every color. The object is activated first because Unity cannot start a
            // coroutine on an inactive GameObject.
            avatar.skeletonAnimation.enabled = false;
            gameObject.SetActive(true);

            // Clearing here stops hidden slots of the previous outfit from carrying over into the
            // new one.
            m_ViewOffSlots.Clear();

            if (m_AttachCoorde != null)
                StopCoroutine(m_AttachCoorde);
            m_AttachCoorde = StartCoroutine(_AttachCoorde(data, endFunc));
        }

        /// <summary>
        /// Waits for the data to finish loading, then makes four passes over data.coordinates. The
        /// first pass collects every item's hidden slots in advance, because the later attaches
        /// pass init false and would not add them. Each attach then applies the complete list to
        /// the avatar.
        /// </summary>
        IEnumerator _AttachCoorde(CoordeData data, Action endFunc)
        {
            yield return data.WaitForLoading();

            foreach (var pair in data.coordinates)
            {
                var info = pair.Value;
                foreach (var offlist in info.data.Lists)
                {
                    if (!m_ViewOffSlots.Contains(offlist))
                    {
                        m_ViewOffSlots.Add(offlist);
                    }
                }
            }

            foreach (var pair in data.coordinates)
            {
                var info = pair.Value;
                // The skin item is attached before all other items. Its color index goes into
                // m_SkinColorIndex and avatar.m_SkinColorNumber, and each slot it fills is passed
                // to avatar.ChangeSlotColor.
                if (info.category == Category._38_skin)
                {
                    if (data.coordinates.ContainsKey(info.category))
                    {
                        m_SkinColorIndex = data.coordinates[info.category].color;
                    }

                    avatar.m_SkinColorNumber = m_SkinColorIndex;
                    AttachAvatarItem(info.data, false, avatar.ChangeSlotColor);
                }
            }

            foreach (var pair in data.coordinates)
            {
                var info = pair.Value;
                if (info.category != Category._38_skin)
                {
                    // For the ear category, each slot that is filled is passed to
                    // avatar.ChangeEarColor.
                    if (pair.Key == Category._23_ear)
                    {
                        AttachAvatarItem(info.data, false, avatar.ChangeEarColor);
                    }
                    else
                    {
                        AttachAvatarItem(info.data, false);
                    }
                }
            }

            // Colors are applied only after every attachment is in place, so the recolored slots
            // already hold the new outfit's attachments.
            foreach (var category in colorSelecttionCategorys)
            {
                if (category != Category._38_skin && data.coordinates.ContainsKey(category))
                {
                    ChangeColor(data.coordinates[category].color, category);
                }
            }

            
            // Animation resumes only here; endFunc runs last, and the handle is cleared so a later
            // AttachCoorde has nothing to stop.
            avatar.skeletonAnimation.enabled = true;
            if (endFunc != null) endFunc();

            m_AttachCoorde = null;
        }

        /// <summary>
        /// Returns false when there is no avatar or the type is unknown. With init true, the item's
        /// hidden slots are added to m_ViewOffSlots first. Normal items copy their first-skin
        /// attachments onto the avatar, and func is called for each slot filled. Animation items
        /// spawn a following skeleton. On success, face_stop is played on the Motion track.
        /// </summary>
        public bool AttachAvatarItem(AvatarItemDataBase itemData, bool init = true, Action<Slot, string> func = null)
        {
            if (!avatar) return false;

            if (init)
            {
                foreach (var offlist in itemData.Lists)
                {
                    if (!m_ViewOffSlots.Contains(offlist))
                    {
                        m_ViewOffSlots.Add(offlist);
                    }
                }
            }

            bool bAttachSuccess = false;

            switch (itemData.type)
            {
                case AvatarItemDataBase.Type.Normal:
                    var normalItemData = itemData as AvatarItemData;

                    // A snapshot array of the hidden slots is passed, so the static helpers never
                    // modify m_ViewOffSlots.
                    bAttachSuccess = AttachAvatarItem(
                        m_ViewOffSlots.ToArray(),
                        avatar.skeletonAnimation,
                        normalItemData.SkeletonData.GetSkeletonData(false),
                        false,
                        func
                    );

                    // A normal item whose name ends in _k sets the avatar's umbrella flag.
                    if (CheckUmbrellaItemName(normalItemData))
                    {
                        // 傘をさして
                        avatar.m_UmbrellaFlag = true;
                    }

                    break;

                case AvatarItemDataBase.Type.Animation:
                    var animationItemData = itemData as AvatarAnimationItemData;

                    bAttachSuccess = AttachAvatarAnimationItem(
                        m_ViewOffSlots.ToArray(),
                        animationItemData
                    );
                    break;

                default:
                    bAttachSuccess = false;
                    break;
            }

            if (bAttachSuccess)
            {
                avatar.Play(Game.Avatar.Avatar.AnimationTrack.Motion, "face_stop", false);
            }
            return bAttachSuccess; 
        }

        /// <summary>
        /// Removes the item's hidden slots from m_ViewOffSlots and then undoes the item. Normal
        /// items run the attach routine in detach mode, which clears each slot touched by their
        /// first skin; Categorys[0] is passed so that eyebrow and cheek also shed their second-skin
        /// entries. Animation items destroy their follower. Returns true for both known types.
        /// </summary>
        public bool DetouchAvatarItem(AvatarItemDataBase itemData)
        {   
            if (!avatar) return false;

            foreach (var offlist in itemData.Lists)
            {
                if (m_ViewOffSlots.Contains(offlist))
                {
                    m_ViewOffSlots.Remove(offlist);
                }
            }

            switch (itemData.type)
            {
                case AvatarItemDataBase.Type.Normal:

                    var normalItemData = itemData as AvatarItemData;

                    DetachAvatarItem(
                        m_ViewOffSlots.ToArray(), 
                        avatar.skeletonAnimation, 
                        normalItemData.SkeletonData.GetSkeletonData(false), 
                        avatar.skeletonAnimation, 
                        normalItemData.Categorys[0]
                    );
                    var slotNames = new List<string>();
                    slotNames.Add("avatar_bot_a");
                    // If avatar_bot_a is empty after the detach, it is refilled from the avatar's
                    // own default skin.
                    Repair(avatar.skeletonAnimation, slotNames);

                    if (CheckUmbrellaItemName(normalItemData))
                    {
                        // 傘をおろして
                        avatar.m_UmbrellaFlag = false;
                    }

                    return true;

                case AvatarItemDataBase.Type.Animation:

                    var animationItemData = itemData as AvatarAnimationItemData;

                    DetouchAvatarAnimationItem(
                        m_ViewOffSlots.ToArray(),
                        animationItemData
                    );

                    return true;

                default:
                    return false;
            }
        }


        /// <summary>
        /// Returns false without item data or a prefab. The prefab is instantiated at the avatar's
        /// position, rotation and scale. The hidden slots are applied to both the avatar and the
        /// new skeleton. The instance is then parented under a new BoneFollower, which is itself a
        /// child of the avatar and tracks followingBoneName on the avatar's skeleton.
        /// </summary>
        private bool AttachAvatarAnimationItem(string[] NoViewSlots, AvatarAnimationItemData animationItemData)
        {
            if (animationItemData == null || animationItemData.SkeletonAnimation == null)
            {
                return false;
            }
            var skeletonAnimation = Instantiate(animationItemData.SkeletonAnimation);
            skeletonAnimation.transform.position = avatar.transform.position;
            skeletonAnimation.transform.rotation = avatar.transform.rotation;
            skeletonAnimation.transform.localScale = avatar.transform.localScale;
            skeletonAnimation.name = animationItemData.name;

            ViewOnOff(NoViewSlots, avatar.skeletonAnimation, skeletonAnimation.skeleton, null);

            BoneFollower boneFollower = new GameObject().AddComponent<BoneFollower>();
            boneFollower.name = animationItemData.followingBoneName + "_follower";
            boneFollower.followBoneRotation = true;
            boneFollower.followSkeletonFlip = skeletonFlip;
            boneFollower.followZPosition = true;
            boneFollower.transform.parent = avatar.transform;
            boneFollower.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            boneFollower.SkeletonRenderer = avatar.skeletonAnimation;
            boneFollower.boneName = animationItemData.followingBoneName;
            // Calling LateUpdate once moves the follower onto the bone right away, before the item
            // is parented to it and its local scale is reset to one.
            boneFollower.LateUpdate();

            skeletonAnimation.transform.parent = boneFollower.transform;
            skeletonAnimation.transform.localScale = Vector3.one;

            // The instance is registered under the item's name, which is the name just given to
            // it; DetouchAvatarAnimationItem looks it up by that name.
            if (!avatar.followerItemDict.ContainsKey(animationItemData.name))
            {
                avatar.followerItemDict.Add(skeletonAnimation.name, skeletonAnimation);
            }

            return true;
        }


        /// <summary>
        /// Destroying the follower, which is the parent of the registered instance, also removes
        /// the instance. A name that was never registered is ignored.
        /// </summary>
        private void DetouchAvatarAnimationItem(string[] NoViewSlots, AvatarAnimationItemData animationItemData)
        {
            string name = animationItemData.name;
            if (avatar.followerItemDict.ContainsKey(name))
            {
                Destroy(avatar.followerItemDict[name].transform.parent.gameObject);
                avatar.followerItemDict.Remove(name);
            }
        }

        /// <summary>
        /// For each named slot that has no attachment, scans the first skin of the avatar's own
        /// skeleton data and assigns every attachment whose slot name matches. If several match,
        /// the last one enumerated stays.
        /// </summary>
        private static void Repair(SkeletonAnimation skeletonAnimation, List<string> slotNames)
        {
            foreach (var name in slotNames)
            {
                var slot = skeletonAnimation.skeleton.FindSlot(name);
                if (slot.Attachment == null)
                {
                    var data = skeletonAnimation.skeletonDataAsset.GetSkeletonData(true);
                    var skins = data.skins;
                    foreach (var attachment in skins.Items[0].Attachments)
                    {
                        if (data.Slots.Items[attachment.Key.slotIndex].Name == name)
                        {
                            slot.Attachment = attachment.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears slots first through the attach routine in detach mode. That routine still merges
        /// the source's second skin into a new CustomSkin. For eyebrow and cheek, the skin is
        /// therefore rebuilt: only the current attachments whose names do not appear in the
        /// source's second skin are kept.
        /// </summary>
        private static bool DetachAvatarItem(string[] NoViewSlots, SkeletonAnimation targetSkeleton, SkeletonData sourceSkeletonData, SkeletonAnimation skeletonAnimation, Category incategory = Category.None)
        { 
            bool ret = AttachAvatarItem(NoViewSlots, targetSkeleton, sourceSkeletonData, true, null, incategory);
            if (incategory == Category._14_eyebrow || incategory == Category._19_cheek)
            {
                if (targetSkeleton == null || sourceSkeletonData == null)
                {
                    return false;
                }
                var skins = sourceSkeletonData.skins;
                var newSkin = new Skin("CustomSkin");

                if (targetSkeleton.skeleton.skin.Attachments != null)
                {
                    foreach (var attachment in targetSkeleton.skeleton.skin.Attachments)
                    {
                        var bDetach = true;
                        foreach (var attachment2 in skins.Items[1].Attachments)
                        {
                            if (attachment2.Value.Name == attachment.Value.Name)
                            {
                                bDetach = false;
                            }
                        }
                        if (bDetach)
                        {
                            newSkin.AddAttachment(attachment.Key.slotIndex, attachment.Key.name, attachment.Value);
                        }
                    }
                }

                targetSkeleton.skeleton.SetSkin(newSkin);
            }

            return ret;
        }

        /// <summary>
        /// Returns false if either input is null and true otherwise. Hidden slots are applied
        /// first. Each first-skin attachment is matched to the avatar slot with the same slot name,
        /// then set, or cleared when detach is true, and func receives the slot and the attachment
        /// name. An exception on one attachment, such as a slot name the avatar lacks, is caught so
        /// the others are still processed.
        /// </summary>
        private static bool AttachAvatarItem(string[] NoViewSlots, SkeletonAnimation targetSkeleton, SkeletonData sourceSkeletonData, bool detach = false, Action<Slot, string> func = null, Category incategory = Category.None)
        {
            if (targetSkeleton == null || sourceSkeletonData == null)
            {
                return false;
            }

            var skins = sourceSkeletonData.skins;

            ViewOnOff(NoViewSlots, targetSkeleton, null, sourceSkeletonData);

            foreach (var attachment in skins.Items[0].Attachments)
            {
                try
                {
                    var slot = targetSkeleton.skeleton.FindSlot(sourceSkeletonData.Slots.Items[attachment.Key.slotIndex].Name);
                    slot.Attachment = detach ? null : attachment.Value;
                    if (func != null)
                    {
                        func(slot, attachment.Value.Name);
                    }
                }
                catch
                {

                }
            }

            // Source data with a second skin gets merged as a new CustomSkin. It starts from the
            // avatar's current skin entries, then the second-skin entries are added with slot
            // indices remapped by name. For example, a source slot at index 3 whose name sits at
            // index 7 on the avatar is added at index 7.
            if (skins.Count > 1)
            {
                var newSkin = new Skin("CustomSkin");

                if (targetSkeleton.skeleton.skin.Attachments != null)
                {
                    foreach (var attachment in targetSkeleton.skeleton.skin.Attachments)
                    {
                        newSkin.AddAttachment(attachment.Key.slotIndex, attachment.Key.name, attachment.Value);
                    }
                }

                foreach (var attachment in skins.Items[1].Attachments)
                {
                    newSkin.AddAttachment(targetSkeleton.skeleton.FindSlotIndex(sourceSkeletonData.Slots.Items[attachment.Key.slotIndex].Name), attachment.Key.name, attachment.Value);
                }

                targetSkeleton.skeleton.SetSkin(newSkin);
            }

            return true;
        }

        /// <summary>
        /// Runs only if the target has a skeleton with slots. Every target slot is reset to alpha
        /// 1. Then each listed name is set to alpha 0 on the target, on the optional extra skeleton
        /// and on the optional skeleton data's SlotData, and names that are not found are skipped.
        /// SlotData holds setup-pose values, so that change also applies to skeletons built later
        /// from the same data.
        /// </summary>
        static private void ViewOnOff(string[] NoViewSlots, SkeletonAnimation targetskeleton, Skeleton skeleton, SkeletonData skeletondata)
        {
            if (targetskeleton != null && targetskeleton.skeleton != null && targetskeleton.skeleton.Slots != null)
            {
                foreach (var slot in targetskeleton.skeleton.Slots)
                {
                    slot.A = 1.0f;
                }

                if (NoViewSlots != null)
                {
                    foreach (var nameOfSlot in NoViewSlots)
                    {
                        try
                        {
                            Slot slot1 = targetskeleton.skeleton.FindSlot(nameOfSlot);
                            if (slot1 != null)
                            {
                                slot1.A = 0.0f;
                            }

                            if (skeleton != null)
                            {
                                Slot slot2 = skeleton.FindSlot(nameOfSlot);
                                if (slot2 != null)
                                {
                                    slot2.A = 0.0f;
                                }
                            }

                            if (skeletondata != null)
                            {
                                SlotData slot3 = skeletondata.FindSlot(nameOfSlot);
                                if (slot3 != null)
                                {
                                    slot3.A = 0.0f;
                                }
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the color set at colorIndex from the settings. Hair gets the main color on
        /// hairSlots and the gradation color on gradationHairSlots. Any other category gets the
        /// main color on the slots of the first matching categorySlotsPairList entry, and nothing
        /// if no entry matches.
        /// </summary>
        public void ChangeColor(int colorIndex, Category category)
        {
            var colorSet = settings.colors[colorIndex];

            if (category == Category._15_hair)
            {
                avatar.ChangeSlotColor(colorSet.mainColor, settings.hairSlots);
                avatar.ChangeSlotColor(colorSet.gradationColor, settings.gradationHairSlots);
            }
            else
            {
                var slotsPair = settings.categorySlotsPairList.Find((data) => data.category == category);
                if (slotsPair != null)
                {
                    avatar.ChangeSlotColor(colorSet.mainColor, slotsPair.slots);
                }
            }
        }

        private bool CheckEarBoneName(AvatarItemData normalItemData)
        {
            return true;
        }

        /// <summary>
        /// Umbrella items are recognized only by the asset name suffix _k; for example, a name
        /// ending in _k returns true, and any other name returns false.
        /// </summary>
        private bool CheckUmbrellaItemName(AvatarItemData normalItemData)
        {
            if (normalItemData.name.EndsWith("_k"))
            {
                return true;
            }
            return false;
        }
    }
}
