/*
 * Runs an avatar dress-up page. It loads the current slot's avatar codes into a CoordeData,
 * attaches them to the model through the AvatarCoordinator, and lists owned AvatarInventory
 * entries by category and family tab in an ItemSelectionView. Tapping a row attaches or detaches
 * parts, updates the use flags in the model's avatar list, and can open a color picker for
 * color-selectable categories. The centre button captures body and face images and saves the
 * outfit through CoordeModel; favorite slots can also be added, applied or deleted. Handlers are
 * subscribed in OnEnable and removed in OnDisable and OnDestroy, and most actions exit early when
 * TouchMask(true) returns true.
 */
namespace Game.Avatar.Coorde
{

using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using GameSystem.UI;
using GameSystem.Pattern;
using Game.Asset;
using Proto.User;
using static Proto.AvatarBag.List;
using static Proto.Coorde.List;
using Game.Page;
using ItemDetail = Game.Page.ItemDetail;
using IItem = GameSystem.UI.ItemSelectionViewItem.IItem;
using GameSystem;
using Game.Common.UI;
using Game.AccountManage;
using UnityEngine.Purchasing;
using Stores;
using DG.Tweening;
using Game.UI;

[System.Serializable]
public class CoordeViewModel : Game.Page.PageBehaviour
{
    /// <summary>
    /// Parameter-table key; when it is present, Awake makes the shop button non-interactable.
    /// </summary>
    public const string GACHA_IN = "GACHA_IN";
    /// <summary>
    /// Key under which HideComplete writes m_IsSaveCoorde into the previous scene's parameters.
    /// </summary>
    public const string IS_SAVE = "COORDE_IS_SAVE";

    /// <summary>
    /// In tutorial mode, Initialize uses m_AvatarCode instead of the saved slot, the centre button
    /// saves without confirmation, and family tabs pick the camera themselves.
    /// </summary>
    [SerializeField]
    private bool m_Tutorial = false;

    [SerializeField]
    private TutorialCoordeTest m_TutorialScr = null;

    /// <summary>
    /// チュートリアル時の終了コールバック
    /// </summary>
    public System.Action m_TutorialCallback;

    /// <summary>
    /// Set in Awake from the "AVATAR_CODE" parameter, and only when "AVATAR_ID" is present and a
    /// tutorial script is assigned; Initialize uses it only in tutorial mode.
    /// </summary>
    private Proto.User.AvatarCode[] m_AvatarCode = null;

    /// <summary>
    /// Tab data exposing a sprite, a background and a list of families; GetTabPrefab returns null,
    /// so no custom tab prefab is supplied.
    /// </summary>
    [System.Serializable]
    public class CoordeCategory : ItemSelectionTabItem.IItem
    {
        public Sprite image;
        public Sprite background;
        public List<CoordeFamily> family;

        public Sprite GetImage() { return image; }
        public Sprite GetBackGroundImage() { return background; }
        public GameObject GetTabPrefab() { return null; }
    }

    /// <summary>
    /// Family tab data whose categorys array decides which inventory entries a family lists.
    /// </summary>
    [System.Serializable]
    public class CoordeFamily : ItemSelectionTabItem.IItem
    {
        public Sprite image;
        public Sprite background;
        public Category[] categorys;

        public Sprite GetImage() { return image; }
        public Sprite GetBackGroundImage() { return background; }
        public GameObject GetTabPrefab() { return null; }
    }

    [SerializeField]
    private ItemSelectionView view;

    [SerializeField]
    private ColorSelectionView colorView;

    [SerializeField]
    private AvatarCoordinator coordinator;

    [SerializeField]
    private CoordeCategoryData coordeCategoryData;

    [SerializeField]
    private List<CoordeCategoryData.CoordeCategory> categoryList = new List<CoordeCategoryData.CoordeCategory>();

    /// <summary>
    /// Category picked by the last OnClickCategoryTab; OnClickFamilyTab does nothing while it is
    /// null.
    /// </summary>
    [SerializeField]
    private CoordeCategoryData.CoordeCategory m_latestCategory = null;

    /// <summary>
    /// Index of the family tab whose list was last built, or -1 after InitItemTab; reset and
    /// take-off rebuild this tab only when it is 0 or more.
    /// </summary>
    private int m_latestCategoryIndex = -1;

    [SerializeField]
    private List<ColorSelectionView.Item> colorList = new List<ColorSelectionView.Item>();

    [SerializeField]
    private Avatar avatar;

    [SerializeField]
    private Camera faceCamera;

    [SerializeField]
    private Camera bodyCamera;

    [SerializeField]
    private Camera m_RenderCamera;

    [SerializeField]
    private GameSystem.Camera.ScreenCaputureCamera2 captureCamera;

    [SerializeField]
    private inputControl m_InputScript;

    [SerializeField]
    private Texture2D m_FavoTexture = null;
    [SerializeField]
    private RectTransform m_ItemTrans = null;

    [SerializeField]
    private Transform m_AvatarTrans = null;
    [SerializeField]
    private Canvas m_BaseCanvas = null;

    /// <summary>
    /// Current data source of the item view; OnClickItem and OnLongClick index into it with the row
    /// index the view reports.
    /// </summary>
    private List<IItem> items = new List<IItem>();

    private CoordeModel model;

    /// <summary>
    /// Outfit being edited, keyed by Category in coordinates; several paths replace it wholesale
    /// through CoordeData.Create.
    /// </summary>
    public CoordeData coordeData = new CoordeData();

    /// <summary>
    /// Categories that allow the color picker, copied from the coordinator in Initialize.
    /// </summary>
    private List<Category> colorSelecttionCategorys;

    /// <summary>
    /// Category the color picker recolors; SwitchColorSelectionView updates it whenever the picker
    /// is shown.
    /// </summary>
    private Category edittingColorCategory = Category._15_hair;

    private List<WearFavorite> m_nowFavoList = new List<WearFavorite>();

    private bool m_LockLongTap = false;

    /// <summary>
    /// Avatar ids in this array never open the color picker and are not recolored when SetAvatar
    /// attaches them.
    /// </summary>
    public int[] not_colorchange_ids = new int[] { 671,808 };
    private bool m_FirstCoorde = false;

    private bool m_IsSaveCoorde = false;

    /// <summary>
    /// Categories for which tapping an already attached item opens the color picker instead of
    /// detaching it.
    /// </summary>
    private Category[] check_Color_category = new Category[] { Category._14_eyebrow, Category._15_hair };

    /// <summary>
    /// 新規入手フラグリスト
    /// 
    /// </summary>
    private List<AvatarInventory> m_NewFlagList = new List<AvatarInventory>();


    /// <summary>
    /// Index of the selected category tab; OnClickFamilyTab and the list builders read the family
    /// from categoryList at this index.
    /// </summary>
    private int categoryIndex;

    /// <summary>
    /// Skin color index taken from the code whose master category id is 38; it indexes
    /// avatar.m_SkinColor and marks the used frame in the skin panel. Starts at -1.
    /// </summary>
    public int m_NowAvatarColorIndex = -1;

    public bool m_NowSelectFaceCamera = false;

