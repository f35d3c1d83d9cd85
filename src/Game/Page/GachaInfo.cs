/*
 * Shows a gacha theme's item list and lets the player preview items before drawing. The item lists
 * for the Fashion and Interior gachas are fetched one after the other, then fed to a selection
 * view. Avatar items can be tried on a coordinator built from the current outfit slot. Interior
 * items are shown in a room model built from the gacha's furniture code. The selected gacha type
 * drives which preview, buttons and price panels are visible. Draws are started by passing the
 * theme, gacha info, type and count to the confirm page, and results come back through
 * OnStateBack.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using Galtavel;
using Galtavel.Room;
using Proto.Room;
using Master.Room;
using Master.Avatar;
using Game.Network;
using Game.Asset;
using Game.Avatar;
using Game.Avatar.Coorde;
using GameSystem.UI;
using GameSystem.Pattern;
using Game.FurnitureShop;
using Game.Room;
using Spine.Unity;

namespace Game.Page
{
    /// <summary>
    /// Page that owns the gacha preview state. The m_Select value picks one of two entries in
    /// m_Info and m_ItemList, and every view toggle and price refresh reads from that pair.
    /// </summary>
    public class GachaInfo : PageBehaviour
    {
        /// <summary>
        /// Key for the theme in the page parameter table. It is read in Awake and written again in
        /// Confirm and OnStateBack so the next page receives it.
        /// </summary>
        public const string GACHA_THEME = "gacha_theme";
        /// <summary>
        /// Parameter key for the Fashion gacha's info, stored under Gacha.Type.Fashion in m_Info.
        /// </summary>
        public const string GACHA_AVATAR = "gacha_avatar";
        /// <summary>
        /// Parameter key for the Interior gacha's info. Its furniture_code builds the preview room
        /// and the pet.
        /// </summary>
        public const string GACHA_FURNITURE = "gacha_furniture";

        [SerializeField] private	Text	                m_GachaName			= null;
        [SerializeField] private    ItemSelectionView       m_SelectView        = null;
        [SerializeField] private    ItemSelectionTab        m_FamilyTab         = null;
        [SerializeField] private    ItemSelectionTab        m_CategoryTab       = null;

        // アバター関連
        [SerializeField] private AvatarCoordinator m_Coordinator;

        //　部屋の角度調整
        [SerializeField] private UnityEngine.Camera[] m_RoomCameras; // カメラ情報

        //　部屋の表示調整
        [SerializeField] private RoomModel m_RoomModel;//部屋
        [SerializeField] private RoomItemView m_RoomItemView;//家具
        [SerializeField] private HouseItemView m_HouseItemView;//壁紙、床
        [SerializeField] private DecoItemView m_DecoItemView;//置物ぬいぐるみらへん
        [SerializeField] private FrameItemView m_FrameItemView;//絵画とか

        [SerializeField] private GameObject m_AvatarViewRoot = null;
        [SerializeField] private GameObject m_AvatarRender = null;
        [SerializeField] private GameObject m_RoomViewRoot = null;
        [SerializeField] private GameObject m_RoomRender = null;
        [SerializeField] private GameObject m_PetObj;

        [SerializeField] private CoordeCategoryData coordeCategoryData;

        [SerializeField] private Button m_RoomButton;
        [SerializeField] private Button m_FashionButton;
        [SerializeField] private Button m_ResetButton;
        [SerializeField] private Button m_NakedButton;
        [SerializeField] private Image m_Kisekae_BG;

        [SerializeField] private RawImage m_RenderImage = null;
        [SerializeField] private RectTransform m_RenderTop = null;
        [SerializeField] private RectTransform m_RenderBottom = null;
        [SerializeField] private Text m_TanPanel_NumberMes = null;    //　キャンペーンプライスを表示する為の文言を変更する奴
        [SerializeField] private GameObject m_TanPanel = null;
        [SerializeField] private Text m_TanPanel_BasePrice = null;
        [SerializeField] private Text m_TanPanel_DiscountPrice = null;
        [SerializeField] private GameObject m_RenPanel = null;
        [SerializeField] private Text m_RenPanel_BasePrice = null;
        [SerializeField] private Text m_RenPanel_DiscountPrice = null;

        private Gacha m_Gacha;
        private GachaThemeData.Theme m_Theme;
        /// <summary>
        /// Exactly two entries, Fashion and Interior, filled in Awake. Every m_Info[m_Select]
        /// lookup relies on m_Select being one of these two.
        /// </summary>
        private Dictionary<Gacha.Type, GachaListData.GachaInfo> m_Info;
        /// <summary>
        /// Filled in Start with one entry per m_Info key. A failed request stores an empty array,
        /// so lookups by m_Select still find a key.
        /// </summary>
        private Dictionary<Gacha.Type, GachaItemListData.Item[]> m_ItemList;
        /// <summary>
        /// Currently shown gacha type. It is set to Fashion in Start and changed only by
        /// OnToggleChanged.
        /// </summary>
        private Gacha.Type m_Select;
        private CoordeData m_CoordeData;
        /// <summary>
        /// True while an avatar try-on is being attached. It blocks further try-ons and makes the
        /// reset and naked coroutines wait.
        /// </summary>
        private bool m_IsAttach;
        /// <summary>
        /// One handle is shared by the reset and naked actions, so only one of them can run at a
        /// time until it clears the field.
        /// </summary>
        private Coroutine m_ResetCoroutine;

        #region
        /// <summary>
        /// Reads the page parameters and builds the avatar and room previews. This runs before
        /// Start, so the room's OnInit callback is subscribed before Initialize can raise it.
        /// </summary>
        private void Awake()
        {
            base.Awake();

            // The Gacha parent page is taken from the parameter table. Its back delegate is hooked
            // at the end of this method.
            m_Gacha = PageBehaviour.ParamTable<Gacha>(this, "GACHA");
            m_Theme = PageBehaviour.ParamTable<GachaThemeData.Theme>(this, GACHA_THEME);

            m_Info   = new Dictionary<Gacha.Type, GachaListData.GachaInfo>();
            m_Info[Gacha.Type.Fashion  ] = PageBehaviour.ParamTable<GachaListData.GachaInfo>(this, GACHA_AVATAR);
            m_Info[Gacha.Type.Interior ] = PageBehaviour.ParamTable<GachaListData.GachaInfo>(this, GACHA_FURNITURE);

            m_FamilyTab.gameObject.SetActive(false);
            m_CategoryTab.gameObject.SetActive(false);

            // 部分的な着せ替えアバター
            m_CoordeData = CoordeData.Create(CoordeModel.Instance.GetNowSlot.avatar_code_data);
            // Starts the try-on avatar from the player's current slot. NakedCoroutine and
            // ResetCoroutine later rebuild it from the same slot data.
            m_Coordinator.AttachCoorde(m_CoordeData, null);

            // Subscribed before Initialize so that the view population in OnInit is not missed.
            m_RoomModel.OnInit += OnInit;
            m_RoomModel.Initialize(m_Info[Gacha.Type.Interior].furniture_code.furniture_code);

            // カメラ
            Rect rect = new Rect(0, 0, 1, 1);
            // Width is 9/16 = 0.5625 of the screen. The x offset is (1 − 0.5625) / 2 = 0.21875,
            // which centres a 9:16 viewport horizontally.
            rect.width = 1 / 16f * 9f;
            rect.x = (1f - rect.width) / 2f;
            foreach(UnityEngine.Camera roomCamera in m_RoomCameras)
            {
                roomCamera.rect = rect;
            }

            // The parent gacha page calls this when it returns with parameters. This is used to
            // reload the outfit after the coorde page saves.
            m_Gacha.onStateBackDelegate += GachaStateBack;
        }

        /// <summary>
        /// Coroutine Start that sizes the render image and loads the item lists. It hooks the
        /// selection view only after every list has arrived.
        /// </summary>
        IEnumerator Start()
        {
            m_Select = Gacha.Type.Fashion;
            m_GachaName.text = m_Theme.name;

            {
                //表示の縦幅に合わせて正方形がすっぽり納まるように調整
                float length = Mathf.Abs(m_RenderBottom.transform.localPosition.y - m_RenderTop.localPosition.y);
                // For example, with bottom at y = −400 and top at y = 300, the side is 700. The
                // centre below then becomes (−400 + 300) / 2 = −50.
                Vector2 renderSize = new Vector2(length, length);

                //表示位置を求める
                float pos_y = (m_RenderBottom.transform.localPosition.y + m_RenderTop.localPosition.y) / 2f;
                Vector3 renderPosition = new Vector3(0f, pos_y, 0f);

                //代入
                m_RenderImage.rectTransform.sizeDelta = renderSize;
                m_RenderImage.transform.localPosition = renderPosition;
            }

            // Marks the gacha-list tutorial step as reached. This only happens while the tutorial
            // navigator exists, and only if the flag is not already set.
            if (SingletonMonoBehaviour<TutorialNavi5>.isInstance)
            {
                // ガチャ一覧表示チュートリアル進行フラグON
                if ((TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.GachaList) == 0)
                {
                    TutorialNaviManager.Instance.QFlag |= TutorialQuestFlag.GachaList;
                }
            }

            // The loading overlay stays up until every request in the loop has called back.
            Loading.StartLoading();

            m_ItemList = new Dictionary<Gacha.Type, GachaItemListData.Item[]>();
            // Requests run one at a time: each iteration waits for its own callback before
            // starting the next. Each lambda captures that iteration's info and isend.
            foreach (KeyValuePair<Gacha.Type, GachaListData.GachaInfo> info in m_Info)
            {
                bool isend = false;

                WWWForm param = new WWWForm();
                param.AddField("gacha_id", info.Value.gacha_id);
                Apis.WebRequest<GachaItemListData>("gacha/getgachaitemlist.json", param, (result)=>
                {
                    // A null result or a non-zero status falls through to the empty array, so the
                    // view shows no items instead of failing on a missing key.
                    if(result != null && result.status == 0)
                    {
                        m_ItemList[info.Key] = result.data.gachaiteminfo;
                    }
                    else
                    {
                        m_ItemList[info.Key] = new GachaItemListData.Item[0];
                    }
                    isend = true;
                });
                // Polls every frame until the callback above sets isend. If the callback never
                // fires, the loop and the loading overlay never finish.
                yield return new WaitWhile(()=>
                {
                    return isend == false;
                });
            }

            Loading.EndLoading();

            // Handlers are attached only after m_ItemList is complete, because OnClickItem indexes
            // into m_ItemList[m_Select].
            m_SelectView.onUpdateItem += OnUpdateItem;
            m_SelectView.onClickItem  += OnClickItem;
            m_SelectView.ItemDataSource = m_ItemList[m_Select];
            m_SelectView.centerButtonTextString = Texts.@get(Texts.Category.Gacha, Texts.Family.UI, 0);
        }

        /// <summary>
        /// Shows the avatar or the room side to match m_Select each time the page becomes active.
        /// The same switch is repeated in OnToggleChanged, then prices are refreshed.
        /// </summary>
        public override void OnStateBegin()
        {
            base.OnStateBegin();
            m_Kisekae_BG.gameObject.SetActive(m_Select == Gacha.Type.Fashion);
            m_AvatarViewRoot.SetActive(m_Select == Gacha.Type.Fashion);
            m_AvatarRender  .SetActive(m_Select == Gacha.Type.Fashion);
            m_RoomViewRoot  .SetActive(m_Select == Gacha.Type.Interior);
            m_RoomRender    .SetActive(m_Select == Gacha.Type.Interior);
            m_RoomButton    .gameObject.SetActive(m_Select == Gacha.Type.Interior);
            m_FashionButton .gameObject.SetActive(m_Select == Gacha.Type.Fashion);
            m_ResetButton   .gameObject.SetActive(m_Select == Gacha.Type.Fashion);
            m_NakedButton   .gameObject.SetActive(m_Select == Gacha.Type.Fashion);

            CreatePricePanel();
            Audios.PlayBgm(8, true);
        }

        /// <summary>
        /// Hides both preview roots when leaving, so the room and avatar renders do not stay
        /// visible under the next page.
        /// </summary>
        public override void OnStateEnd()
        {
            base.OnStateEnd();
            m_AvatarViewRoot.SetActive(false);
            m_RoomViewRoot.SetActive(false);
        }

        /// <summary>
        /// Returning from a confirm page: when it left a gacha_is_anime flag, the draw parameters
        /// are copied into this page's table and forwarded to the animation or result page.
        /// </summary>
        public override void OnStateBack()
        {
            base.OnStateBack();

            // Only the presence of the key is tested here. Its bool value picks which page comes
            // next.
            if(scene.param.ContainsKey("gacha_is_anime"))
            {
                ParamTable(this, "gacha_results", scene.param["gacha_results"]);
                ParamTable(this, GACHA_THEME, scene.param[GACHA_THEME]);
                ParamTable(this, "gacha_info", scene.param["gacha_info"]);
                ParamTable(this, "gacha_type", scene.param["gacha_type"]);
                ParamTable(this, "gacha_times", scene.param["gacha_times"]);

                if ((bool)scene.param["gacha_is_anime"] == true)
                    GotoNext("GachaAnime");
                else {
                    // The list is reassigned before showing results, so the item rows are
                    // refreshed on return.
                    m_SelectView.ItemDataSource = m_ItemList[m_Select];
                    GotoNext("GachaResult");
                }
            }

            CreatePricePanel();
        }

        /// <summary>
        /// Called through the parent's back delegate. A true COORDE_IS_SAVE reloads the try-on
        /// outfit from the saved slot.
        /// </summary>
        void GachaStateBack(Dictionary<string, object> param)
        {
            if(param.ContainsKey("COORDE_IS_SAVE"))
            {
                if((bool)param["COORDE_IS_SAVE"])
                {
                    OnClickResetButton();
                }
                // The key is removed whether it was true or false, so one save triggers only one
                // reset.
                param.Remove("COORDE_IS_SAVE");
            }
        }

        #endregion
        /// <summary>
        /// Detaches every attached avatar item from the coordinator and clears the coordinate map.
        /// With false it only walks the map.
        /// </summary>
        private void RemoveAllAvatar(bool detachitem = true)
        {
            foreach (KeyValuePair<Game.Avatar.Category, CoordeData.Info> coordepair in m_CoordeData.coordinates)
            {
                CoordeData.Info info = coordepair.Value;
                if(detachitem) m_Coordinator.DetouchAvatarItem(info.data);
            }
            if(detachitem) m_CoordeData.coordinates.Clear();
        }

        #region OnClick
        /// <summary>
        /// The GACHA_IN flag is set in the parameter table before the parent page moves to the room
        /// or coorde page.
        /// </summary>
        public void OnClickRoomButton()
        {
            ParamTable(this, "GACHA_IN", true);
            m_Gacha.GotoNext("Room");
        }

        public void OnClickFashionButton()
        {
            ParamTable(this, "GACHA_IN", true);
            m_Gacha.GotoNext("Coorde");
        }

        /// <summary>
        /// Ignored while a reset or naked coroutine is already running.
        /// </summary>
        public void OnClickResetButton()
        {
            if (m_ResetCoroutine == null)
                m_ResetCoroutine = StartCoroutine(this.ResetCoroutine());
        }

        IEnumerator ResetCoroutine()
        {
            // Waits for any try-on started in OnClickItem to finish, so the outfit is not rebuilt
            // under a pending attach.
            yield return new WaitWhile(() => m_IsAttach == true);

            this.RemoveAllAvatar(true);
            m_CoordeData = CoordeData.Create(CoordeModel.Instance.GetNowSlot.avatar_code_data);
            m_Coordinator.AttachCoorde(m_CoordeData, null);
            m_ResetCoroutine = null;
        }

        public void OnClickNakedButton()
        {
            if (m_ResetCoroutine == null)
                m_ResetCoroutine = StartCoroutine(this.NakedCoroutine());
        }

        /// <summary>
        /// Strips the avatar down to the categories listed in m_AvatarTakenOffCalegory. For
        /// example, if that set holds only body and face categories, only the slot's codes in those
        /// categories are kept.
        /// </summary>
        IEnumerator NakedCoroutine()
        {
            yield return new WaitWhile(() => m_IsAttach == true);

            this.RemoveAllAvatar(true);
            
            Proto.User.AvatarCode[] take_code = new Proto.User.AvatarCode[0];

            // 現在の表示アバターの取得
            Proto.User.AvatarCode[] code_data = CoordeModel.Instance.GetNowSlot.avatar_code_data;

            // Each slot code is looked up in the avatar master by its avatar_id, and kept when its
            // category_id matches a listed category.
            foreach (Proto.User.AvatarCode avatar_code in code_data)
            {
                Master.Avatar.AvatarIndex.Avatar avatar = AvatarIndexMasterData.Instance[avatar_code.avatar_id];

                foreach (Game.Avatar.Category cate in coordeCategoryData.m_AvatarTakenOffCalegory)
                {
                    if ((int)cate == avatar.category_id)
                    {
                        // The array grows by one element per match. This keeps the slot's original
                        // order in take_code.
                        Array.Resize<Proto.User.AvatarCode>(ref take_code, take_code.Length + 1);
                        take_code[take_code.Length - 1] = avatar_code;
                    }
                }
            }

            m_CoordeData = CoordeData.Create(take_code);
            m_Coordinator.AttachCoorde(m_CoordeData, null);

            m_ResetCoroutine = null;
        }

        /// <summary>
        /// Toggle handler for switching between Fashion and Interior. The toggle's GameObject name
        /// must equal a Gacha.Type member name, or Enum.Parse throws.
        /// </summary>
        public void OnToggleChanged(GameObject gobj)
        {
            Toggle toggle = gobj.GetComponent<Toggle>();
            // Only the toggle being switched on acts, so the paired switch-off event does not
            // reselect.
            if (toggle != null && toggle.isOn == true)
            {
                m_Select = (Gacha.Type)Enum.Parse(typeof(Gacha.Type), toggle.name);
                m_SelectView.ItemDataSource = m_ItemList[m_Select];
                m_SelectView.ItemResetScrollPosition();
                m_Kisekae_BG.gameObject.SetActive(m_Select == Gacha.Type.Fashion);

                m_AvatarViewRoot.SetActive(m_Select == Gacha.Type.Fashion);
                m_AvatarRender  .SetActive(m_Select == Gacha.Type.Fashion);
                m_RoomViewRoot.SetActive(m_Select == Gacha.Type.Interior);
                m_RoomRender.SetActive(m_Select == Gacha.Type.Interior);
                m_RoomButton.gameObject.SetActive(m_Select == Gacha.Type.Interior);
                m_FashionButton.gameObject.SetActive(m_Select == Gacha.Type.Fashion);
                m_ResetButton.gameObject.SetActive(m_Select == Gacha.Type.Fashion);
                m_NakedButton.gameObject.SetActive(m_Select == Gacha.Type.Fashion);

                CreatePricePanel();
            }
        }

        /// <summary>
        /// Single draw. CreatePricePanel prices it with latest_price(1).
        /// </summary>
        public void OnExecuteClicked()
        {
            Confirm(Gacha.Times.Tanpatsu);
        }

        /// <summary>
        /// Five-draw. CreatePricePanel prices it as price × 5 and latest_price(5).
        /// </summary>
        public void OnExecute5Clicked()
        {
            Confirm(Gacha.Times.Renzoku);
        }

        /// <summary>
        /// Puts everything the confirm page needs into the table. OnStateBack later reads the same
        /// keys back from scene.param.
        /// </summary>
        private void Confirm(Gacha.Times times)
        {
            ParamTable(this, GACHA_THEME, m_Theme);
            ParamTable(this, "gacha_info", m_Info[m_Select]);
            ParamTable(this, "gacha_type", m_Select);
            ParamTable(this, "gacha_times", times);

            GotoNext("GachaConfirm");
        }
        #endregion

        #region ItemSelectionView
        /// <summary>
        /// Fills one row of the selection view. It starts a lazy icon load when none is cached,
        /// sets the rarity, and shows the owned mark when the item id is in the player's avatar or
        /// furniture list.
        /// </summary>
        private void OnUpdateItem(int index, ItemSelectionViewItem.IItem item, ItemSelectionViewItem inthis)
        {
            GachaItemListData.Item data = item as GachaItemListData.Item;
            // First throws if the row has no entry with this index.
            ItemSelectionViewItem.Item selectorItem = inthis.items.First(i => i.index == index);
            bool icon = false;

            if(data.item_type == ItemType.Avatar)
            {
                if(data.GetIcon() == null) Singleton<IconLoader>.Instance.LoadAvatarPartsIcon(data, data.item_info.id);
                selectorItem.m_Status.m_Rare = (int)data.item_info.rare;

                icon = Singleton<CoordeModel>.Instance.avatarList.FirstOrDefault(a => a.avatar_id == data.item_info.id) != null;
            }
            else if(data.item_type == ItemType.Room)
            {
                if(data.GetIcon() == null) Singleton<IconLoader>.Instance.LoadRoomIcon(data, data.item_info.id, -1);
                selectorItem.m_Status.m_Rare = (int)data.item_info.rare;

                icon = Singleton<RoomServerDataModel>.Instance.furnitureList.FirstOrDefault(f => f.furniture_id == data.item_info.id) != null;
            }

            selectorItem.m_PossesseIcon.SetActive(icon);
        }
        /// <summary>
        /// A long press (lf) opens the item detail page for any item type. A plain tap tries on
        /// avatar items only; room items do nothing on tap.
        /// </summary>
        private void OnClickItem(int index, GameObject obj, ItemSelectionViewItem.Item uiitem, bool lf)
        {
            // ガチャに抽選されているアイテム一覧
            GachaItemListData.Item data = m_ItemList[m_Select][index];

            // ガチャ履歴DB更新
            uiitem.InfoOn();

            if (lf == true)
            {
                ItemDetail.ItemInfo info   = new ItemDetail.ItemInfo();

                // 仕様一時変更・今回はshopから遷移した状態
                info.type = data.item_type; // 本来はdata.item_typeに指定

                info.id                    = data.id;           // サーバーから持ってきた、夢渡りごとのガチャアイテムコード・ガチャ専用
                info.item_id               = data.item_id;      // サーバーから持ってきた、個別のアイテムID
                info.wishActive            = true;
                info.sameActive            = false;
                info.m_lock                = false;
                info.mItemData             = null;
                // Existing comment covers the value. The detail page receives it as the
                // acquisition-source flag.
                info.dist_flag = 3;     // 入手できる場所フラグ・入手はガチャから（干渉IF仕様時はHard17Main参照）(Shopからの遷移はnullとする）
                info.gacha_name            = m_Theme.name;
               

                ParamTable(this, "ITEM_INFO", info);
                GotoNext("ItemDetail");
            }
            else if (data.item_type == ItemType.Avatar)
            {
                // 着替え中は無効にする
                if (m_IsAttach == true) return;
                // Set before the async calls start and cleared in the innermost callback. This
                // keeps the reset and naked coroutines waiting meanwhile.
                m_IsAttach = true;

                // アバターの取得
                Master.Avatar.AvatarIndex.Avatar avatar = AvatarIndexMasterData.Instance[data.item_id];

                // Two nested callbacks: first get the items that conflict with this category and
                // prefab, then create the new item, then detach the conflicts and attach it.
                m_CoordeData.GetDetouchAvatarList(avatar.category_id, avatar.prefab_name, (list) =>
                {
                    m_CoordeData.AttachAvatarItem(avatar.category_id, 0, avatar.id, avatar.prefab_name, 0, (item) =>
                    {
                        // 装備を外す（それ以外は付け続ける）
                        foreach (CoordeData.Info coorde in list)
                        {
                            m_Coordinator.DetouchAvatarItem(coorde.data);
                        }

                        // アバターの脱着
                        m_Coordinator.AttachAvatarItem(item, true);

                        Game.Avatar.Category cate = (Game.Avatar.Category)avatar.category_id;
                        // Hair and eyebrow items get color index 0 applied after attaching.
                        if (cate == Game.Avatar.Category._15_hair || cate == Game.Avatar.Category._14_eyebrow)
                        {
                            m_Coordinator.ChangeColor(0, cate);
                        }
                        // Cleared only after the attach has run, which re-enables taps and lets
                        // waiting coroutines continue.
                        m_IsAttach = false;
                    });
                });
            }
        }
        #endregion

        #region Furniture
        /// <summary>
        /// Called by the room model once initialization ends. It turns its house, furniture, deco
        /// and frame data into view items, then sets up the pet.
        /// </summary>
        private void OnInit()
        {
            // 床と壁紙
            List<HouseItemView.IItem> houseDst = new List<HouseItemView.IItem>();
            foreach (KeyValuePair<Game.FurnitureShop.Category, IItem> dict in m_RoomModel.houseItemDict)
            {
                HouseItem houseItem = dict.Value as HouseItem;
                HouseItemData houseData = houseItem.detail as HouseItemData;

                MyPageViewModel.HouseViewItem viewItem = new MyPageViewModel.HouseViewItem() {
                    skeletonRenderer = houseData.skeletonRenderer,
                    category = houseItem.category
                };
                houseDst.Add(viewItem);
            }
            m_HouseItemView.DataSource = houseDst;

            // 家具
            foreach (IItem item in m_RoomModel.roomItemList)
            {
                RoomItemData data = item.detail as RoomItemData;
                // Each furniture item gets its own skeleton instance, because the view places it
                // at the item's x, y with its width, depth and inverse.
                SkeletonRenderer skltn = Instantiate<SkeletonRenderer>(data.skeletonObject);

                //Ver2.3 サイズ変更調査用BoundingBox
                Utility.CreatePolygonCollider2DByBoundingBox(skltn.gameObject, skltn.skeleton, data.colliderSlotName);

                m_RoomItemView.AddItem(item, skltn, new Vector3(item.x, item.y), data.width, data.depth, item.inverse);
            }

            // 置物
            List<DecoItemView.IItem> decoDst = new List<DecoItemView.IItem>();
            List<IItem> decoSrc = m_RoomModel.decoItemList;
            foreach (IItem item in decoSrc)
            {
                DecoItem decoItem = item as DecoItem;
                DecoItemData decoData = decoItem.detail as DecoItemData;

                MyPageViewModel.DecoViewItem viewItem = new MyPageViewModel.DecoViewItem() {
                    skeletonRenderer = decoData.getSkeletonRenderer(item.decoId),
                    category = decoData.category,
                    colliderSlotName = decoData.getColliderSlotName(item.decoId),
                    pos = new Vector2(item.x, item.y),
                    rotate = item.rotate,
                    scale = Utility.GetDecoScale(item.scale),
                    inverse = item.inverse,
                    item = item
                };
                decoDst.Add(viewItem);
            }
            m_DecoItemView.DataSource = decoDst;

            // 絵画
            List<FrameItemView.IItem> frameDst = new List<FrameItemView.IItem>();
            foreach (IItem item in m_RoomModel.frameItemList)
            {
                FrameItem frameItem = item as FrameItem;
                FrameItemData frameData = frameItem.detail as FrameItemData;

                MyPageViewModel.FrameViewItem viewItem = new MyPageViewModel.FrameViewItem() {
                    skeletonRenderer = frameData.skeletonRenderer,
                    category = frameItem.category
                };
                frameDst.Add(viewItem);
            }
            m_FrameItemView.DataSource = frameDst;

            // ペット
            InitPet(m_Info[Gacha.Type.Interior].furniture_code.petData, m_PetObj.GetComponent<Pet>());
        }

        /// <summary>
        /// Builds the pet from a furniture code entry. A null entry leaves the pet untouched.
        /// </summary>
        private void InitPet(FurnitureCodeItem petData, Pet pet)
        {
            if (petData == null)
            {
                return;
            }

            Master.Room.FurnitureShopIndexData.Furniture furnitureIndex = FurnitureShopIndexMasterData.Instance[petData.furniture_id];
            Master.FurnitureShop.FurnitureShopSubCategorysData.Category subcategory = Master.FurnitureShop.FurnitureShopSubCategorysMasterData.ConvertCategory(furnitureIndex.category_id);

            // Item creation finishes through a callback. The pet is given the skeleton data only
            // when the created item's detail is PetItemData.
            Utility.CreateItem(furnitureIndex.prefab_name, petData, FurnitureShop.Kind.Pet, subcategory, false, -1, (item, code, nocheckattachf) =>
            {
                PetItem petItem = item as PetItem;
                PetItemData petItemData = petItem.detail as PetItemData;

                if (petItemData != null)
                {
                    pet.SetPetData(null, petItemData.skeletonRenderer.skeletonDataAsset);
                }
            });
        }
        #endregion
        
        public void OnWebButtonClicked()
        {
            // The probability page URL is the static base URL plus a path built from the theme id.
            SingletonMonoBehaviour<GameSystem.Web.WebManager>.instance.Show(Game.Network.Apis.GetStaticURL() + string.Format("option/html/gacha_kakuritsu/{0}.html", m_Theme.id), null);
        }

        // 値段の表示
        private void CreatePricePanel()
        {
            // True while the tutorial navigator exists and the Gacha tutorial flag is still unset.
            // In that case both price panels are hidden.
            bool isChecked = false;
            if (SingletonMonoBehaviour<TutorialNavi5>.isInstance)
            {
                isChecked = ((TutorialNaviManager.Instance.QFlag & TutorialQuestFlag.Gacha) == 0);
            }

            if (!isChecked)
            {
                // ガチャ価格設定
                m_TanPanel_BasePrice.text = m_Info[m_Select].price.ToString();
                m_TanPanel_DiscountPrice.text = m_Info[m_Select].latest_price(1).ToString();

                // For example, with price 300, the base for five draws shows 1500, and the
                // five-draw panel appears only if latest_price(5) is not 1500.
                m_RenPanel_BasePrice.text = (m_Info[m_Select].price * 5).ToString();
                m_RenPanel_DiscountPrice.text = m_Info[m_Select].latest_price(5).ToString();

                // 単発の割引表示の場合
                if (m_Info[m_Select].latest_price(1) != m_Info[m_Select].price)
                {
                    int num = m_Info[m_Select].gacha_normal_count;
                    // The count is capped at 3. Only 0, 1 or 2 pick a text entry; at 3 or more the
                    // message keeps its existing text.
                    if (num > 3)
                    {
                        num = 3;
                    }
                    if (num < 3)
                    {
                        m_TanPanel_NumberMes.text = Texts.@get(Texts.Category.Gacha, Texts.Family.Etc, num);
                    }
                    m_TanPanel.SetActive(true);
                }
                else
                {
                    m_TanPanel.SetActive(false);
                }

                // 5連の割引表示の場合
                if (m_Info[m_Select].latest_price(5) != (m_Info[m_Select].price * 5))
                {
                    m_RenPanel.SetActive(true);
                }
                else
                {
                    m_RenPanel.SetActive(false);
                }
            }
            else
            {
                m_TanPanel.SetActive(false);
                m_RenPanel.SetActive(false);
            }
        }
    }
}
