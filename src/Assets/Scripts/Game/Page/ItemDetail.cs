/*
 * Shows the detail page for one avatar wear item or furniture item and lets the user change its
 * wish-list, public and lock state. Awake reads an ItemInfo and an optional ListUpControl from the
 * parameter table, then the Start coroutine picks the master record and calls the matching Init
 * overload. Each Init fills the texts and icons, counts owned copies, presets the three toggles
 * and builds a preview whose camera is fitted to it. The preview objects stay hidden until that
 * build's callback runs. Each toggle handler sends one request and either updates the shared
 * inventory record or reverts the toggle after an error dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Avatar;
using Game.Room;
using GameSystem.Pattern;
using Proto;
using Spine;
using Spine.Unity;
using Game.Login;
using GameSystem.UI;
using GameSystem.NetWork;
using System.Linq;
using AvatarInventory = Proto.AvatarBag.List.AvatarInventory;
using WishListItem = Proto.AvatarBag.WishList.WishListItem;
using Inventory = Proto.Room.FurnitureListData.Inventory;
using FurnitureCodeItem = Proto.Room.FurnitureCodeItem;
using CoordeModel = Game.Avatar.Coorde.CoordeModel;

namespace Game.Page
{
	public class ItemDetail : PageBehaviour
	{
        /// <summary>
        /// Arguments handed to this page under the ITEM_INFO key. When item_id is -1 the master
        /// data comes from m_ShopItem instead. dist_flag chooses the title in Start and is also
        /// sent when adding to the wish list.
        /// </summary>
        public class ItemInfo
        {
            /// <summary>
            /// When true, Init leaves the wish toggle unpreset even if the item is in the current
            /// wish list.
            /// </summary>
            public bool otheruser;
            public ItemType type;
            public int item_id;
            public int id;
            /// <summary>
            /// Start shows or hides the wish toggle from this value before anything else is loaded.
            /// </summary>
            public bool wishActive = true;
            /// <summary>
            /// Shows the same toggle and, for an inventory record, presets it from that record's
            /// public_flag.
            /// </summary>
            public bool sameActive = false;
            /// <summary>
            /// Shows the lock toggle. On the avatar path this applies only when mItemData is an
            /// AvatarInventory; on the furniture path it applies whenever mItemData is set.
            /// </summary>
            public bool m_lock = false;
            /// <summary>
            /// Owned inventory record: an AvatarInventory or an Inventory. SetPublicInfo and
            /// SetLockInfo write the new flags back into this object.
            /// </summary>
            public ItemSelectionViewItem.IItem mItemData;
            public ShopItemSelectionViewModel.ShopItemSelectionViewItem m_ShopItem;
            /// <summary>
            /// 0 gives a generic title chosen by item type, 3 shows gacha_name, and any other value
            /// is used directly as the text id for the title.
            /// </summary>
            public int dist_flag = 0;
            public string gacha_name = string.Empty;
        }

        /// <summary>
        /// Keys into DontDestroyClass.ParamTable; LISTUP is optional and is probed with ContainsKey
        /// in Awake.
        /// </summary>
        public const string ITEM_INFO = "ITEM_INFO";
        public const string LISTUP = "LISTUP";

        [SerializeField] private Text itemName;
        [SerializeField] private Text itemInfo;
        /// <summary>
        /// Receives the number of owned copies counted in Init.
        /// </summary>
        [SerializeField] private Text num;

        [SerializeField] private Text m_ItemTitle;

        /// <summary>
        /// Builds the avatar preview; only active for ItemType.Avatar.
        /// </summary>
        [SerializeField] private AvatarCoordinator coordinator;
       
        /// <summary>
        /// Parent of every instantiated furniture skeleton; only active for non-avatar items.
        /// </summary>
        [SerializeField] private GameObject roomRoot;
        /// <summary>
        /// Orthographic camera whose size Init resets to 100 and the camera presets or
        /// CreateViewPort then change to frame the preview.
        /// </summary>
        [SerializeField] private Camera itemCamera;

        [SerializeField] private List<FurnitureDisplayParam> furnitureDisplayParamList = new List<FurnitureDisplayParam>();

        /// <summary>
        /// Indexed by rare minus one, so rarity 1 uses element 0; a rarity of 0 or above the list
        /// count throws.
        /// </summary>
        [SerializeField] private List<Sprite> rareIcons = new List<Sprite>();
        [SerializeField] private Image rareIcon;  // レア度を表示するアイコン
        [SerializeField] private Image categoryIcon;  // カテゴリを表示し、category_idをスプライト化したアイコンを指定する

        [SerializeField]
        private Toggle wishToggle;
        [SerializeField]
        private Toggle sameToggle;
        [SerializeField]
        private Toggle lockToggle;
        [SerializeField]
        private CoordeCategoryData coordeCategoryData;
        [SerializeField]
        private RoomCategoryData roomCategoryData;
        /// <summary>
        /// Per-category camera presets; Init reads them and CameraSave writes the current view back
        /// into the matched entry.
        /// </summary>
        [SerializeField]
        private ItemDetailCameraSetting CameraSettingData;

        /// <summary>
        /// The object Init moves to the preset avatar position; its parent is used as the root
        /// whose world position is added to the preset.
        /// </summary>
        [SerializeField]
        private GameObject mAvatyarObject;
        [SerializeField]
        private GameObject m_saveButton;

        /// <summary>
        /// Hidden at Start and shown again only when the preview finishes loading, so the page
        /// never shows a half-built model.
        /// </summary>
        [SerializeField]
        private GameObject[] m_OffScreenObjects;

        /// <summary>
        /// Filled in Awake; Start and every handler depend on it being non-null.
        /// </summary>
        private ItemInfo info;
        /// <summary>
        /// Each flag is raised just before the script assigns its toggle (wish, same, lock). The
        /// matching handler then lowers it and returns, so a value set by code sends no request.
        /// </summary>
        private bool valueChangeFromScript = false;
        private bool valueChangeFromScript2 = false;
        private bool valueChangeFromScript3 = false;

		/// <summary>
		/// The preset entry for the item's own category. It stays null when no entry matches, and
		/// CameraSave then does nothing.
		/// </summary>
		private ItemDetailCameraSetting.CategoryData m_nowSaveData = null;
		/// <summary>
		/// Index into m_NewCameraData, taken from the loaded item's cameranum.
		/// </summary>
		private int SaveDataNum = 0;
        /// <summary>
        /// Sent with the public-flag requests. It stays 0 when mItemData is not an inventory
        /// record.
        /// </summary>
        private int inventory_id = 0;

        /// <summary>
        /// Source of the wish lists checked in Init; reloaded after a successful wish change.
        /// </summary>
        private Game.Common.ListUpControl m_ListUp;

        [SerializeField] private int SkinColor = -1;

        /// <summary>
        /// Reference size in world units for fitting furniture into the camera; see CreateViewPort
        /// for worked figures.
        /// </summary>
        [SerializeField] private float m_InteriorScale = 100f;

        /// <summary>
        /// Default-constructed so the wish handlers can read an id even if neither item_id nor
        /// m_ShopItem supplied a record.
        /// </summary>
        private Master.Avatar.AvatarIndex.Avatar aItem = new Master.Avatar.AvatarIndex.Avatar();
        private Master.Room.FurnitureShopIndexData.Furniture fItem = new Master.Room.FurnitureShopIndexData.Furniture();

		/// <summary>
		/// Runs before Start, so info and m_ListUp are ready for the coroutine.
		/// </summary>
		protected override void Awake()
		{
            base.Awake();
            info = DontDestroyClass.ParamTable<ItemInfo>( this, ITEM_INFO );
            m_ListUp = null;
            if (DontDestroyClass.ParamTable(this).ContainsKey(LISTUP))
            {
                m_ListUp = DontDestroyClass.ParamTable<Game.Common.ListUpControl>(this, LISTUP);
            }
		}

        private void OnOffScreen(bool flag)
        {
            foreach(var val in m_OffScreenObjects)
            {
                val.SetActive(flag);
            }
        }

		/// <summary>
		/// The steps run in this order: hide the preview, wait for HTTP idle, refresh or create the
		/// list, resolve the record, call Init and set the title. Init reads m_ListUp, so it must
		/// come after the list step.
		/// </summary>
		private IEnumerator Start()
		{
            // The preview is revealed by the Init callbacks, not by this coroutine.
            OnOffScreen(false);

            wishToggle.gameObject.SetActive(info.wishActive);

			// HTTPアクセス中はシーン遷移をブロック
			yield return new WaitWhile(() => HttpManager.Instance.isBusy == true);

            if (m_ListUp != null)
            {
                bool block = false;
                // Reload is started before Init, which reads m_FashionWishList or
                // m_InteriorWishList from this object.
                m_ListUp.Reload(() =>
                {
                    block = true;
                });
                yield return new WaitWhile(() => block == true);
            }
            else
            {
                // After this branch m_ListUp is never null, so the null checks in Init and in the
                // wish handlers pass from here on.
                m_ListUp = new Game.Common.ListUpControl();
                yield return new WaitWhile(() => HttpManager.Instance.isBusy == true);
            }

            if (info.type == ItemType.Avatar)
            {
                // -1 marks an item that came from the shop list. If that is also null, aItem stays
                // the empty default instance.
                if(info.item_id != -1)
                {
                    aItem = Master.Avatar.AvatarIndexMasterData.Instance[info.item_id];
                }
                else if(info.m_ShopItem != null)
                {
                    aItem = info.m_ShopItem.avatarData;
                }
                Init(aItem, info);

                // Applied after Init; the serialized default of -1 is passed through unchanged.
                coordinator.ChangeSkinColor(SkinColor);
                coordinator.gameObject.SetActive(true);
                roomRoot.gameObject.SetActive(false);
            }
            else
			{
                // Every non-avatar type takes this furniture path.
                if (info.item_id != -1)
                {
                    fItem = Master.Room.FurnitureShopIndexMasterData.Instance[info.item_id];
                }
                else if (info.m_ShopItem != null)
                {
                    fItem = info.m_ShopItem.furnitureData;
                }
                Init(fItem, info);

                coordinator.gameObject.SetActive(false);
				roomRoot.gameObject.SetActive(true);
			}

            // For example, dist_flag 3 shows gacha_name, while 5 looks up ItemDetail/Etc text 5.
            switch(info.dist_flag)
            {
                case 0:
                    if ( info.type == ItemType.Avatar )
				    {
                        m_ItemTitle.text = Texts.get( Texts.Category.ItemDetail, Texts.Family.Etc, 100 );
                    }
				    else
				    {
                        m_ItemTitle.text = Texts.get( Texts.Category.ItemDetail, Texts.Family.Etc, 101 );
                    }
                    break;
                case 3:
                    m_ItemTitle.text = info.gacha_name;
                    break;
                default:
                    m_ItemTitle.text = Texts.get( Texts.Category.ItemDetail, Texts.Family.Etc, info.dist_flag );
                    break;
            }

            yield return null;
		}

        /// <summary>
        /// Fills the texts and icons, counts the owned copies, presets the toggles and then loads
        /// the avatar item. The camera preset and the reveal happen only in the nested callbacks of
        /// AttachAvatarItem and AttachCoorde.
        /// </summary>
        private void Init( Master.Avatar.AvatarIndex.Avatar itemData, ItemInfo infodata )
        {
            // Reset so that a missing preset still leaves a known zoom.
            this.itemCamera.orthographicSize = 100.0f;

			this.itemName.text = itemData.name;
			this.itemInfo.text = String.Empty;

            // For example, rare 3 picks rareIcons[2].
            this.rareIcon.sprite = this.rareIcons[((int)itemData.rare) - 1];
            this.categoryIcon.sprite = this.coordeCategoryData.GetCategorySprite((Category)itemData.category_id);

            // この関数の中で、wishListを参照しているので、順序が大切...
            int num = 0;
            // Counts matching avatar_id entries, so three owned copies of this id display "3".
            var avatarListData = CoordeModel.Instance.avatarList;
            foreach (var val in avatarListData)
            {
                if (itemData.id == val.avatar_id)
                {
                    num++;
                }
            }

            this.num.text = num.ToString();

            // Case of otheruser skipped so a visitor's view does not reflect the viewer's own wish
            // list.
            if(m_ListUp != null && !infodata.otheruser && m_ListUp.m_FashionWishList.Any( (WishListItem data) => data.item_id == itemData.id))
            {
                // The flag must be raised before isOn is set, since the assignment fires the
                // handler right away. It is raised only for true because a flag left raised would
                // swallow the user's next real change.
                valueChangeFromScript = true;
                this.wishToggle.isOn = true;
            }
            sameToggle.gameObject.SetActive(infodata.sameActive);
            if(infodata.mItemData != null)
            {
                // Only an AvatarInventory presets the same and lock toggles; any other record type
                // hides the lock toggle.
                if (infodata.mItemData as AvatarInventory != null)
                {
                    AvatarInventory inventory = infodata.mItemData as AvatarInventory;
                    inventory_id = inventory.inventory_id;
                    if (infodata.sameActive)
                    {
                        // public_flag 1 turns the toggle on; any other value turns it off.
                        bool flag = (inventory.public_flag == 1) ? true : false;
                        if (flag)
                        {
                            valueChangeFromScript2 = true;
                        }
                        sameToggle.isOn = flag;
                    }

                    lockToggle.gameObject.SetActive(infodata.m_lock);
                    if (infodata.m_lock)
                    {
                        bool flag = (inventory.lock_flag == 1) ? true : false;
                        if (flag)
                        {
                            valueChangeFromScript3 = true;
                        }
                        lockToggle.isOn = flag;
                    }
                }
                else
                {
                    lockToggle.gameObject.SetActive(false);
                }
            }
            else
            {
                lockToggle.gameObject.SetActive(false);
            }

            // SaveDataNum is reset here, so until the load finishes CameraSave would index entry
            // 0.
            CoordeData coorde = new CoordeData();
            SaveDataNum = 0;
			coorde.AttachAvatarItem( (int)itemData.category_id, 0, itemData.id, itemData.prefab_name , 0 
            ,(AvatarItemDataBase data) => 
            {
                coordinator.AttachCoorde( coorde
                , () =>
                { 
                    // カメラ情報設定
                    GameObject[] retList = coordinator.gameObject.GetChildren();
                    foreach (var val in retList)
                    {
                        val.gameObject.layer = LayerMask.NameToLayer("render0");
                    }

                    // Chosen per item, so different items of one category can use different preset
                    // entries.
                    SaveDataNum = data.cameranum;
                    var params_root = mAvatyarObject.transform.parent; //コントローラ―ルートの設定

                    //全体の設定を適応
                    foreach ( var data_category in CameraSettingData.m_CameraControlCategory)
                    {
                        if(data_category.m_category == Category.None)
                        {
                            m_nowSaveData = data_category;
                            var cameraData = data_category.m_NewCameraData[SaveDataNum];
                            this.itemCamera.orthographicSize = cameraData.m_OrthographicSize;
                            // The preset position is offset by the parent's world position, and
                            // the current rotation is kept.
                            mAvatyarObject.transform.SetPositionAndRotation( cameraData.m_AvatarPosition + params_root.position, mAvatyarObject.transform.rotation);
                        }
                    }

                    //指定カテゴリがあったら上書き
                    m_nowSaveData = null;
                    foreach ( var data_category in CameraSettingData.m_CameraControlCategory)
                    {
                        if((int)data_category.m_category == itemData.category_id)
                        {
                            m_nowSaveData = data_category;
                            var cameraData = m_nowSaveData.m_NewCameraData[SaveDataNum];
                            this.itemCamera.orthographicSize = cameraData.m_OrthographicSize;
                            mAvatyarObject.transform.SetPositionAndRotation( cameraData.m_AvatarPosition + params_root.position, mAvatyarObject.transform.rotation);
                        }
                    }

                    OnOffScreen(true);
                }  );



            } );
        }

		/// <summary>
		/// Copies the current orthographic size and the avatar's local position into the matched
		/// preset entry at SaveDataNum. It does nothing for items with no category-specific entry.
		/// </summary>
		public void CameraSave()
		{
			if (m_nowSaveData != null)
			{
				var cameraData = m_nowSaveData.m_NewCameraData[SaveDataNum];
				cameraData.m_OrthographicSize = this.itemCamera.orthographicSize;
				cameraData.m_AvatarPosition = this.mAvatyarObject.transform.localPosition;
			}
		}

        /// <summary>
        /// Chooses the description, counts the owned copies, presets the toggles, then asks
        /// Game.Room.Utility.CreateItem to load the furniture. The callback dispatches on the
        /// loaded kind to one of the CreateItem overloads and then reveals the preview.
        /// </summary>
        private void Init( Master.Room.FurnitureShopIndexData.Furniture itemData, ItemInfo infodata )
        {
            // The first owned record with this furniture id, or null if none is owned. An owned
            // item shows the record's GetInfo text; an unowned one shows the master description.
            var furnitureData = RoomServerDataModel.Instance.furnitureList.Find( (Inventory data)=> {return (data.furniture_id == itemData.id);});
            
            this.itemCamera.orthographicSize = 100.0f;

            this.itemName.text = itemData.name;
            if (furnitureData != null)
            {
                this.itemInfo.text = furnitureData.GetInfo();
            }
            else
            {
                this.itemInfo.text = itemData.description;
            }

            this.rareIcon.sprite = rareIcons[((int)itemData.rare) - 1];
            this.categoryIcon.sprite = roomCategoryData.GetCategorySprite((Game.FurnitureShop.Category)itemData.category_id);

            // この関数の中で、wishListを参照しているので、順序が大切...
            int num = 0;
            // Counts every inventory record with this furniture id, so two placed copies display
            // "2".
            var furnitureListData = RoomServerDataModel.Instance.furnitureList;
            foreach(var val in furnitureListData)
            {
                if(itemData.id == val.furniture_id)
                {
                    num++;
                }
            }
            this.num.text = num.ToString();

            // Kind and category are derived from the item's category_id, so loading does not
            // depend on ItemInfo.type.
            var kind = Master.FurnitureShop.FurnitureShopSubCategorysMasterData.ConvertKind(itemData.category_id);
            var category = Master.FurnitureShop.FurnitureShopSubCategorysMasterData.ConvertCategory(itemData.category_id);

            if (m_ListUp != null && !infodata.otheruser &&  m_ListUp.m_InteriorWishList.Any( (WishListItem data) => data.item_id == itemData.id))
            {
                valueChangeFromScript = true;
                this.wishToggle.isOn = true;
            }

            sameToggle.gameObject.SetActive(infodata.sameActive);
            if(infodata.mItemData != null)
            {
                // Unlike the avatar path, visibility follows m_lock for any record here, but the
                // flags are preset only when the record is an Inventory.
                lockToggle.gameObject.SetActive(infodata.m_lock);
                if (infodata.mItemData as Inventory != null)
                {
                    Inventory inventory = infodata.mItemData as Inventory;

                    inventory_id = inventory.inventory_id;
                    if (infodata.sameActive)
                    {
                        bool flag = (inventory.public_flag == 1) ? true : false;
                        if (flag)
                        {
                            valueChangeFromScript2 = true;
                        }
                        sameToggle.isOn = flag;
                    }

                    if (infodata.m_lock)
                    {
                        bool flag = (inventory.lock_flag == 1) ? true : false;
                        if (flag)
                        {
                            valueChangeFromScript3 = true;
                        }
                        lockToggle.isOn = flag;
                    }
                }
            }
            else
            {
                lockToggle.gameObject.SetActive(false);
            }

            // A code with id 0 and only the furniture id describes a freshly displayed item. A
            // kind not handled in the switch creates nothing, but the preview is still revealed.
            Game.Room.Utility.CreateItem(itemData.prefab_name, new FurnitureCodeItem { id = 0, furniture_id = itemData.id }, kind, category, false, 0, (IItem data, FurnitureCodeItem code, bool nocheckattach) =>
            {
                switch (data.kind)
                {
                    case FurnitureShop.Kind.Room:
                    {
                        RoomItemData temp = data.detail as RoomItemData;
                        CreateItem(temp);
                        break;
                    }
                    case FurnitureShop.Kind.House:
                    {
                        HouseItemData temp = data.detail as HouseItemData;
                        CreateItem(temp);
                        break;
                    }
                    case FurnitureShop.Kind.Deco:
                    {
                        DecoItemData temp = data.detail as DecoItemData;
                        CreateItem(temp);
                        break;
                    }
                    case FurnitureShop.Kind.Frame:
                    {
                        FrameItemData temp = data.detail as FrameItemData;
                        CreateItem(temp);
                        break;
                    }
                    case FurnitureShop.Kind.Pet:
                    {
                        PetItemData temp = data.detail as PetItemData;
                        CreateItem(temp);
                        break;
                    }
                }
                OnOffScreen(true);
            } );
        }

        private void CreateItem(RoomItemData data)
        {
            // The instance goes under roomRoot. The skeleton passed on for the collider slot
            // lookup belongs to the template, and the collider is added to the instance.
            var retObj = GameObject.Instantiate(data.skeletonObject, roomRoot.transform);
            SetParam(retObj, data);

            CreateViewPort(retObj.gameObject, data.skeletonObject.Skeleton);
        }

        private void CreateItem(HouseItemData data)
        {
            var retObj = GameObject.Instantiate(data.skeletonRenderer, roomRoot.transform);
            SetParam(retObj, data);

            CreateViewPort(retObj.gameObject, data.skeletonRenderer.Skeleton);
        }

        private void CreateItem(DecoItemData data)
        {
            // Parallel lists: index n of items and skeletons always refers to the same part.
            // Renderer 0 is always used and renderers 1 to 4 only when set, so there are one to
            // five parts.
            List<SkeletonRenderer> items = new List<SkeletonRenderer>();
            List<Skeleton> skeletons = new List<Skeleton>();

            var retObj = GameObject.Instantiate(data.skeletonRenderer0, roomRoot.transform);
            SetParam(retObj, data);
            items.Add(retObj);
            skeletons.Add(data.skeletonRenderer0.Skeleton);

            var sr = data.skeletonRenderer1;
            if (sr != null)
            {
                retObj = GameObject.Instantiate(sr, roomRoot.transform);
                SetParam(retObj, data);
                items.Add(retObj);
                skeletons.Add(sr.Skeleton);
            }

            sr = data.skeletonRenderer2;
            if (sr != null)
            {
                retObj = GameObject.Instantiate(sr, roomRoot.transform);
                SetParam(retObj, data);
                items.Add(retObj);
                skeletons.Add(sr.Skeleton);
            }

            sr = data.skeletonRenderer3;
            if (sr != null)
            {
                retObj = GameObject.Instantiate(sr, roomRoot.transform);
                SetParam(retObj, data);
                items.Add(retObj);
                skeletons.Add(sr.Skeleton);
            }

            sr = data.skeletonRenderer4;
            if (sr != null)
            {
                retObj = GameObject.Instantiate(sr, roomRoot.transform);
                SetParam(retObj, data);
                items.Add(retObj);
                skeletons.Add(sr.Skeleton);
            }

            CreateViewPort(items, skeletons);
        }

        private void CreateItem(FrameItemData data)
        {
            var retObj = GameObject.Instantiate(data.skeletonRenderer, roomRoot.transform);
            SetParam(retObj, data);

            // Frames pass false, so only the width, not the diagonal, decides the zoom.
            CreateViewPort(retObj.gameObject, data.skeletonRenderer.Skeleton, false);
        }

        private void CreateItem(PetItemData data)
        {
            var retObj = GameObject.Instantiate(data.skeletonRenderer, roomRoot.transform);
            SetParam(retObj, data);

            CreateViewPort(retObj.gameObject, data.skeletonRenderer.Skeleton);
        }

        /// <summary>
        /// Sets the layer on the root and on each object returned by GetChildren, matching the
        /// avatar parts.
        /// </summary>
        private void SetParam(SkeletonRenderer item, RoomItemDataBase itemData)
        {
            item.gameObject.layer = LayerMask.NameToLayer("render0");
            var retList = item.gameObject.GetChildren();
            for (int num = 0; num < retList.Length; num++)
            {
                retList[num].gameObject.layer = LayerMask.NameToLayer("render0");
            }
        }

        /// <summary>
        /// Without a "collider" slot, or with a null target or skeleton, the object keeps its
        /// instantiated position and the camera stays at 100. Otherwise a bounding-box collider is
        /// added and offset by the slot bone's skeleton-space position. Its bounds centre is moved
        /// onto the camera at z 0, and the camera then only ever zooms out.
        /// </summary>
        private void CreateViewPort(GameObject target, Skeleton skeleton, bool scalecalc = true)
        {
            if (target == null)
            {
                return;
            }
            if(skeleton == null)
            {
                return;
            }
            string name = "collider";
            var slot = skeleton.FindSlot(name);
            if (slot != null)
            {
                var boundingBox = slot.attachment as BoundingBoxAttachment;
                var collider = SkeletonUtility.AddBoundingBoxAsComponent(boundingBox, slot, target, false, true);
                Vector2 offset = slot.bone.GetSkeletonSpacePosition();

                collider.offset = offset;
                var size = collider.bounds;

                var centerpos = itemCamera.transform.position;
                centerpos.x -= size.center.x;
                centerpos.y -= size.center.y;
                centerpos.z = 0;
                target.transform.localPosition = centerpos;

                // With the default 100 this is about 141.42, the diagonal of a 100 by 100 square.
                float rectsize = m_InteriorScale * Mathf.Sqrt(2);
                float modsize = 1;

                if( scalecalc == true )
                {
                    // Worked example: bounds of 120 by 90 give a diagonal of 150. That is above
                    // 141.42, so the size becomes 100 × 150 / 141.42 ≈ 106.07. Bounds with a
                    // diagonal of 141.42 or less leave the size unchanged.
                    modsize = Mathf.Sqrt(Mathf.Pow(size.size.y, 2) + Mathf.Pow(size.size.x, 2));

                    if (modsize > rectsize)
                    {
                        float rate = modsize / rectsize;
                        itemCamera.orthographicSize = itemCamera.orthographicSize * rate;
                    }
                }
                else
                {
                    // Width only: for a frame 150 wide, 150 / 100 = 1.5, so the size becomes 150.
                    if (size.size.x > m_InteriorScale)
                    {
                        float rate = size.size.x / m_InteriorScale;
                        itemCamera.orthographicSize = itemCamera.orthographicSize * rate;
                    }
                }
            }
        }

        /// <summary>
        /// A single part uses the one-object fit. Otherwise the largest collider diagonal among the
        /// parts becomes the spacing. The parts are placed on a fixed shape for two to five parts,
        /// centred on that shape's centroid, and the camera is scaled by the resulting span.
        /// </summary>
        private void CreateViewPort(List<SkeletonRenderer> items, List<Skeleton> skeletons)
        {
            if (items.Count == 1)
            {
                CreateViewPort(items[0].gameObject, skeletons[0]);
                return;
            }

            List<Vector2> point = new List<Vector2>();
            float orgSize = -1;

            for (int num = 0; num < items.Count; num++)
            {
                var target = items[num].gameObject;
                var skeleton = skeletons[num];

                string name = "collider";
                var slot = skeleton.FindSlot(name);
                if (slot != null)
                {
                    var boundingBox = slot.attachment as BoundingBoxAttachment;
                    var collider = SkeletonUtility.AddBoundingBoxAsComponent(boundingBox, slot, target, false, true);
                    Vector2 offset = slot.bone.GetSkeletonSpacePosition();

                    collider.offset = offset;
                    var size = collider.bounds;
                    float modsize = Mathf.Sqrt(Mathf.Pow(size.size.y, 2) + Mathf.Pow(size.size.x, 2));
                    // Parts without a collider slot do not affect the spacing; orgSize keeps its
                    // -1 start only if none has one.
                    if (modsize > orgSize)
                    {
                        orgSize = modsize;
                    }
                }
            }

            switch (items.Count)
            {
                // Two parts sit in a row one spacing apart, for example (0,0) and (80,0) for a
                // spacing of 80.
                case 2:
                {
                    point.Add(new Vector2(0, 0));
                    point.Add(new Vector2(orgSize, 0));
                    break;
                }
                case 3:
                {
                    Vector2 pnt0 = new Vector2(0, 0);
                    // The origin plus two points at ±30° on a circle of radius orgSize.
                    Vector2 pnt1 = Quaternion.Euler(0, 0, 30) * new Vector2(orgSize, 0);
                    Vector2 pnt2 = Quaternion.Euler(0, 0, -30) * new Vector2(orgSize, 0);

                    point.Add(pnt0);
                    point.Add(pnt1);
                    point.Add(pnt2);
                    break;
                }
                case 4:
                {
                    // The corners of a square with side orgSize.
                    Vector2 pnt0 = new Vector2(0, 0);
                    Vector2 pnt1 = new Vector2(orgSize, 0);
                    Vector2 pnt2 = new Vector2(0, orgSize);
                    Vector2 pnt3 = new Vector2(orgSize, orgSize);

                    point.Add(pnt0);
                    point.Add(pnt1);
                    point.Add(pnt2);
                    point.Add(pnt3);
                    break;
                }
                case 5:
                {
                    // The five vertices of a regular pentagon of radius orgSize, 72° apart.
                    Vector2 pnt0 = new Vector2(orgSize, 0);
                    Vector2 pnt1 = Quaternion.Euler(0, 0,  72) * new Vector2(orgSize, 0);
                    Vector2 pnt2 = Quaternion.Euler(0, 0, 144) * new Vector2(orgSize, 0);
                    Vector2 pnt3 = Quaternion.Euler(0, 0, 216) * new Vector2(orgSize, 0);
                    Vector2 pnt4 = Quaternion.Euler(0, 0, 288) * new Vector2(orgSize, 0);


                    point.Add(pnt0);
                    point.Add(pnt1);
                    point.Add(pnt2);
                    point.Add(pnt3);
                    point.Add(pnt4);
                    break;
                }
            }

            // The centroid is subtracted from each point below, so the shape is centred on
            // roomRoot's origin.
            Vector2 posCenter = new Vector2(0, 0);
            foreach (var val in point)
            {
                posCenter = posCenter + val;
            }
            posCenter.x /= point.Count;
            posCenter.y /= point.Count;

            float posxmin = point[0].x;
            float posxmax = point[0].x;

            int posxminindex = 0;
            int posxmaxindex = 0;

            // The extremes are found on the centred x values. Continuing the two-part example, the
            // centroid is (40,0), giving points (-40,0) and (40,0).
            for (int num = 0; num < point.Count; num++)
            {
                point[num] -= posCenter;
                if (posxmin > point[num].x)
                {
                    posxmin = (point[num].x);
                    posxminindex = num;
                }
                else if (posxmax < point[num].x)
                {
                    posxmax = (point[num].x);
                    posxmaxindex = num;
                }
            }

            for (int num = 0; num < items.Count; num++)
            {
                var target = items[num].gameObject;
                target.transform.localPosition = point[num];
            }

            // Span plus one extra spacing for the half-widths of the two outer parts. In the
            // example this is 80 + 80 = 160, and 160 / 100 scales the size from 100 to 160. Unlike
            // the one-object fit, this factor can also be below 1 and zoom in.
            float dif = (point[posxmaxindex].x - point[posxminindex].x) + orgSize;
            var dif2 = dif / m_InteriorScale;
            itemCamera.orthographicSize = itemCamera.orthographicSize * dif2;
        }

		public void OnCloseButtonClicked()
		{
			Hide();
		}

		/// <summary>
		/// Adding sends item_type, item_id and dist_flag, while deleting omits dist_flag. On a
		/// nonzero status an error dialog opens, and its OK callback reverts the toggle with the
		/// flag raised so the revert sends nothing. On success the wish list is reloaded.
		/// </summary>
		public void OnValueChangeWishToggle( bool isOn )
		{
            // スクリプトからToggle変更した場合は何もしない
            if (valueChangeFromScript)
            {
                valueChangeFromScript = false;
                return;
            }

            if( isOn )
			{
                WWWForm form = new WWWForm();
                form.AddField("item_type", (int)info.type);
                // Uses item_id when given, otherwise the id of the record resolved in Start from
                // the shop item.
                form.AddField("item_id", info.item_id != -1 ? info.item_id : (info.type == ItemType.Avatar ? aItem.id : fItem.id));
                form.AddField("dist_flag",info.dist_flag);   // 宣伝フラグ 0:その他 1:新着 2:人気(いいね数) 3:ガチャ商品

                Game.Network.Apis.WebRequest<ErrorCode>("wantlist/add.json", form, (ErrorCode data) =>
				{
					if (data.status != 0)
					{
						var texts = Texts.get(Texts.Category.ItemDetail, Texts.Family.Dialog, 0);
                        PopupManager.Instance.OpenOKDialogBox(texts, () =>
						{
	                        // 失敗した場合には元に戻す
    	                    valueChangeFromScript = true;
            	            this.wishToggle.isOn = false;
						});
					}
                    else
                    {
                        if (m_ListUp != null)
                        {
                            m_ListUp.Reload(null);
                        }
                    }
				}, true, false);
			}
			else
			{
                WWWForm form = new WWWForm();
                form.AddField("item_type", (int)info.type);
                form.AddField("item_id", info.item_id != -1 ? info.item_id : (info.type == ItemType.Avatar ? aItem.id : fItem.id));

                Game.Network.Apis.WebRequest<ErrorCode>("wantlist/delete.json", form, (ErrorCode data) =>
				{
					if (data.status != 0)
					{
						var texts = Texts.get(Texts.Category.ItemDetail, Texts.Family.Dialog, 1);
                        PopupManager.Instance.OpenOKDialogBox(texts, () =>
						{
	                        // 失敗した場合には元に戻す
    	                    valueChangeFromScript = true;
            	            this.wishToggle.isOn = true;
						});
					}
                    else
                    {
                        if (m_ListUp != null)
                        {
                            m_ListUp.Reload(null);
                        }
                    }
				}, true, false);
			}
		}

		/// <summary>
		/// Drives the same toggle: public_flag 1 or 0 goes to doublepublic for inventory_id. On
		/// success the shared record is updated; on failure the toggle is reverted after the
		/// dialog.
		/// </summary>
		public void OnValueChangeWishToggle2( bool isOn )
		{
            // スクリプトからToggle変更した場合は何もしない
            if (valueChangeFromScript2)
            {
                valueChangeFromScript2 = false;
                return;
            }

            if ( isOn )
			{
                WWWForm form = new WWWForm();
                form.AddField("item_type", (int)info.type);
                form.AddField("inventory_id", inventory_id);
                form.AddField("public_flag", 1);
                Game.Network.Apis.WebRequest<ErrorCode>("item/doublelist/doublepublic.json", form, (ErrorCode data) =>
				{
					if (data.status != 0)
					{
						var texts = Texts.get(Texts.Category.ItemDetail, Texts.Family.Dialog, 2);
                        PopupManager.Instance.OpenOKDialogBox(texts, () =>
						{
	                        // 失敗した場合には元に戻す
    	                    valueChangeFromScript2 = true;
            	            this.sameToggle.isOn = false;
						});
					}
                    else
                    {
                        SetPublicInfo(true);
                    }
				}, true, false);
			}
			else
			{
                WWWForm form = new WWWForm();
                form.AddField("item_type", (int)info.type);
                form.AddField("inventory_id", inventory_id);
                form.AddField("public_flag", 0);
                Game.Network.Apis.WebRequest<ErrorCode>("item/doublelist/doublepublic.json", form, (ErrorCode data) =>
				{
					if (data.status != 0)
					{
						var texts = Texts.get(Texts.Category.ItemDetail, Texts.Family.Dialog, 3);
                        PopupManager.Instance.OpenOKDialogBox(texts, () =>
						{
	                        // 失敗した場合には元に戻す
    	                    valueChangeFromScript2 = true;
            	            this.sameToggle.isOn = true;
						});
					}
                    else
                    {
                        SetPublicInfo(false);
                    }
				}, true, false);
			}
        }
        /// <summary>
        /// Drives the lock toggle: info.id goes as id_csv to a lock or unlock endpoint chosen by
        /// type. Room uses the room path; Avatar and every other type use the avatarbag path.
        /// </summary>
        public void OnValueChangeLockFlag( bool isOn )
		{
            // スクリプトからToggle変更した場合は何もしない
            if (valueChangeFromScript3)
            {
                valueChangeFromScript3 = false;
                return;
            }


            if ( isOn )
			{
                WWWForm form = new WWWForm();
                form.AddField("id_csv", info.id);
                string path = "avatarbag/lockflag.json";
                if(info.type == ItemType.Avatar)
                {
                    path = "avatarbag/lockflag.json";
                }
                else if(info.type == ItemType.Room)
                {
                    path = "room/lockflag.json";
                }

                Game.Network.Apis.WebRequest<ErrorCode>(path, form, (ErrorCode data) =>
				{
					if (data.status != 0)
					{
						var texts = Texts.get(Texts.Category.ItemDetail, Texts.Family.Dialog, 4);
                        PopupManager.Instance.OpenOKDialogBox(texts, () =>
						{
	                        // 失敗した場合には元に戻す
    	                    valueChangeFromScript3 = true;
            	            this.lockToggle.isOn = false;
						});
					}
                    else
                    {
                        SetLockInfo(true);
                    }
				}, true, false);
			}
			else
			{
                WWWForm form = new WWWForm();
                form.AddField("id_csv", info.id);
                string path = "avatarbag/unlockflag.json";
                if(info.type == ItemType.Avatar)
                {
                    path = "avatarbag/unlockflag.json";
                }
                else if(info.type == ItemType.Room)
                {
                    path = "room/unlockflag.json";
                }
                Game.Network.Apis.WebRequest<ErrorCode>(path, form, (ErrorCode data) =>
				{
					if (data.status != 0)
					{
						var texts = Texts.get(Texts.Category.ItemDetail, Texts.Family.Dialog, 5);
                        PopupManager.Instance.OpenOKDialogBox(texts, () =>
						{
	                        // 失敗した場合には元に戻す
    	                    valueChangeFromScript3 = true;
            	            this.lockToggle.isOn = true;
						});
					}
                    else
                    {
                        SetLockInfo(false);
                    }
				}, true, false);
			}
        }

        /// <summary>
        /// Writes into the record object referenced by info.mItemData, so any holder of that same
        /// object sees the new flag. Nothing is written when the record is not of the type that
        /// matches info.type.
        /// </summary>
        private void SetPublicInfo(bool flag)
        {
            if (info.type == ItemType.Avatar)
            {
                AvatarInventory value = info.mItemData as AvatarInventory;
                if (value != null)
                {
                    value.public_flag = flag ? 1 : 0;
                }
            }
            else
            {
                Inventory value = info.mItemData as Inventory;
                if (value != null)
                {
                    value.public_flag = flag ? 1 : 0;
                }
            }
        }
        /// <summary>
        /// Same as SetPublicInfo but for lock_flag, called only after the server accepted the
        /// change.
        /// </summary>
        private void SetLockInfo(bool flag)
        {
            if (info.type == ItemType.Avatar)
            {
                AvatarInventory value = info.mItemData as AvatarInventory;
                if (value != null)
                {
                    value.lock_flag = flag ? 1 : 0;
                }
            }
            else
            {
                Inventory value = info.mItemData as Inventory;
                if (value != null)
                {
                    value.lock_flag = flag ? 1 : 0;
                }
            }
        }
        /// <summary>
        /// Inspector entry pairing a furniture category with a camera size and a position;
        /// serialized so it can be edited in a list.
        /// </summary>
        [Serializable]
        public class FurnitureDisplayParam
        {
            public FurnitureShop.Category category = FurnitureShop.Category.HouseBase;
            public int cameraSize = 80;
            public Vector3 position = Vector3.zero;
        }
	}
}