    /// <summary>
    /// Row widgets indexed by item position, filled by OnUpdateItem and cleared whenever a list is
    /// rebuilt.
    /// </summary>
    List<ItemSelectionViewItem.Item> m_UIItem = new List<ItemSelectionViewItem.Item>();

    /// <summary>
    /// Categories of the selected family tab; the SystemFavorite and SystemWear entries switch how
    /// rows are drawn and how taps are handled.
    /// </summary>
    Category[] m_NowCategory = new Category[]{ Category.None};

    [SerializeField]
    private UnityEngine.UI.Button m_Shop;

    [SerializeField]
    private GameObject m_TouchMask;

    /// <summary>
    /// Reads the parameters passed by the previous page before Start runs Initialize.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        var shopcall = true;

        // Arriving from a gacha or from the shop leaves the shop button disabled.
        if (DontDestroyClass.ParamTable(this).ContainsKey(CoordeViewModel.GACHA_IN))
        {
            shopcall = false;
        }

        if (DontDestroyClass.ParamTable(this).ContainsKey(ShopItemSelectionViewModel.KEY_SHOPCALL))
        {
            shopcall = false;
        }

        // On return from another page in the tutorial, the script is told which avatar index to
        // reselect, and any passed avatar codes are kept for Initialize.
        if (DontDestroyClass.ParamTable(this).ContainsKey("AVATAR_ID") && m_TutorialScr != null)
        {
            m_TutorialScr.m_ReturnCoordeSelect = true;

            m_TutorialScr.m_ReturnCoordeSelectIndex = DontDestroyClass.ParamTable<int>(this, "AVATAR_ID");
            if (DontDestroyClass.ParamTable(this).ContainsKey("AVATAR_CODE"))
            {
                m_AvatarCode = DontDestroyClass.ParamTable<Proto.User.AvatarCode[]>(this, "AVATAR_CODE");
            }
        }
        TouchMask(false);

        if (m_Shop != null)
            m_Shop.interactable = shopcall;
    }

    /// <summary>
    /// Runs from Start. The mask is switched on first and released once the initial outfit has
    /// finished attaching.
    /// </summary>
    void Initialize()
    {
        TouchMask(true);
        model = Singleton<CoordeModel>.Instance;

        AvatarCode[] model_code_data = model.GetNowSlot.avatar_code_data;
        m_StockResetCoorde = model.GetNowSlot.avatar_code_data;
        
        // Tutorial mode with passed codes shows those codes; tutorial mode without codes attaches
        // nothing and releases the mask immediately.
        if (m_Tutorial && m_AvatarCode != null)
        {
            model_code_data = m_AvatarCode;
        }
        else if (m_Tutorial && m_AvatarCode == null)
        {
            model_code_data = null;
            TouchMask(false);
        }

        // The mask is released inside the attach callback, so input stays blocked until the
        // coordinator has finished attaching.
        if(model_code_data != null)
        {
            DefaultCoorde(model_code_data, 
                () =>{
                    TouchMask(false);
                });
        }
        

        colorSelecttionCategorys = coordinator.colorSelecttionCategorys;

        // Input on the avatar is turned off through m_InputScript.
        m_InputScript.InActive();

        m_NewFlagList.Clear();

        categoryList = coordeCategoryData.categoryList;
        view.CategoryDataSource = categoryList;

        //最初の大区分の中区分セットを表示
        if (categoryList[0] != null) {
            view.FamilyDataSource = categoryList[0].family;
        }

        colorView.DataSource = colorList;
        colorView.gameObject.SetActive(false);
    }
    
    //default coorde
    public void DefaultCoorde(AvatarCode[] avatarcode, Action endfunc = null)
    {
        coordeData = CoordeData.Create(avatarcode);


        

        foreach (AvatarCode p in avatarcode)
        {
            // Category id 38 is the one this class writes to Category._38_skin, so its color is
            // the skin color index.
            if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[p.avatar_id].category_id == 38)
            {
                //色番号を保持
                m_NowAvatarColorIndex = (int)p.color;
            }
        }

        AttachCoorde(coordeData, avatarcode, endfunc);
    }

    /// <summary>
    /// Asks coordeData for the recolored item and attaches it. The stored color and the coordinator
    /// color are updated only if the category is still in coordinates when the callback runs.
    /// </summary>
    private static void ChangeColor(int colorIndex, CoordeData coordeData, AvatarCoordinator coordinator, Category edittingColorCategory)
    {
        coordeData.GetChangeColor(edittingColorCategory, colorIndex, (item) =>
        {
            coordinator.AttachAvatarItem(item, true);
            if (coordeData.coordinates.ContainsKey(edittingColorCategory))
            {
                coordeData.coordinates[edittingColorCategory].color = (int)colorIndex;
                coordinator.ChangeColor((int)colorIndex, edittingColorCategory);
            }
        });
    }

    /// <summary>
    /// Counts distinct categories over all infos. For example, infos covering {hair} and {hair,
    /// ear} give 2.
    /// </summary>
    private static int DetouchedAvatarCount(List<CoordeData.Info> list)
    {
        Dictionary<Category, int> count = new Dictionary<Category, int>();

        foreach (var item in list)
        {
            foreach (var category in item.data.Categorys)
            {
                count[category] = 0;
            }
        }

        return count.Count;
    }


    /// <summary>
    /// Forwards to the GameManager; callers treat a true result as a reason to stop before doing
    /// anything.
    /// </summary>
    public bool TouchMask(bool onoffflag)
    {
        return GameSystem.GameManager.Instance.TouchMask(onoffflag);
    }


    /// <summary>
    /// Copies the body camera's size and position into the render camera, so only m_RenderCamera is
    /// actually used for rendering.
    /// </summary>
    void ActiveBodyCamera()
    {
        m_RenderCamera.orthographicSize = bodyCamera.orthographicSize;
        m_RenderCamera.transform.position = bodyCamera.transform.position;

        m_NowSelectFaceCamera = false;
    }

    void ActiveFaceCamera()
    {
        m_RenderCamera.orthographicSize = faceCamera.orthographicSize;
        m_RenderCamera.transform.position = faceCamera.transform.position;

        m_NowSelectFaceCamera = true;
    }

    /// <summary>
    /// Showing needs no animation, so it reports completion at once.
    /// </summary>
    override protected void Show()
    {
        this.ShowComplete();
    }

    /// <summary>
    /// Hiding goes through the ReturnMainMenu confirmation instead of hiding directly.
    /// </summary>
    override protected void Hide()
    {
        ReturnMainMenu();
    }

    /// <summary>
    /// Writes the save flag for the previous scene. If no new flags were cleared, it finishes at
    /// once; otherwise it reports the cleared ids to the server first.
    /// </summary>
    override protected void HideComplete()
    {

        string avatar_ids = null;
        scene.oldScene.param [IS_SAVE] = m_IsSaveCoorde;
        if (m_NewFlagList.Count == 0)
        {
            base.HideComplete();
            return;
        }
        // Joins inventory ids with commas. For example, ids 5, 9 and 12 give "5,9,12"; in C#,
        // adding a string to the null start yields that string.
        for (int i = 0; i < m_NewFlagList.Count; i++)
        {
            avatar_ids += m_NewFlagList[i].id.ToString();
            if (i != m_NewFlagList.Count - 1)
                avatar_ids += ",";
        }

        // base.HideComplete runs only in the response callback, so the page stays until the server
        // answers, whatever the status.
        Game.Network.Apis.AvatarRoom.ChangeNew(Game.Network.Apis.AvatarRoom.Type.Avatar, avatar_ids, (status) =>
        {
            base.HideComplete();
        }
        );
    }

    // Use this for initialization
    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Resets the favorite selection so the delete button does nothing until a favorite is applied
    /// again, then subscribes all view and picker events.
    /// </summary>
    void OnEnable()
    {
        m_latestFavoIndex = -1;
        view.onUpdateItem += OnUpdateItem;
        view.onClickItem += OnClickItem;
        view.onClickCenterButton += OnClickCenterButton;
        view.onClickFamilyTab += OnClickFamilyTab;
        view.onClickCategoryTab += OnClickCategoryTab;
        view.onAddButton += FavoAddJob;
        view.onCloseButton += FavoCloseJob;
        colorView.onClickItem += OnColorClicked;


        // The centre button text comes from the coorde UI texts normally and from the title dialog
        // texts in tutorial mode.
        if (!m_Tutorial)
        {
            view.centerButtonTextString = Texts.get(Texts.Category.Coorde, Texts.Family.UI, 0);
        }
        else
        {
            view.centerButtonTextString = Texts.get(Texts.Category.Title, Texts.Family.Dialog, 6);
        }
    }
    void OnDisable()
    {
        RemoveEvent();
    }

	/// <summary>
	/// Removing handlers again here is harmless: removing a delegate that is not subscribed has no
	/// effect.
	/// </summary>
	void OnDestroy ()
	{
        RemoveEvent();
        base.OnDestroy();
	}

	public override void OnStateBack()
	{
        base.OnStateBack();
	}

    void RemoveEvent()
    {
        view.onCloseButton -= FavoCloseJob;
        view.onAddButton -= FavoAddJob;
        view.onUpdateItem -= OnUpdateItem;
        view.onClickItem -= OnClickItem;
        view.onClickCenterButton -= OnClickCenterButton;
        view.onClickFamilyTab -= OnClickFamilyTab;
        view.onClickCategoryTab -= OnClickCategoryTab;
        colorView.onClickItem -= OnColorClicked;
    }
    /// <summary>
    /// Called by the view for each visible row. It finds the row widget whose index matches, stores
    /// it in m_UIItem, and styles it by the active list type.
    /// </summary>
    void OnUpdateItem(int index, IItem item, ItemSelectionViewItem inthis)
    {
        ///装備中
        ItemSelectionViewItem.Item uiitem = null;
        Color c = Color.white;
        bool calor = false;
        bool icon_active = true;
        foreach (var i_item in inthis.items)
        {
            if (i_item.index == index)
            {
                uiitem = i_item;
                break;
            }
        }
        uiitem.SetUsedFrame(false);
        // Grows m_UIItem with nulls until the index fits. For example, index 4 with Count 2 adds
        // three nulls, then slot 4 is filled.
        while (index > m_UIItem.Count - 1)
        {
            m_UIItem.Add(null);
        }
        m_UIItem[index] = uiitem;
        
        bool isfavo = false;
        bool iswear = false;
        // SystemFavorite rows are slot thumbnails, SystemWear rows are worn parts, and any other
        // tab shows owned inventory rows.
        foreach (var c_gory in m_NowCategory)
        {
            if (c_gory == Category.SystemFavorite){

                isfavo = true;
            }
            
            if (c_gory == Category.SystemWear)
            {
                iswear = true;
            }
        }
        if (!isfavo)
        {
            if (iswear)
            {
                AvatarInventory wearitem = (AvatarInventory)item;

                uiitem.SetUsedFrame(false);

                // A skin entry shows a color swatch in the current skin color instead of an icon.
                if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[wearitem.avatar_id].category_id == 38)
                {
                    c = avatar.m_SkinColor[(int)m_NowAvatarColorIndex];
                    calor = true;
                    icon_active = false;
                }

                // m_First limits icon and color setup to the first update of each widget; later
                // updates only refresh frames and loads.
                if (uiitem.m_Status.m_First)
                {
                    uiitem.SetIconEnable(icon_active);
                    uiitem.color.color = c;
                    uiitem.SetColorEnable(calor);

                    uiitem.m_Status.m_First = false;
                }

                // LoadRequestFlag keeps the icon load to one request per inventory entry across
                // scrolls and rebuilds.
                if (!wearitem.LoadRequestFlag)
                {

                    var avatardata = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[wearitem.avatar_id];


                    Singleton<IconLoader>.Instance.LoadAvatarPartsIcon(wearitem, avatardata.id);
                    wearitem.LoadRequestFlag = true;
                }


            }
            else
            {

                AvatarInventory avatar = (AvatarInventory)item;

                // Skin rows are per-color clones made by CreateSkinPanel. Each shows its
                // ColorIndex swatch and is framed only when that index equals the worn skin color.
                if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[avatar.avatar_id].category_id == 38)
                {
                    int index_color = avatar.ColorIndex;
                    
                    if (index_color < this.avatar.m_SkinColor.Count)
                    {
                        c = this.avatar.m_SkinColor[index_color];
                        calor = true;
                        icon_active = false;

                        //装備中と色の付け合わせ
                        if (m_NowAvatarColorIndex == index_color)
                        {
                            uiitem.SetUsedFrame(true);
                        }
                        else
                        {
                            uiitem.SetUsedFrame(false);
                        }
                    }

                }
                else //表情・スタイルなどは装備中
                {
                    uiitem.color.color = Color.white;
                    
                    // view_use_flag marks rows whose avatar_id is in the current outfit;
                    // CreateNormalItemList and AvatarItemUseFlagStatusChange set it.
                    if (avatar.view_use_flag == true)
                    {
                        uiitem.SetUsedFrame(true);
                    }
                }
                if (uiitem.m_Status.m_First)
                {
                    if (avatar.new_flag == 1)
                    {
                        uiitem.m_Status.m_New = true;
                    }
                    uiitem.SetIconEnable(icon_active);
                    uiitem.color.color = c;
                    uiitem.SetColorEnable(calor);

                    uiitem.m_Status.m_First = false;
                    // Grouped rows from CreateNormalItemList show their total copies and unused
                    // copies.
                    if (avatar.m_NumSizeCheck)
                    {
                        int size = avatar.GetMaxItem();
                        int nouse = avatar.GetNouseItem();
                        uiitem.SetMaxnums(size, nouse);
                    }
                }
                var avatarData = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[avatar.avatar_id];

                uiitem.m_Status.m_Rare = (int)avatarData.rare;
                if (!avatar.LoadRequestFlag)
                {

                    Singleton<IconLoader>.Instance.LoadAvatarPartsIcon(avatar, avatarData.id);
                    avatar.LoadRequestFlag = true;
                }
            }
        }
        else //お気に入り画面枠表示
        {
            if (uiitem.m_Status.m_First)
            {
                uiitem.SetIconEnable(icon_active);
                uiitem.color.color = c;
                uiitem.SetColorEnable(calor);

                uiitem.m_Status.m_First = false;
            }

            // Favorite rows ask the slot to load its image again while no icon is present.
            WearFavorite wear = item as WearFavorite;
            if (wear != null)
            {
                if (wear.GetIcon() == null)
                {

                    wear.GetImage();
                }
            }
        }
    }

    /// <summary>
    /// Only inventory rows open details. The item's data is passed to the ItemDetail page under
    /// "ITEM_INFO", with the lock set and same-item display enabled.
    /// </summary>
    public void OnLongClick(int index, GameObject obj, ItemSelectionViewItem.Item uiitem)
    {
        AvatarInventory item = null;
        item = items[index] as AvatarInventory;

        if (item != null)
        {
            ItemDetail.ItemInfo info = new ItemDetail.ItemInfo();
            info.type = ItemType.Avatar;
            info.id = item.id;
            info.item_id = item.avatar_id;
            info.wishActive = false;
            info.sameActive = true;
            info.m_lock = true;
            info.mItemData = item;
            info.dist_flag = item.dist_flag;
            info.gacha_name = item.gacha_name;

            DontDestroyClass.ParamTable(this, "ITEM_INFO", info);
            GotoNext("ItemDetail", false);

        }
    }

    /// <summary>
    /// Handles a tap or long tap on a row. On the favorites tab it applies a slot; otherwise it
    /// attaches or detaches the tapped part, or opens details on a long tap.
    /// </summary>
    void OnClickItem(int index, GameObject obj, ItemSelectionViewItem.Item uiitem, bool LongTapFlag)
    {
        uiitem.m_InfoOn = true;
        colorView.gameObject.SetActive(false);
        bool isfavo = false;
        foreach (var c_gory in m_NowCategory)
        {
            if (c_gory == Category.SystemFavorite)
            {
                isfavo = true;
            }
        }
        // On the favorites tab, long taps are ignored and taps apply the slot through
        // ChangeCheckFavo; the mask is not taken here.
        if (isfavo)
        {
            if (LongTapFlag)
            {
                return;
            }
            ChangeCheckFavo(index, uiitem);
            return;
        }

        if (TouchMask(true))
        {
            return;
        }

        AvatarInventory itemData = null;

        itemData = items[index] as AvatarInventory;

        if (itemData != null)
        {
            // The first tap on a new item clears its flag locally and queues it in m_NewFlagList,
            // which HideComplete reports to the server.
            if (itemData.new_flag == 1)
            {
                itemData.new_flag = 0;
                uiitem.m_Status.m_New = false;
                m_NewFlagList.Add(itemData);
                view.ItemRefreshContent();
            }

            var avatar = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[itemData.avatar_id];

            // Tapping a skin color writes that color into the current skin entry before attaching.
            // A long tap on skin only releases the mask and opens no details.
            if (avatar.category_id == 38)
            {
                coordeData.coordinates[Category._38_skin].color = itemData.ColorIndex;

                


                if (LongTapFlag)
                {
                    TouchMask(false);
                    return;
                }
            }
            
            if (LongTapFlag)
            {
                TouchMask(false);
                OnLongClick(index, obj, uiitem);
                return;
            }
            

            // A grouped item with no unused copy that is not part of the outfit cannot be
            // attached, so a dialog is shown instead.
            if (itemData.m_NumSizeCheck && 
                itemData.GetNouseItem() == 0 && 
                !coordeData.IsAttached(itemData.id))
            {
                //none item message 4/26 
                SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(
                    Texts.get(
                        Texts.Category.Coorde, Texts.Family.Dialog, 12)
                        , () => 
                        {
                            TouchMask(false);
                        });

            }
            else
            {
			    // Prefers the copy with the same avatar_id that is already attached, so tapping a
			    // worn item acts on that copy; otherwise it takes a free copy or one worn on the
			    // current body.
			    var avatarItemData = model.avatarList.FirstOrDefault(a => a.avatar_id == itemData.avatar_id && coordeData.IsAttached(a.id)) ?? checkfreeAvatar(itemData.avatar_id);
                itemData = avatarItemData;

                // The detach list holds the outfit parts that conflict with the new part's
                // category and prefab; SetAvatar removes them from the model.
                coordeData.GetDetouchAvatarList(avatar.category_id, avatar.prefab_name, (list) =>
                {
                    SetAvatar(avatar.category_id, itemData.id, itemData.avatar_id, avatar.prefab_name, list, (retcode, retcode2, id) =>
                    {
                        if (retcode == true)
                        {
                            SetupUseFlag(retcode2, uiitem, id, itemData);
                        }
                        TouchMask(false);
                    });
                });
            }
        }
    }

    /// <summary>
    /// Applies one tapped part. The callback receives whether anything changed, the use flag to
    /// store, and the inventory id; it can be called more than once in a single call.
    /// </summary>
    private void SetAvatar(int categoryId, int id, int avatarId, string prefabName, List<CoordeData.Info> list, Action<bool,bool, int> callback) {

        Category category = (Category)categoryId;
        
        CoordeData.Info attachedInfo = coordeData.GetAttachedCategory(category);
        // A replaced part keeps the color already stored for its category, or 0 when the category
        // is empty.
        int color = coordeData.coordinates.ContainsKey(category) ? (int)coordeData.coordinates[category].color : 0;

        bool colorchange = true;

        if (0 <= System.Array.IndexOf(not_colorchange_ids, avatarId))
        {
            colorchange = false;
        }



        bool iswear = false;
        foreach (var c_gory in m_NowCategory)
        {
            if(c_gory == Category.SystemWear)
            {
                iswear = true;
            }
        }
        // The part is already worn: color categories open the picker, blocked categories refuse,
        // and anything else is detached along with its conflicting parts.
        if (coordeData.IsAttached(id))
        {
            if (category != Category._38_skin)
            {
                if (0 <= System.Array.IndexOf(check_Color_category, category))
                {
                    SwitchColorSelectionView(category, colorchange);
                }
                else
                {
                    //装備中モードの時、装備の固定部分を外さない
                    foreach (var c_gory in this.coordeCategoryData.m_BlockCategoryList)
                    {
                        if ((int)c_gory == categoryId)
                        {
                            callback(false, false, -1);
                            return;
                        }
                            
                    }
                    coordeData.DetouchAvatarItem(id);
                    
                    foreach (var item in list)
                    {
                        coordinator.DetouchAvatarItem(item.data);
                        callback(true, false, item.id);
                        TouchMask(true);
                    }
                }
            }
            else
            {
                // Re-tapping the worn skin rebuilds the whole outfit from its own code string.
                // Every part is reattached with the stored skin color and the skin index is
                // restored afterwards.
                AvatarCode[] newAvaterCode = null;
                string code = coordeData.ToAvatarCode();
                string[] data = code.Split(',');

                newAvaterCode = AvatarCode.ConvertAvatarCodeArray(data);

                RemoveAllAvatar(true);
                coordeData = CoordeData.Create(newAvaterCode);
                AttachCoorde(coordeData, newAvaterCode, () => {
                    foreach (AvatarCode p in newAvaterCode)
                    {
                        if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[p.avatar_id].category_id == 38)
                        {
                            m_NowAvatarColorIndex = (int)p.color;
                        }
                    }
                    callback(true, true, id);
                });

            }
            
        }
        else
        {
            // The category is already occupied by another part. In wear mode, blocked categories
            // refuse the swap; otherwise the old part is detached and its use flag cleared.
            if (attachedInfo != null)
            {
                //装備中モードの時、装備の固定部分を外さない
                if (iswear)
                {
                    foreach (var c_gory in this.coordeCategoryData.m_BlockCategoryList)
                    {
                        if ((int)c_gory == categoryId)
                        {
                            callback(false, false, -1);
                            return;
                        }
                    }
                }

                coordeData.DetouchAvatarItem(attachedInfo.id);
                callback(true, false, attachedInfo.id);
                TouchMask(true);
            }

            SwitchColorSelectionView(category, colorchange);
            // The visual attach happens only after coordeData has built the new part. Conflicting
            // parts are removed from the model first, then the part's categories decide how it is
            // attached.
            coordeData.AttachAvatarItem(categoryId, id, avatarId, prefabName, color, (avatar) =>
            {
                foreach (var item in list)
                {
                    coordinator.DetouchAvatarItem(item.data);
                    callback(true, false, item.id);
                    TouchMask(true);
                }
                TouchMask(true);

                Category iscategory = Category.None;

                foreach (var c_gory in avatar.Categorys)
                {
                    
                    if(c_gory == Category._23_ear)
                    {
                        iscategory = Category._23_ear;
                    }
                    if (c_gory == Category._38_skin)
                    {
                        iscategory = Category._38_skin;
                    }
                }
                

                // Ears are attached with the avatar's ear color callback; skin is attached with
                // the slot color callback, and then the outfit is rebuilt so every part takes the
                // new skin.
                if (iscategory == Category._23_ear)
                {
                    //耳チェンジコード
                    coordinator.AttachAvatarItem(avatar, true, this.avatar.ChangeEarColor);
                }
                else if(iscategory == Category._38_skin) //肌色変更を全キャラ色変更へ
                {
                    coordinator.AttachAvatarItem(avatar, true, this.avatar.ChangeSlotColor);

                    AvatarCode[] newAvaterCode = null;
                    string code = coordeData.ToAvatarCode();
                    string[] data = code.Split(',');

                    newAvaterCode = AvatarCode.ConvertAvatarCodeArray(data);

                    RemoveAllAvatar(true);
                    coordeData = CoordeData.Create(newAvaterCode);
                    AttachCoorde(coordeData, newAvaterCode, () => {
                        foreach(AvatarCode p in newAvaterCode)
                        {
                            if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[p.avatar_id].category_id == 38)
                            {
                                m_NowAvatarColorIndex = (int)p.color;
                            }
                        }
                    });
                }
                else
                {
                    coordinator.AttachAvatarItem(avatar, true);
                }

                // Applies the kept color only for color-selectable categories not in
                // not_colorchange_ids. The call at the start of this branch has already set
                // edittingColorCategory to this category.
                if (colorSelecttionCategorys.Any(_category => _category == category) &&
                    colorchange == true)
                {

                    ChangeColor(color, coordeData, coordinator, edittingColorCategory);
                }
                callback(true, true, id);
            });
        }
        // Runs as soon as the calls above return, whether or not their attach callbacks have run
        // yet.
        TouchMask(false);
    }

    /// <summary>
    /// Shows the picker only for a color-selectable category with flag true, and makes that
    /// category the one being edited. Returns whether the picker is shown.
    /// </summary>
    bool SwitchColorSelectionView(Category category, bool flag = true)
    {
        bool onoff;
        if (colorSelecttionCategorys.Any(_category => _category == category) && 
            flag)
        {
            onoff = true;
            edittingColorCategory = category;
            colorView.DataSource = colorList;
        }
        else
        {
            onoff = false;
        }
        colorView.gameObject.SetActive(onoff);
        return onoff;
    }

    /// <summary>
    /// Stops at the first category that shows the picker; if none qualifies, the last call has
    /// already hidden it.
    /// </summary>
    void SwitchColorSelectionView(Category[] categorys)
    {
        foreach (var category in categorys)
        {
            var ret = SwitchColorSelectionView(category);
            if (ret)
            {
                return;
            }
        }
        return;
    }

    /// <summary>
    /// Outside the tutorial, saving needs both a top and a bottom. Yes saves; No goes to the leave
    /// confirmation, which keeps the mask on until answered.
    /// </summary>
    public void OnClickCenterButton(GameObject obj)
    {
        if (TouchMask(true))
        {
            return;
        }




        if (!m_Tutorial)
        {
            //submit
            if (!coordeData.coordinates.ContainsKey(Category._24_top) ||
                !coordeData.coordinates.ContainsKey(Category._25_bottom))
            {
                SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 5),
                    () =>
                    {
                        TouchMask(false);
                    });
            }
            else
            {
                SingletonMonoBehaviour<PopupManager>.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 1),
                    SaveCoorde, () =>
                {
                    ReturnMainMenu();
                });
            }
        }
        else
        {
            //tutorial用なのでそのままセーブへ
            SaveCoorde();

        }
    }

    void SaveCoorde()
    {
        StartCoroutine(SaveWait());
    }

    /// <summary>
    /// Blinking is stopped so the captures never show closed eyes, and the coroutine waits for the
    /// end of the frame so rendering has finished before capturing.
    /// </summary>
    IEnumerator SaveWait()
    {
        //瞬き無効化
        avatar.StopBlink();
        yield return new WaitForEndOfFrame();

        // Capture 0 is the body image and capture 1 the face image; both are PNG-encoded and saved
        // with the outfit into the current slot.
        Texture2D bodyTexture = captureCamera.Caputure(0);
        
        Texture2D faceTexture = captureCamera.Caputure(1);
        
        byte[] bytes = bodyTexture.EncodeToPNG();
        
        byte[] bytes2 = faceTexture.EncodeToPNG();


        avatar.StartBlink();

        model.SaveCoorde(model.SlotId, coordeData, string.Empty, bytes, bytes2, (status) =>
        {
            m_IsSaveCoorde = true;

            if (!m_Tutorial)
            {
                SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 2)
                                                            , ReturnMainMenuSave);
            }
            else
            {
                // In the tutorial, the callback runs, the mask is released, and the page moves on
                // without a dialog.
                if (m_TutorialCallback != null)
                    m_TutorialCallback();
                TouchMask(false);

                GotoNext(0);
            }

        });
    }

    /// <summary>
    /// The saved codes are read before the dialog. Yes leaves the page, clears use flags without
    /// detaching visuals, and re-attaches the saved outfit; No only releases the mask.
    /// </summary>
    public void ReturnMainMenu()
    {
        model = Singleton<CoordeModel>.Instance;
        var slot = model.GetNowSlot;
        AvatarCode[] ac = slot.avatar_code_data;
        
        SingletonMonoBehaviour<PopupManager>.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 3),

        () =>
        {
            TouchMask(false);
            HideComplete();
            RemoveAllAvatar(false);
            DefaultCoorde(ac, null);

        }, () =>
        {

            TouchMask(false);
        });

    }

    /// <summary>
    /// Shown after a save. Yes leaves like ReturnMainMenu; No stays, detaches everything, and
    /// re-attaches the slot's codes, releasing the mask when done.
    /// </summary>
    public void ReturnMainMenuSave()
    {
        model = Singleton<CoordeModel>.Instance;
        var slot = model.GetNowSlot;
        AvatarCode[] ac = slot.avatar_code_data;

        SingletonMonoBehaviour<PopupManager>.Instance.OpenYesNoDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 3),

        () =>
        {
            TouchMask(false);
            HideComplete();
            RemoveAllAvatar(false);
            DefaultCoorde(ac, null);

        }, () =>
        {


            RemoveAllAvatar(true);
            DefaultCoorde(ac, () =>
            {
                TouchMask(false);
            });
        });

    }
    /// <summary>
    /// Index in m_nowFavoList of the favorite applied last, or -1; FavoCloseJob deletes this entry.
    /// </summary>
    int m_latestFavoIndex = -1;


    /// <summary>
    /// Ignores indexes beyond categoryList. Outside the tutorial, the category's FaceCameraSW picks
    /// the face or body framing, then the item list is cleared and the family tabs are replaced.
    /// </summary>
    void OnClickCategoryTab(int index, GameObject obj)
    {
        //新規追加した衣装を購入、何も操作せずにカテゴリを変えてもエラー発生していたので
        //とりあえずここに避難所を設置
        colorView.gameObject.SetActive(false);



        if (index >= categoryList.Count)
        {
            return;
        }
        categoryIndex = index;
        m_latestCategory = categoryList[index];
        if (m_latestCategory != null)
        {
            if (!m_Tutorial)
            {
                if (m_latestCategory.FaceCameraSW)
                {
                    ActiveFaceCamera();
                }
                else
                {
                    ActiveBodyCamera();
                }
            }


            InitItemTab();
            view.FamilyDataSource = m_latestCategory.family;
        }
    }


    /// <summary>
    /// Empties the item list and row widgets and forgets the family tab, so reset and take-off do
    /// not rebuild a stale list.
    /// </summary>
    void InitItemTab()
    {
        colorView.gameObject.SetActive(false);
        items.Clear();
        view.ItemDataSource = null;
        m_UIItem.Clear();

        m_latestCategoryIndex = -1;
    }

    private AvatarCode[] m_StockResetCoorde = null;
    //selectFamilyTabTarget
    void OnClickFamilyTab(int index, GameObject obj)
    {
        if (m_latestCategory != null)
        {
            view.OffFavoBotton();
            //Wear or Seve のカテゴリが移動しても変わります
            m_NowCategory = categoryList[categoryIndex].family[index].categorys;

            colorView.gameObject.SetActive(false);
            //生成するのは着せ替えアイテムをメモリに入れてから

            if (!model.initialized)
            {
                return;
            }

            if (categoryList[categoryIndex].family[index].categorys[0] == Category.SystemWear)
            {
                m_latestCategoryIndex = index;
                //着けているものを生成
                CreateWearList();
            }
            else if (categoryList[categoryIndex].family[index].categorys[0] == Category.SystemFavorite)
            {
                //スロットを生成
                m_latestCategoryIndex = index;
                view.OnFavoBotton();
                CreateActiveSlot();
            }
            else if (categoryList[categoryIndex].family[index].categorys[0] == Category._38_skin)
            {
                if (m_Tutorial)
                {
                    ActiveBodyCamera();
                }
                m_latestCategoryIndex = index;
                CreateSkinPanel(index);
            }
            else
            {
                //選択したカテゴリが色を変更できる場合のみ、色選択UIを表示する
                SwitchColorSelectionView(categoryList[categoryIndex].family[index].categorys);

                if (m_Tutorial)
                {
                    ActiveFaceCamera();
                }
                //通常アイテム生成
                m_latestCategoryIndex = index;

                CreateNormalItemList(m_latestCategoryIndex);
            }
        }
    }
    /// <summary>
    /// Lists owned entries whose master category is in the family. Copies sharing an avatar_id
    /// become one row, and rows worn in the current outfit are marked.
    /// </summary>
    void CreateNormalItemList(int index)
    {
        view.ItemDataSource = null;
        m_UIItem.Clear();

        List<IItem> nowitems = new List<IItem>();
        CreateNowWearList(nowitems);

        items.Clear();
        List<AvatarInventory> copy_avatarList = new List<AvatarInventory>();
    

    copy_avatarList = model.avatarList
            .Where(item => categoryList[categoryIndex].family[index].categorys
                .Any(category => (int)category == Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[item.avatar_id].category_id))
                .ToList();

        // Clears view_use_flag on every listed entry before the worn rows are marked again below.
        foreach (AvatarInventory c in copy_avatarList)
        {
            c.view_use_flag = false;
        }

        int itemselect = -1;

        // The first copy of each avatar_id becomes the row and keeps all copies in m_SameItem. For
        // example, three copies of one id give a single row with three entries.
        foreach (AvatarInventory item in copy_avatarList)
        {
            item.m_SameItem.Clear();
            bool issame = false;

            foreach (AvatarInventory set in items)
            {
                if (set.avatar_id == item.avatar_id)
                {
                    issame = true;
                    set.m_SameItem.Add(item);
                }
    }
            //使用中を見つける
            if (!issame)
            {
                foreach (AvatarInventory nowItem in nowitems)
{
                    if (nowItem.avatar_id == item.avatar_id)
{
                        item.view_use_flag = true;
                        //リスト外から、リスト表示位置を割り出す()
                        itemselect = items.Count;
                        // Worn rows set a scroll target from the row count before them. For
                        // example, 10 rows give (10 >> 1) - 2 = 3; the view scrolls only when the
                        // result is above 0, and the last worn match wins.
                        itemselect = (itemselect >> 1) - 2;

                }
            }


                item.m_SameItem.Add(item);
                items.Add(item);
                item.m_NumSizeCheck = true;
        }
    }

        view.ItemDataSource = items;
        if (itemselect > 0)
        {
            view.ItemPosition(itemselect);
        }
        m_UIItem.Capacity = items.Count;
    }
    void OnColorClicked(int index, GameObject obj)
    {
        ChangeColor(index, coordeData, coordinator, edittingColorCategory);
    }

    /// <summary>
    /// Resolves the outfit to codes, falling back to the saved slot when the code string is empty.
    /// The first inventory entry per code is added, with its grouping data reset.
    /// </summary>
    void CreateNowWearList(List<IItem> nowitems)
    {
        AvatarCode[] avatarCode = null;

        var code = coordeData.ToAvatarCode();

        if (string.IsNullOrEmpty(code))
        {
                avatarCode = model.GetNowSlot.avatar_code_data;
        }
        else
        {
            var data = code.Split(',');

            avatarCode = AvatarCode.ConvertAvatarCodeArray(data);
        }


        foreach (AvatarCode a in avatarCode)
        {
            foreach (var avatar in model.avatarList)
            {
                if (avatar.avatar_id == a.avatar_id)
                {
                    avatar.m_NumSizeCheck = false;
                    avatar.m_SameItem.Clear();
                    nowitems.Add(avatar);
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Builds the worn-parts list from the current outfit or the saved slot. Skin codes (category
    /// 38) are left out and the result is sorted by category.
    /// </summary>
    void CreateWearList()
    {
        items.Clear();


        AvatarCode[] avatarCode = null;

        var code = coordeData.ToAvatarCode();

        if (string.IsNullOrEmpty(code))
        {
            

                avatarCode = model.GetNowSlot.avatar_code_data;
           
        }
        else
        {
            var data = code.Split(',');

            avatarCode = AvatarCode.ConvertAvatarCodeArray(data);
        }
        

        foreach (AvatarCode a in avatarCode)
        {
            var avatarIndex = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[a.avatar_id];
            
            if (avatarIndex.category_id == 38 )
            {
                continue;
            }


            foreach (var avatar in model.avatarList)
            {
                if (avatar.avatar_id == a.avatar_id)
                {
                    avatar.m_NumSizeCheck = false;
                    avatar.m_SameItem.Clear();
                    avatar.view_use_flag = false;

                    items.Add(avatar);
                    break;
                }
            }
        }


        //装備中はcategory4ことのリストにする

        SortCategory(ref items);


        view.ItemDataSource = items;
        m_UIItem.Clear();
        m_UIItem.Capacity = items.Count;
    }

    //装備中はカテゴリ順に
    void SortCategory(ref List<IItem> list)
    {
        List<IItem> sortlist = new List<IItem>();

        foreach (var category in this.coordeCategoryData.m_AvatarCalegorySort)
        {
            List<AvatarInventory> cats = new List<AvatarInventory>();
            foreach (AvatarInventory item in list)
            {
                //idをカテゴリが入っているため、紐づけて取得
                if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[item.avatar_id].category_id == (int)category)
                {
                    cats.Add(item);
                }
            }

            cats.Sort((a, b) => a.avatar_id - b.avatar_id);

            foreach (IItem i in cats)
            {
                sortlist.Add(i);
            }
        }
        list = sortlist;
    }
    /// <summary>
    /// Makes one row per owned skin entry and skin color. For example, one entry and five colors
    /// give five clones with ColorIndex 0 to 4.
    /// </summary>
    void CreateSkinPanel(int index)
    {
        view.ItemDataSource = null;
        m_UIItem.Clear();
        items.Clear();

        List<AvatarInventory> copy_avatarList = new List<AvatarInventory>();

        foreach (var item in model.avatarList)
        {
            var avIndex = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[item.avatar_id];

            Category v1 = (Category)avIndex.category_id;

            foreach (var c in categoryList[categoryIndex].family[index].categorys)
            {
                if(v1 == c)
                {
                    copy_avatarList.Add(item);
                }
            }

        }

        if (copy_avatarList != null)
        {
            foreach (AvatarInventory item in copy_avatarList)
            {
                for (int index_a = 0; index_a < avatar.m_SkinColor.Count; index_a++)
                {
                    AvatarInventory avatar_body = new AvatarInventory();
                    item.Clone(avatar_body);

                    avatar_body.ColorIndex = index_a;

                    items.Add(avatar_body);

                }

            }

            view.ItemDataSource = items;
            //取得できるリストを数に立てる
            m_UIItem.Capacity = items.Count;
        }
    }

    /// <summary>
    /// Favorite list position i shows body-list slot i + 1, because slot 0 is skipped here and
    /// index + 1 is used everywhere a favorite is looked up.
    /// </summary>
    void CreateActiveSlot()
    {
        m_nowFavoList.Clear();
        m_FirstCoorde = true;

        int slotIndex = 0;
        foreach (Proto.User.BodyList.Slot item in model.GetNowBodyList.slot)
        {
            if (slotIndex != 0)
            {
                WearFavorite wear = new WearFavorite();
                wear.baseSlot = item;
                wear.GetImage();
                m_nowFavoList.Add(wear);
            }
            slotIndex++;
        }
        view.ItemDataSource = m_nowFavoList;
        m_UIItem.Clear();
        m_UIItem.Capacity = m_nowFavoList.Count;
    }

    /// <summary>
    /// Every code in the slot must exist in the master data and have a usable inventory copy. A
    /// missing copy is reported before a missing master entry.
    /// </summary>
    void ChangeCheckFavo(int index, ItemSelectionViewItem.Item uiitem)
    {
        WearFavorite wear = m_nowFavoList[index];
        m_latestFavoIndex = index;

        Proto.User.BodyList.Slot slot = model.GetNowBodyList.slot[index + 1];//BodyListで1スロット目が0に入っているため

        bool avatarindex_data = true;
        bool free_data = true;
        foreach (AvatarCode c_data in slot.avatar_code_data)
        {
            if (!Singleton<Master.Avatar.AvatarIndexMasterData>.Instance.CheckKey(c_data.avatar_id))
            {
                avatarindex_data = false;
            }
            var free_ava = checkfreeAvatar(c_data.avatar_id);

            if (free_ava == null)
            {
                free_data = false;
            }
        }
        if (!free_data)
        {
            UnfreeFavo(index, uiitem);
            return;
        }
        if (!avatarindex_data)
        {
            UnchangeFavo(index, uiitem);
            return;
        }

        ChangeFavo(index, uiitem);

    }

    /// <summary>
    /// Returns the first entry in list order with this avatar_id that is unused or worn on the
    /// current body, or null when none is.
    /// </summary>
    AvatarInventory checkfreeAvatar(int avatar_id)
    {
        int bodyId = Singleton<CoordeModel>.Instance.BodyId;
        foreach (var item in model.avatarList)
        {
            if (item.use_flag == false &&
                item.avatar_id == avatar_id)
            {
                return item;
            }
            //貰ったアイテムを、装備できるボディに着けている場合は
            if (item.use_flag == true &&
                item.avatar_id == avatar_id &&
                item.body_id == bodyId)
            {
                return item;
            }
        }
        return null;
    }

/// <summary>
/// Replaces the outfit with the slot's codes, restores the skin index from them, and releases the
/// mask once the coordinator has finished.
/// </summary>
void ChangeFavo(int index, ItemSelectionViewItem.Item uiitem)
    {
        Proto.User.BodyList.Slot slot = model.GetNowBodyList.slot[index + 1];//BodyListで1スロット目が0に入っているため

        if (TouchMask(true))
        {
            return;
        }

        RemoveAllAvatar(true);
        coordeData = CoordeData.Create(slot.avatar_code_data);
        AttachCoorde(coordeData, slot.avatar_code_data, () => {
            foreach (AvatarCode p in slot.avatar_code_data)
            {
                if (Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[p.avatar_id].category_id == 38)
                {
                    m_NowAvatarColorIndex = (int)p.color;
                }
            }
            RecreateEnd();
        });
    }

    void UnchangeFavo(int index, ItemSelectionViewItem.Item uiitem)
    {
        SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 11), null);
    }

    void UnfreeFavo(int index, ItemSelectionViewItem.Item uiitem)
    {
        SingletonMonoBehaviour<PopupManager>.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Coorde, Texts.Family.Dialog, 12), null);
    }


    /// <summary>
    /// Marks each code's inventory id as used on the current body before the coordinator attaches,
    /// then forwards endfunc.
    /// </summary>
    void AttachCoorde(CoordeData coordeData, AvatarCode[] avatarCode, Action endfunc = null)
    {
        foreach (AvatarCode d in avatarCode)
        {
            AvatarItemUseFlagStatusChange(d.id, true);
        }
        coordinator.AttachCoorde(coordeData, endfunc);
    }

    /// <summary>
    /// Clears the use flag of every part in the outfit. With detachitem true it also removes the
    /// visuals and empties coordinates; with false the visuals stay, which callers then replace
    /// through DefaultCoorde.
    /// </summary>
    public void RemoveAllAvatar(bool detachitem = true)
    {
        foreach (var item in coordeData.coordinates)
        {
            CoordeData.Info info = item.Value;
            if (detachitem)
            {
                coordinator.DetouchAvatarItem(info.data);
            }
            AvatarItemUseFlagStatusChange(info.id, false);
        }

        if (detachitem)
        {
            coordeData.coordinates.Clear();
        }
    }

    private void SetupUseFlag(bool flag, ItemSelectionViewItem.Item uiitem, int id, AvatarInventory itemData)
    {
        AvatarItemUseFlagStatusChange(id, flag);
        view.ItemRefreshContent();
    }

    /// <summary>
    /// A true flag ties the entry to the current body id and a false flag sets body_id to 0;
    /// view_use_flag changes only for entries that have grouped copies.
    /// </summary>
    private void AvatarItemUseFlagStatusChange(int id, bool flag)
    {
        foreach (AvatarInventory item in model.avatarList)
        {
            if (item.id == id)
            {
                item.use_flag = flag;
                if (flag)
                {
                    item.body_id = Singleton<CoordeModel>.Instance.BodyId;

                    if (item.m_SameItem.Count > 0)
                    {
                        item.view_use_flag = true;
                    }
                }
                else
                {
                    item.body_id = 0;
                    if (item.m_SameItem.Count > 0)
                    {
                        item.view_use_flag = false;
                    }
                }
            }
        }
    }

    public void OnClickListButton()
    {
        DontDestroyClass.ParamTable(this, ItemList.SELECT_MODE_ID, ItemType.Avatar);

        GotoNext("ItemList");


    }

    /// <summary>
    /// Opens the avatar shop and tells it the call came from the coorde room.
    /// </summary>
    public void OnClickShopButton()
    {
        DontDestroyClass.ParamTable(this, ShopItemSelectionViewModel.KEY_SHOP_TYPE, ShopItemSelectionViewModel.Type.Avatar_shop);
        DontDestroyClass.ParamTable(this, ShopList.KEY_COORDEROOMCALL, true);
        GotoNext("AvatarAndFurnitureShop");

    }

    /// <summary>
    /// Discards edits by detaching everything and re-attaching the saved slot, then rebuilds the
    /// open family list so its frames match.
    /// </summary>
    public void OnClickResetButton()
    {
        if (TouchMask(true))
        {
            return;
        }

        RemoveAllAvatar(true);

        AvatarCode[] defaultCode = model.GetNowSlot.avatar_code_data;
        DefaultCoorde(defaultCode, () =>
        {
            if (m_latestCategoryIndex >= 0)
                OnClickFamilyTab(m_latestCategoryIndex, null);
            RecreateEnd();
        });
    }

    /// <summary>
    /// Keeps only saved codes whose category is in m_AvatarTakenOffCalegory, marks them used, and
    /// rebuilds the outfit from them. The skin index takes the color of the last kept code.
    /// </summary>
    public void OnClickTakenOffButton()
    {
        if (TouchMask(true))
        {
            return;
        }

        RemoveAllAvatar(true);

        AvatarCode[] codes = model.GetNowSlot.avatar_code_data;

        AvatarCode[] bodatoc = new AvatarCode[0];


        foreach (AvatarCode c in codes)
        {
        
            var avatarIndex = Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[c.avatar_id];

            foreach(var category in this.coordeCategoryData.m_AvatarTakenOffCalegory)
            {
                if (( int)category == avatarIndex.category_id)
                {
                    m_NowAvatarColorIndex = c.color;
                    // The array grows by one for each matching category entry, so a code whose
                    // category appears twice in the list is kept twice.
                    System.Array.Resize(ref bodatoc, bodatoc.Length + 1);
                    bodatoc[bodatoc.Length - 1] = c;


                    AvatarItemUseFlagStatusChange(c.id, true);
                }
            }
        }

        DefaultCoorde(bodatoc, () =>
        {
            if (m_latestCategoryIndex >= 0)
                OnClickFamilyTab(m_latestCategoryIndex, null);
            RecreateEnd();
        });
        
    }

    #region favoset

    /// <summary>
    /// Saves the current outfit as a new favorite using the face capture only. The slot number
    /// equals the current slot count, for example 4 when slots 0 to 3 exist; the favorites list is
    /// rebuilt only if its tab is open.
    /// </summary>
    private void FavoAddJob()
    {
        Texture2D faceTexture = captureCamera.Caputure(1);
        int favoSlotNum = model.GetNowBodyList.slot.Length;
        string text = Texts.get(Texts.Category.Coorde, Texts.Family.Etc, 0);
        SingletonMonoBehaviour<GameSystem.Audio.AudioManager>.Instance.PlaySe(23);

        // The caption is emptied, so the favorite is saved with an empty text.
        text = string.Empty;
        model.SaveCoorde(favoSlotNum, coordeData, text, null, faceTexture.EncodeToPNG(), (status) =>
        {
            //再生成
            bool isfavo = false;
            foreach (var c_gory in m_NowCategory)
            {
                if (c_gory == Category.SystemFavorite)
                {
                    isfavo = true;
                }
            }
            if (isfavo)
            {
                CreateActiveSlot();
            }
        });
    }

    /// <summary>
    /// Deletes the favorite applied last, using sort id index + 1 to match the body-list offset.
    /// The list is rebuilt and the selection cleared only when the status is 0.
    /// </summary>
    private void FavoCloseJob()
    {
        if (m_latestFavoIndex >= 0)
        {
            int favosortid = m_latestFavoIndex + 1;

            model.RemoveCoorde(favosortid, (status) =>
            {
                if (status == 0)
                {
                    m_latestFavoIndex = -1;
                    CreateActiveSlot();
                }
            }
            );
        }
    }

    #endregion
    /// <summary>
    /// Final completion step for the favorite, reset and take-off rebuilds; it releases the mask.
    /// </summary>
    private void RecreateEnd()
    {
        TouchMask(false);
    }
}
}
