using UnityEngine;
using UnityEngine.UI;
using Proto;
using Proto.Room;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using GameSystem;
using GameSystem.UI;
using GameSystem.Audio;
using Game.Common;
using Game.Asset;
using System;

using Master.FurnitureShop;
using Master.Room;
using Game.Page;
using static Game.Page.ItemDetail;

namespace Game.Room
{
    public class RoomItemSelectionViewModel : PageBehaviour
    {
        [SerializeField]
        private ItemSelectionView view;

        [SerializeField]
        private RoomModel model;

        [SerializeField]
        private RoomCategoryData categoryData;

        [SerializeField]
        private List<RoomCategoryData.RoomCategory> categoryList = new List<RoomCategoryData.RoomCategory>();


        //コーディネートセット表示に使用するリスト
        List<Proto.Coorde.List.WearFavorite> m_nowFavoList = new List<Proto.Coorde.List.WearFavorite>();

        //所持している家具のリスト
        List<Proto.Room.FurnitureListData.Inventory> list = new List<Proto.Room.FurnitureListData.Inventory>();

        //飾り用のアイテムリスト
        List<DecoViewItem> decoItemlist = new List<DecoViewItem>();
        public class DecoViewItem : ItemSelectionViewItem.IItem, IconLoader.IIconLoaderItem
        {
            public int index = -1;
            public FurnitureListData.Inventory inventory;

            public int id;
            public Texture2D[] decoIcons = new Texture2D[3];

            public Texture2D iconTexture
            {
                get { return decoIcons[id]; }
                set { decoIcons[id] = value; }
            }
            public Texture2D GetIcon()
            {
                return decoIcons[id];
            }

            public string GetText()
            {
                return FurnitureShopIndexMasterData.Instance[ inventory.furniture_id ].name;
            }

            public string GetInfo()
            {
                //Decoには表示しない
                return null;
            }

            public bool IsEnable
            {
                get { return inventory.IsEnable; }
            }

            public bool IsSelected
            {
                get { return inventory.IsSelected; }
            }

            public int ColorIndex
            {
                get;
                set;
            }

            public bool LoadRequestFlag
            {
                get;
                set;
            }

            public bool m_NumSizeCheck;

            public bool view_use_flag;

            public bool use_flag;
            public List<DecoViewItem> m_SameItem = new List<DecoViewItem>();

            public int GetMaxItem()
            {
                return (m_SameItem.Count < 99) ? m_SameItem.Count : 99;
            }

            public int GetNouseItem()
            {
                int num = 0;
                foreach (DecoViewItem item in m_SameItem)
                {
                    if (item.inventory.DecoUse(id))
                    {
                        num++;
                    }
                }
                num = (m_SameItem.Count - num < 99) ? m_SameItem.Count - num : 99;
                return num;
            }

            public DecoViewItem GetNouseItemData()
            {
                foreach (DecoViewItem item in m_SameItem)
                {
                    if (!item.inventory.DecoUse(id))
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        //新規アイテムのリスト
        List<Proto.Room.FurnitureListData.Inventory> m_NewFlagList = new List<Proto.Room.FurnitureListData.Inventory>();

        int m_latestSelectFavo = -1;


        RoomCategoryData.RoomCategory m_NowSelectCategoryList;
        int categoryId;
        int latestitemindex;
        Proto.Room.FurnitureCodeItem[] m_NowViewLists;  //表示している家具のリスト
        RoomCategoryData.RoomFamily m_LatestFamily;     //一番最後に選択していた家具リスト

        //段になった表示で 同じタブを変えるときにfalse
        bool m_LockLongTap = false;


        [SerializeField]
        private RoomItemView mRoomItemVew;

        [SerializeField]
        private DecoItemView mDecoItemVew;

        [SerializeField]
        GameSystem.Camera.ScreenCaputureCamera coordeCaptureCamera;

        [SerializeField]
        Common.UI.inputControl        m_InputScript;

        [SerializeField]
        private Camera TouchCamera;

        [SerializeField]
        EditorView m_EditorView;

        [SerializeField]
        Texture2D m_FavoTexture;

        [SerializeField]
        RectTransform m_ItemTrans;

        [SerializeField]
        GameObject m_TouchMask;

        private void Awake()
        {
            base.Awake();
            if ( DontDestroyClass.ParamTable(this).ContainsKey( GACHA_IN ) )
            m_Shop.interactable = false;

            if ( DontDestroyClass.ParamTable(this).ContainsKey( ShopItemSelectionViewModel.KEY_SHOPCALL ) )
            m_Shop.interactable = false;

            TouchMask( false );
        }

        private IEnumerator Start()
        {
            //▼家具情報 初期化
            bool block = false;
            RoomServerDataModel.Instance.RequestFurnitureList((ret) =>
            {
                block = true;
            });

            yield return new WaitUntil(()=>{ return block; });
            //▲家具情報 初期化



            {
                categoryList = categoryData.categoryList;
                this.view.CategoryDataSource = categoryList;
                if (categoryList[0] != null)
                    this.view.FamilyDataSource = categoryList[0].family;
            }

            m_LatestFamily = categoryList[0].family[0];

            this.model.OnInit += this.OnInit;


            m_NewFlagList.Clear();

            AspectCheck();
            yield return new WaitForEndOfFrame();
        }

        void AspectCheck()
        {
            //Androidはひとつ木で判定する
            float wariai = 1.775f;
#if UNITY_ANDROID
            wariai = 1.25f;
#endif
            float ashe = (float)Screen.height / (float)Screen.width;

            if ( ashe < wariai)
            {//ちょっと直す
                Vector3 tmp =  m_ItemTrans.localScale;
                tmp.y = 0.7f;
                m_ItemTrans.localScale = tmp;

                tmp = m_ItemTrans.position;
                float keisa = ( tmp.y / 480.0f);
                tmp.y -= (145.0f * keisa);

                m_ItemTrans.position = tmp;

            }
        }


        private void OnDestroy()
        {
            this.model.OnInit -= this.OnInit;
            this.RemoveEvent();
            base.OnDestroy();
        }

        protected override void Show()
        {
            ShowComplete();
        }

        protected override void Hide()
        {
            ReturnMainMenu();
        }

        protected override void HideComplete()
        {
            string send_param = null;

            if (m_NewFlagList.Count == 0)
            {
                base.HideComplete();
                base.GotoBack();
                return;
            }

            for (int i = 0; i < m_NewFlagList.Count; i++)
            {
                send_param += m_NewFlagList[i].id.ToString();
                if (i != m_NewFlagList.Count - 1)
                    send_param += ",";
            }

            Network.Apis.AvatarRoom.ChangeNew(
                Network.Apis.AvatarRoom.Type.Furniture,
                send_param,
                (status) =>
            {
                base.HideComplete();
                base.GotoBack();
            });
        }


        FurnitureShop.Category CheckMode()
        {
            var ch_fam = m_LatestFamily;

            FurnitureShop.Category ret = FurnitureShop.Category.None;
            if (ch_fam != null)
            {
                foreach (var ch_category in ch_fam.category)
                {
                    if (ch_category == FurnitureShop.Category.SystemWear)
                    {//未着の場合
                        ret = FurnitureShop.Category.SystemWear;
                    }
                    else if (ch_category == FurnitureShop.Category.SystemFavorite)
                    {//お気に入りの場合1
                        ret = FurnitureShop.Category.SystemFavorite;
                    }
                }
            }

            return ret;
        }

        private void OnInit()
        {
            UpdateItemDataSource(0);
        }

        private void OnEnable()
        {
            this.view.onUpdateItem += this.OnUpdateItem;
            this.view.onClickItem += this.OnClickItem;
            this.view.onClickCenterButton += this.OnClickCenterButton;
            this.view.onClickFamilyTab += this.OnClickFamilyTab;

            this.view.onClickCategoryTab += this.OnClickCategoryTab;

            //ボタン変わるらしい
            this.view.onAddButton += this.FavoAddJob;
            this.view.onCloseButton += this.FavoCloseJob;

            HedgehogTeam.EasyTouch.EasyTouch.instance.enableUIMode = false;
            HedgehogTeam.EasyTouch.EasyTouch.AddCamera(this.TouchCamera, false);
            HedgehogTeam.EasyTouch.EasyTouch.On_LongTapStart += OnLongTapStart;

            this.m_EditorView.OnClickDecisionButtonCallback += OnLongTapEndDecide;
            this.m_EditorView.onClickCancelButton += OnLongTapEndCancel;

            this.m_OnLongTapStart += this.mRoomItemVew.OnLongTapStart;
            this.m_OnLongTapStart += this.mDecoItemVew.OnLongTapStart;

            //center Text 変更
            view.centerButtonTextString = Texts.get(Texts.Category.Room, Texts.Family.UI, 0);

            m_InputScript.InActive();
        }
            
        private void OnUpdateItem(int index, ItemSelectionViewItem.IItem item, ItemSelectionViewItem inthis)
        {
            ItemSelectionViewItem.Item ButtonItem = null;

            foreach (ItemSelectionViewItem.Item ch in inthis.items)
            {
                if (ch.index == index)
                {
                    ButtonItem = ch;
                    break;
                }
            }

            ButtonItem.color.color = Color.white;
            ButtonItem.SetUsedFrame( false );

            FurnitureShop.Category ch_mode = this.CheckMode();

            switch (ch_mode)
            {
                case FurnitureShop.Category.SystemFavorite:
                    //m_nowFavoList かお気に入りだよ
                    FavoriteItem( index, item );
                    break;
                case FurnitureShop.Category.SystemWear:
                    NormalItem( index, item , ButtonItem );
                    break;
                default:
                    NormalItem( index, item , ButtonItem );
                    break;
            }
        }


        //お気に入りのアイテム表示
        void FavoriteItem( int index , ItemSelectionViewItem.IItem item )
        {
            Proto.Coorde.List.WearFavorite favoitem = item as Proto.Coorde.List.WearFavorite;

            if ( favoitem.GetIcon() == null ) favoitem.GetImage();
        }
        //未着 とかコレクションのアイテム表示
        void NormalItem( int index, ItemSelectionViewItem.IItem item , ItemSelectionViewItem.Item ButtonItem )
        {
            var furInventory = item as FurnitureListData.Inventory;

            //通常データ
            if (furInventory != null)
            {
                ButtonItem.m_Status.m_Rare = furInventory.rare;
                //初回登録に行う作業
                if ( ButtonItem.m_Status.m_First )
                {
                    if ( furInventory.new_flag == 1) ButtonItem.m_Status.m_New = true;

                    ButtonItem.m_Status.m_First = false;
                }
            
                if ( furInventory.m_NumSizeCheck )
                {
                    int maxCount = furInventory.GetMaxItem();
                    int maxnousecount = furInventory.GetNouseItem();

                    ButtonItem.SetMaxnums( maxCount , maxnousecount);

                    if (maxCount != maxnousecount)
                    {//数が違ったら枠付けちゃう
                        ButtonItem.SetUsedFrame( true );
                    }
                }

                if ( furInventory.LoadRequestFlag == false )
                {
                    IconLoader.Instance.LoadRoomIcon(furInventory, furInventory.furniture_id, -1);
                    furInventory.LoadRequestFlag = true;
                }
            }

            //飾りプレースホルダ
            var furdecoInventory = item as DecoViewItem;
            if (furdecoInventory != null)
            {
                ButtonItem.m_Status.m_Rare = furdecoInventory.inventory.rare ;
                //初回登録に行う作業
                if ( ButtonItem.m_Status.m_First )
                {
                    if ( furdecoInventory.inventory.new_flag == 1) ButtonItem.m_Status.m_New = true;

                    ButtonItem.m_Status.m_First = false;
                }


                if ( furdecoInventory.m_NumSizeCheck )
                {
                    int maxCount = furdecoInventory.GetMaxItem();
                    int maxnousecount = furdecoInventory.GetNouseItem();

                    ButtonItem.SetMaxnums( maxCount , maxnousecount);
                }

                if (furdecoInventory.view_use_flag)
                {//使用中
                    ButtonItem.SetUsedFrame( true );
                }


                if ( furdecoInventory.LoadRequestFlag == false )
                {
                    IconLoader.Instance.LoadRoomIcon(furdecoInventory, furdecoInventory.inventory.furniture_id, furdecoInventory.id );
                    furdecoInventory.LoadRequestFlag = true;
                }
            }
        }


        private void OnDisable()
        {
            this.RemoveEvent();
        }
        private void OnDestory()
        {
            this.RemoveEvent();
        }


        public override void OnStateBack()
        {
            base.OnStateBack();

            UpdateItemDataSource(this.latestitemindex);

            HedgehogTeam.EasyTouch.EasyTouch.instance.enableUIMode = false;
            HedgehogTeam.EasyTouch.EasyTouch.AddCamera(this.TouchCamera, false);
            HedgehogTeam.EasyTouch.EasyTouch.On_LongTapStart += OnLongTapStart;
        }

        public override void OnStateEnd()
        {
            HedgehogTeam.EasyTouch.EasyTouch.instance.enableUIMode = true;
            HedgehogTeam.EasyTouch.EasyTouch.RemoveCamera(this.TouchCamera);
            HedgehogTeam.EasyTouch.EasyTouch.On_LongTapStart -= OnLongTapStart;
        }

        void RemoveEvent()
        {
            this.view.onUpdateItem -= this.OnUpdateItem;
            this.view.onClickItem -= this.OnClickItem;
            this.view.onClickCenterButton -= this.OnClickCenterButton;
            this.view.onClickFamilyTab -= this.OnClickFamilyTab;

            this.view.onClickCategoryTab -= this.OnClickCategoryTab;

            //remove button change
            this.view.onAddButton -= this.FavoAddJob;
            this.view.onCloseButton -= this.FavoCloseJob;

            this.m_OnLongTapStart -= this.mDecoItemVew.OnLongTapStart;
            this.m_OnLongTapStart -= this.mRoomItemVew.OnLongTapStart;

            HedgehogTeam.EasyTouch.EasyTouch.On_LongTapStart -= OnLongTapStart;
            HedgehogTeam.EasyTouch.EasyTouch.instance.enableUIMode = true;

            this.m_EditorView.OnClickDecisionButtonCallback -= OnLongTapEndDecide;
            this.m_EditorView.onClickCancelButton -= OnLongTapEndCancel;

            HedgehogTeam.EasyTouch.EasyTouch.RemoveCamera(this.TouchCamera);
        }

        private void Update()
        {
            //unity5.5なので EasyTouch.instance.enableUIMode に値代入しないとき上手く反応しない(@_@;)
            HedgehogTeam.EasyTouch.EasyTouch.instance.enableUIMode = false;
        }

        public void OnLongClickRemove( int index, GameObject obj, ItemSelectionViewItem.Item uiitem)
        {
            Proto.Room.FurnitureCodeItem item = m_NowViewLists[index];

            ItemInfo info = new ItemInfo();
            info.type = ItemType.Room;
            info.id   = item.id;
            info.item_id = item.furniture_id;
            info.wishActive = false;
            info.sameActive = true;
            info.m_lock = true;
            info.mItemData = item.mIItem;
            var ivenInven = (item.mIItem as FurnitureListData.Inventory) ?? ((DecoViewItem)item.mIItem).inventory;
            info.dist_flag = ivenInven.dist_flag;
            info.gacha_name = ivenInven.gacha_name;
            DontDestroyClass.ParamTable(this, "ITEM_INFO", info);

            GotoNext("ItemDetail", false);
        }

        public void OnLongClick(int index, GameObject obj, ItemSelectionViewItem.Item uiitem)
        {
            Proto.Room.FurnitureListData.Inventory item;

            if (this.categoryList[this.categoryId].kind != FurnitureShop.Kind.Deco)
            {
                item = this.list[index];
            }
            else
            {
                item = this.decoItemlist[index].inventory;
            }

            ItemInfo info = new ItemInfo();
            info.type = ItemType.Room;
            info.id   = item.id;
            info.item_id = item.furniture_id;
            info.wishActive = false;
            info.sameActive = true;
            info.m_lock = true;
            info.mItemData = item;
            info.dist_flag = item.dist_flag;
            info.gacha_name = item.gacha_name;
            DontDestroyClass.ParamTable(this, "ITEM_INFO", info);

            GotoNext("ItemDetail", false);
        }

        private void OnClickItem(int index, GameObject obj,  ItemSelectionViewItem.Item uiitem , bool lf)
        {
            uiitem.m_InfoOn = true;

            FurnitureShop.Category ch_mode = CheckMode( );
            if (TouchMask( true )) return;
            switch (ch_mode)
            {
                case FurnitureShop.Category.SystemFavorite:
                    this.ChangeCheckFavo( index, uiitem );
                    break;
                case FurnitureShop.Category.SystemWear:
                    if ( lf )
                    {//長押し
                        OnLongClickRemove( index , obj , uiitem );
                        TouchMask( false );
                    }
                    else
                    {
                        RemoveOnClickItem( index, obj, uiitem );
                    }
                    break;
                default:
                    if ( lf )
                    {
                        //長押し
                        TouchMask( false );
                        OnLongClick( index, obj, uiitem );
                    }
                    else
                    {
                        if ( model.NowAllItemSize() >= 1024 )
                        {
                            PopupManager.Instance.OpenOKDialogBox(
                                Texts.get(Texts.Category.Room, Texts.Family.Dialog, 16 ), () =>
                                {
                                    TouchMask( false );
                                });
                        }
                        else
                        {
                            NormalOnClickItem( index, obj, uiitem );
                        }
                    }
                    break;
            }
        }

        void RemoveOnClickItem(int index, GameObject obj, ItemSelectionViewItem.Item uiitem)
        {
            var data = m_NowViewLists[index];
            var item = FurnitureShopIndexMasterData.Instance[data.furniture_id];

            foreach (var chcateg in categoryData.m_BlockCategoryList)
            {
                if ((int)chcateg == item.category_id)
                {
                    PopupManager.Instance.OpenOKDialogBox(
                        Texts.get(Texts.Category.Room, Texts.Family.Dialog, 6),
                        () =>
                        {
                            TouchMask( false );
                        });
                    return;
                }
            }

            this.model.RemoveAndAddItem(data);
            TouchMask( false );
        }

        void NormalOnClickItem(int index, GameObject obj, ItemSelectionViewItem.Item uiitem)
        {
            FurnitureListData.Inventory inventory = null;


            if (this.categoryList[this.categoryId].kind != FurnitureShop.Kind.Deco)
            {
                var data = this.list[index];
                var furniture = FurnitureShopIndexMasterData.Instance[data.furniture_id];

                //置くとしまえないエリア
                FurnitureShop.Category[] can_remove = {
                FurnitureShop.Category.RommScreen,
                FurnitureShop.Category.RoomBathtub,
                FurnitureShop.Category.RoomBed,
                FurnitureShop.Category.RoomCahir,
                FurnitureShop.Category.RoomCarpet,
                FurnitureShop.Category.RoomCushion,
                FurnitureShop.Category.RoomDesk,
                FurnitureShop.Category.RoomElectro,
                FurnitureShop.Category.RoomGoods,
                FurnitureShop.Category.RoomLight,
                FurnitureShop.Category.RoomPlushball,
                FurnitureShop.Category.RoomShelf,
                FurnitureShop.Category.RoomTv };

                var cate = (FurnitureShop.Category) furniture.category_id;

                //実際に置かれているか調べる
                Proto.Room.FurnitureCodeItem latetitem = null;
                Proto.Room.FurnitureCodeItem[] model_items = model.GetLatestFurniture();
                bool allclear = false;

                if ( can_remove.Contains<FurnitureShop.Category>(cate) == false )//NULL＝登録されていない
                {
                    for (int itemi = 0; itemi < model_items.Length; ++itemi)
                    {
                        if ( model_items[ itemi ].id == data.id )
                        {
                            latetitem = model_items[ itemi ];
                            break;
                        }
                    }
                }
                else
                {
                    allclear = true;
                }


                //置かれている時はそのまま置かれたものを返す
                if (latetitem != null)
                {
                    foreach (var chcateg in categoryData.m_BlockCategoryList)
                    {
                        if ((int)chcateg == furniture.category_id)
                        {
                            PopupManager.Instance.OpenOKDialogBox(
                                Texts.get(Texts.Category.Room, Texts.Family.Dialog, 6),
                                () =>
                                {
                                    TouchMask( false );
                                });
                            return;
                        }
                    }

                    this.model.RemoveAndAddItem(latetitem);
                    inventory = this.list[index];
                }
                else
                {
                    var newitem = data.GetNouseItemData();
                    //使用中いっぱいになっているアイテム
                    if ( newitem == null )
                    {
                        PopupManager.Instance.OpenOKDialogBox(
                            Texts.get(Texts.Category.Room, Texts.Family.Dialog, 15 ),
                            () =>
                            {
                                TouchMask( false );
                            });
                        return;
                    }

                    this.model.AddItem(newitem.id, furniture, (code)=>
                    {
                        inventory = newitem;

                        //未回収アイテムだったら削除
                        if (inventory.new_flag == 1)
                        {
                            inventory.new_flag = 0;
                            uiitem.m_Status.m_New = false;
                            m_NewFlagList.Add( inventory );
                            view.ItemRefreshContent();
                        }

                        TouchMask( false );
                    }, allclear, true, null, -1 );
                }
            }
            else
            {
                var newitem = this.decoItemlist[index];
                bool allclear = false;

                //使用中いっぱいになっているアイテム
                var NewDecoitem = newitem.GetNouseItemData();
                if ( NewDecoitem == null )
                {
                    PopupManager.Instance.OpenOKDialogBox(
                        Texts.get(Texts.Category.Room, Texts.Family.Dialog, 15 ),
                        () =>
                        {
                            TouchMask( false );
                        });
                    return;
                }

                var furniture = FurnitureShopIndexMasterData.Instance[NewDecoitem.inventory.furniture_id];

                model.AddItem(NewDecoitem.inventory.id, furniture, (code)=>
                {
                    inventory = NewDecoitem.inventory;
                    //更衣室→部屋 or 部屋→部屋 で使う
                    TouchMask( false );
                }, allclear, true , null , newitem.id);
            }

            if (inventory != null && inventory.new_flag == 1)
            {
                inventory.new_flag = 0;
                uiitem.m_Status.m_New = false;
                m_NewFlagList.Add( inventory );
                view.ItemRefreshContent();
            }

            TouchMask( false );
        }

        public void OnClickCenterButton(GameObject obj)
        {
            if (TouchMask( true )) return;
            PopupManager.Instance.OpenYesNoDialogBox(
                Texts.get(Texts.Category.Room, Texts.Family.Dialog, 1),
                this.Save,
                this.ReturnMainMenu);
        }

        private void Save()
        {
            this.model.SaveFurnitureCode(0, string.Empty , null, (bool result) =>
            {
                AudioManager.Instance.PlaySe(23);

                PopupManager.Instance.OpenOKDialogBox
                (
                    result ?
                        Texts.get(Texts.Category.Room, Texts.Family.Dialog, 2) :
                        Texts.get(Texts.Category.Room, Texts.Family.Dialog, 3),
                    () =>
                    {
                        ReturnMainMenu();
                    }
                );
            });
        }

        //ROOMMAINにもどる OnClickCenterButton のお話
        private void ReturnMainMenu()
        {
            PopupManager.Instance.OpenYesNoDialogBox(
                Texts.get(Texts.Category.Room, Texts.Family.Dialog, 4),
                () =>
                {
                    TouchMask( false );
                    m_EditorView.CloseEditorMenu();
                    this.model.RemoveAllItems();
                    this.HideComplete();
                },
                () =>
                {
                    TouchMask( false );
                });
        }

        private void OnClickCategoryTab(int index, GameObject obj)
        {
            //interactableで除外しているため。
            if (index >= this.categoryList.Count) return;

            this.categoryId = index;
            this.m_NowSelectCategoryList = this.categoryList[index];

            if (this.m_NowSelectCategoryList != null)
            {
                this.view.FamilyDataSource = this.m_NowSelectCategoryList.family;
            }
        }

        private void OnClickFamilyTab(int index, GameObject obj)
        {
            if (this.model.initialized)
            {
                UpdateItemDataSource(index);
            }
        }

        public void ReturnEditorView()
        {
            this.UpdateItemDataSource(this.latestitemindex);
        }

        void UpdateItemDataSource(int index)
        {
            this.latestitemindex = index;

            RoomCategoryData.RoomFamily ch_fam = this.categoryList[this.categoryId].family[index];
            this.m_LatestFamily = ch_fam;

            FurnitureShop.Category[] ch_categorys = ch_fam.category;
            


            FurnitureShop.Category ch_mode = this.CheckMode();

            this.view.OffFavoBotton();

            switch ( ch_mode )
            {
                case FurnitureShop.Category.SystemFavorite:
                    this.view.OnFavoBotton();
                    NowSelectFavorite();
                    break;
                case FurnitureShop.Category.SystemWear:
                    NowSelectFurniture();
                    break;
                default:
                    NormalItemSet( ch_categorys );
                    break;
            }
        }


        void NormalItemSet( FurnitureShop.Category[] categorys )
        {
            this.view.ItemDataSource = null;

            var latest_items = this.model.GetLatestFurnitureIItems();

            if ( this.categoryList[this.categoryId].kind != FurnitureShop.Kind.Deco )
            {//通常通り
                this.list= this.model.roomServerData.furnitureList.Where( item =>
                {
                    var furnituresetting
                        = FurnitureShopIndexMasterData.Instance[item.furniture_id];

                    return IsIncludedCategory( categorys, furnituresetting.category_id );
                }).ToList();



                foreach (var item in list)
                {
                    item.view_use_flag = false;
                }

                int max_stop_pos = - 1;
                List<FurnitureListData.Inventory> ret_list = new List<FurnitureListData.Inventory>();
                foreach (var item in list)
                {
                    item.m_SameItem.Clear();

                    bool nowdata = false;
                    foreach (var dest in ret_list)
                    {
                        if (dest.furniture_id == item.furniture_id)
                        {
                            nowdata = true;
                            dest.m_SameItem.Add(item);
                        }
                    }

                    //null == not exsited
                    if (nowdata == false)
                    {
                        foreach (var tmp_item in latest_items)
                        {
                            if (tmp_item.furnitureId == item.furniture_id)
                            {
                                item.view_use_flag = true;
                                max_stop_pos = ret_list.Count;
                                max_stop_pos = (max_stop_pos >> 1) - 2;
                            }
                        }

                        item.m_SameItem.Add(item);
                        ret_list.Add(item);
                        item.m_NumSizeCheck = true;
                    }
                }

                list = ret_list;

                this.view.ItemDataSource = this.list;
                if ( max_stop_pos > 0 ) this.view.ItemPosition( max_stop_pos );
            }
            else
            {//DECO追い出し
                List<FurnitureListData.Inventory> decolist = this.model.roomServerData.furnitureList.Where( item =>
                {
                    var furnituresetting
                        = FurnitureShopIndexMasterData.Instance[item.furniture_id];

                    return IsIncludedCategory( categorys, furnituresetting.category_id );
                }).ToList();

                this.decoItemlist.Clear();

                int max_stop_pos = -1;

                foreach (var item in decolist)
                {
                    var deco = FurnitureShopIndexMasterData.Instance[item.furniture_id];
                    for (int i = 0, len = deco.Count; i < len; ++i)
                    {//IIを辿って装飾数だけAdd繰り返し
                        var data = new DecoViewItem();
                        data.use_flag = false;

                        if ( item.DecoUse( i ) )
                        {
                            data.use_flag = true;
                        }

                        data.id = i; 
                        data.inventory = item;
                        data.view_use_flag = false;
                        data.m_NumSizeCheck = true;

                        data.m_SameItem.Clear();

                        //同一アイテムがいるかを探す
                        bool flag = false;
                        foreach ( var dest in decoItemlist )
                        {
                            if (
                                data.inventory.furniture_id == dest.inventory.furniture_id
                                && data.id == dest.id )
                            {
                                dest.m_SameItem.Add( data );
                                flag = true;
                                break;
                            }
                        }

                        if ( flag == false )
                        {//存在しないとき
                            foreach (var tmp_item in latest_items)
                            {
                                if (tmp_item.furnitureId == data.inventory.furniture_id && tmp_item.decoId == data.id)
                                {
                                    data.view_use_flag = true;

                                    max_stop_pos = decoItemlist.Count;
                                    max_stop_pos = ( max_stop_pos >> 1 ) - 2;
                                }
                            }

                            data.m_SameItem.Add( data );
                            decoItemlist.Add( data );
                        }
                    }
                }

                this.view.ItemDataSource = this.decoItemlist;

                if ( decoItemlist.Count != 0 )
                { 
                    this.view.ItemPosition( 0 );
                }
            }
        }

        private bool IsIncludedCategory( FurnitureShop.Category[] categorys, int category_id )
        {
            if (categorys.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < categorys.Length; i++)
            {
                if ( (int)categorys[i] == category_id)
                {
                    return true;
                }
            }

            return false;
        }

        //未着
        void NowSelectFurniture()
        {
            List<ItemSelectionViewItem.IItem> tmpitems = new List<ItemSelectionViewItem.IItem>();
            FurnitureCodeItem[] allitems = this.model.GetLatestFurniture();
            for ( int i = 0; i < allitems.Length; ++i )
            {
                var dataif = allitems[ i ];
                var settingdata = FurnitureShopIndexMasterData.Instance[dataif.furniture_id];
                var cate_mode = FurnitureShopSubCategorysMasterData.ConvertKind( settingdata.category_id );

                //paramの割当
                var dataifitem = model.roomServerData.furnitureList.Find( item =>
                {
                    bool ret = false;
                    if ( item.furniture_id == dataif.furniture_id && item.id == dataif.id ) ret = true;
                    return ret;
                }
                    );

                if ( dataifitem == null ) continue;

                dataifitem.view_use_flag = false;
                dataifitem.m_NumSizeCheck = false;

                dataifitem.m_SameItem.Clear();

                if ( cate_mode != FurnitureShop.Kind.Deco )
                {
                    tmpitems.Add( dataifitem );
                }
                else
                {
                    var data = new DecoViewItem();

                    data.use_flag = false;
                    data.id = dataif.decoId; 
                    data.inventory = dataifitem;
                    data.view_use_flag = false;
                    data.m_NumSizeCheck = false;

                    data.m_SameItem.Clear();

                    tmpitems.Add( data );
                }
            }

            //コレクションアイテムのタブ一致をかける
            SortCategory( ref tmpitems );

            List<FurnitureCodeItem> ch_dest = new List<FurnitureCodeItem>();
            foreach( var item in tmpitems )
            {
                int itemid = GetIItemID( item );

                foreach ( var ch_allitem in model.GetLatestFurniture() )
                {
                    var settingdata = FurnitureShopIndexMasterData.Instance[ch_allitem.furniture_id];
                    var cate_mode = FurnitureShopSubCategorysMasterData.ConvertKind( settingdata.category_id );

                    if (cate_mode != FurnitureShop.Kind.Deco)
                    {
                        if (ch_allitem.id == itemid)
                        {
                            ch_allitem.mIItem = item;
                            ch_dest.Add( ch_allitem );
                            break;
                        }
                    }
                    else
                    {
                        var decoitem = item as DecoViewItem;

                        if ( ch_allitem.id == itemid && ch_allitem.decoId == decoitem.id )
                        {
                            ch_allitem.mIItem = item;
                            ch_dest.Add( ch_allitem );
                            break;
                        }
                    }
                }

            }
            this.m_NowViewLists = ch_dest.ToArray();

            this.view.ItemDataSource = tmpitems;

            if ( tmpitems.Count != 0 )
            { 
                this.view.ItemPosition( 0 );
            }
        }


        //コレクションアイテムのタブ一致
        void SortCategory(ref List<FurnitureListData.Inventory> list)
        {
            List<FurnitureListData.Inventory> dest = new List<FurnitureListData.Inventory>();
            foreach ( var cate in this.categoryData.m_FurnitureCategorySort )
            {
                List<FurnitureListData.Inventory> dest_tmp = new List<FurnitureListData.Inventory>();

                foreach ( var item in list )
                {//登録
                    var furnituresetting
                        = FurnitureShopIndexMasterData.Instance[item.furniture_id];

                    if ( furnituresetting.category_id == ((int)cate) )
                    {
                        dest_tmp.Add( item );
                    }
                }

                dest_tmp.Sort(( a, b ) =>
                {
                    return a.furniture_id - b.furniture_id;
                });

                dest.AddRange( dest_tmp );
            }

            list = dest;
        }
        //コレクションアイテムのタブ一致
        void SortCategory(ref List<ItemSelectionViewItem.IItem> list)
        {
            List<ItemSelectionViewItem.IItem> dest = new List<ItemSelectionViewItem.IItem>();
            foreach ( var cate in this.categoryData.m_FurnitureCategorySort )
            {
                List<ItemSelectionViewItem.IItem> dest_tmp = new List<ItemSelectionViewItem.IItem>();

                foreach ( var item in list )
                {//登録

                    var furinventory = item as FurnitureListData.Inventory;
                    var deccinventory = item as DecoViewItem;

                    FurnitureShopIndexData.Furniture furnituresetting = null;
                    if (furinventory != null)
                    {
                        furnituresetting
                            = FurnitureShopIndexMasterData.Instance[furinventory.furniture_id];
                    }
                    else if (deccinventory != null)
                    {
                        furnituresetting
                            = FurnitureShopIndexMasterData.Instance[deccinventory.inventory.furniture_id];
                    }

                    if ( furnituresetting.category_id == ((int)cate) )
                    {
                        dest_tmp.Add( item );
                    }
                }

                //aa - bb = aa が前
                dest_tmp.Sort(( a, b ) =>
                {
                    return SortIItem(a, b);
                });

                dest.AddRange( dest_tmp );
            }

            list = dest;
        }

        int GetIItemID( ItemSelectionViewItem.IItem iitem )
        {
            var vi = iitem as FurnitureListData.Inventory;
            var vd = iitem as DecoViewItem;

            int retcode = -1;
            if (vi != null)
            {
                retcode = vi.id;
            }
            else if (vd != null)
            {
                retcode = vd.inventory.id;
            }

            return retcode;
        }

        int SortIItem( ItemSelectionViewItem.IItem a, ItemSelectionViewItem.IItem b )
        {
            //aa - bb = aa が前

            var ai = a as FurnitureListData.Inventory;
            var ad = a as DecoViewItem;

            int aanum = -1;
            if (ai != null)
            {
                aanum = ai.furniture_id;
            }
            else if (ad != null)
            {
                aanum = ad.inventory.furniture_id;
            }

            ai = b as FurnitureListData.Inventory;
            ad = b as DecoViewItem;

            int bbnum = -1;
            if (ai != null)
            {
                bbnum = ai.furniture_id;
            }
            else if (ad != null)
            {
                bbnum = ad.inventory.furniture_id;
            }

            return aanum - bbnum;
        }



        //お気に入り
        void NowSelectFavorite()
        {
            this.m_nowFavoList.Clear();
            //コーディネートセットの内容を捉える
            Proto.Room.RoomListData.Room rcoorde = model.roomServerData.GetRoomData();
            Proto.Room.Slot[] slots = rcoorde.slot;

            int data_flag = 0;
            foreach ( var item in slots )
            {
                if ( data_flag != 0 )
                {
                    Proto.Coorde.List.WearFavorite tmpfavo = new Proto.Coorde.List.WearFavorite();

                    tmpfavo.baseSlot = item;
                    tmpfavo.GetImage();

                    this.m_nowFavoList.Add( tmpfavo );
                }
                ++data_flag;
            }

            this.view.ItemDataSource = this.m_nowFavoList;

            if ( this.m_nowFavoList.Count != 0 )
            { 
                this.view.ItemPosition( 0 );
            }
        }

        void LongTapStart(HedgehogTeam.EasyTouch.Gesture gesture)
        {
        }

        void LongTapEnd(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            m_LockLongTap = false;
        }


        public delegate void TapFunc( HedgehogTeam.EasyTouch.Gesture gen, RoomModel model , ref Proto.Room.FurnitureCodeItem item);
        TapFunc m_OnLongTapStart;

        //スクショ開始時に音つける
        void LongTap(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            Texture2D tex = coordeCaptureCamera.Caputure();
            int nextSlotNumber = model.roomServerData.GetRoomData().slot.Length;
            string name = Texts.get(Texts.Category.Room, Texts.Family.Etc, 0);
            AudioManager.Instance.PlaySe(23);

            PopupManager.Instance.OpenYesNoDialogBox(
                Texts.get(Texts.Category.Room, Texts.Family.Dialog, 5),
                () =>
                {
                    m_InputScript.Active
                    (
                        Texts.get(Texts.Category.Room, Texts.Family.Dialog, 8),
                        Texts.get(Texts.Category.Common, Texts.Family.Dialog, 3),
                        (retname) =>
                        {
                            name = retname;
                            model.SaveFurnitureCode(nextSlotNumber, name, tex.EncodeToPNG(), 
                                (result) =>
                                {
                                    if ( CheckMode() == FurnitureShop.Category.SystemFavorite ) NowSelectFavorite();

                                    AudioManager.Instance.PlaySe(23);
                                    PopupManager.Instance.OpenOKDialogBox
                                    (
                                        result ?
                                            Texts.get(Texts.Category.Room, Texts.Family.Dialog, 2) :
                                            Texts.get(Texts.Category.Room, Texts.Family.Dialog, 3),
                                        () =>
                                        {
                                            ReturnMainMenu();
                                        });
                                }
                            );
                        },
                        Texts.get(Texts.Category.Common, Texts.Family.Dialog, 4),
                        ()=>{ 
                            //いいえ押したときの処理
                        }
                    );
                },()=>{ 
                    //いいえ押したときの処理
                });
        }

        void ChangeCheckFavo(int index, ItemSelectionViewItem.Item uiitem)
        {
            Proto.Coorde.List.WearFavorite wear = this.m_nowFavoList[index];

            if (wear.m_addmode)
            {
            }
            else
            {
                ChangeFavo(index, uiitem);
            }
        }


        //決定 -----------------------------------------------------------
        void ChangeFavo(int index, ItemSelectionViewItem.Item uiitem)
        {
            model.RecreateItem += RecreateCallback;
            m_latestSelectFavo = (index + 1);

            //favoid
            model.ChangeData( m_latestSelectFavo );
        }

        //決定できない家具があるとき
        void UnchangeFavo(int index, ItemSelectionViewItem.Item uiitem)
        {
            m_latestSelectFavo = (index + 1);

            PopupManager.Instance.OpenOKDialogBox(
                Texts.get(Texts.Category.Room, Texts.Family.Dialog, 12),
                null
            );
        }


        //EasyTouch  -----------------------------------------------------------
        bool m_LongTapLock = false;
        void OnLongTapStart(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            if (m_LongTapLock) return;
            m_LongTapLock = true;

            Proto.Room.FurnitureCodeItem TapItem = null;

            Proto.Room.FurnitureCodeItem[] ch_allitems = this.model.GetLatestFurniture();

            m_OnLongTapStart( gesture, this.model , ref TapItem);

            //一個でもあっていれば
            if ( TapItem != null )
            {
                for (int i = 0; i < ch_allitems.Length; ++i)
                {
                    int resetFlag = -1;

                    if ( TapItem.decoId != -1 && ch_allitems[ i ].id == TapItem.id && ch_allitems[ i ].decoId == TapItem.decoId )
                    {
                        resetFlag = i;
                    }
                    else if ( TapItem.decoId == -1 && ch_allitems[ i ].id == TapItem.id )
                    {
                        resetFlag = i;
                    }

                    if ( resetFlag >= 0 )
                    {
                        TapItem.m_Item = ch_allitems[ resetFlag ].m_Item;
                        TapItem.m_Item.code.StockOld();

                        model.RemoveAndAddItem( TapItem );
                        TapItem = null;
                        break;
                    }

                }
            }
            else
            {
                m_LongTapLock = false;
            }

        }

        void OnLongTapEnd(HedgehogTeam.EasyTouch.Gesture gesture)
        {
            m_LongTapLock = false;
        }

        void OnLongTapEndDecide( GameObject inobj, ref bool retcode)
        {
            m_LongTapLock = false;
        }

        void OnLongTapEndCancel(GameObject inobj)
        {
            m_LongTapLock = false;
        }


        //以下ボタン類のスクリプト -----------------------------------------------------------
        public void OnClickListButton()
        {
            DontDestroyClass.ParamTable
            (
                this,
                Page.ItemList.SELECT_MODE_ID,
                ItemType.Room
            );

            GotoNext("ItemList", false);
        }

        public void OnClickShopButton( )
        {
            DontDestroyClass.ParamTable(this, ShopItemSelectionViewModel.KEY_SHOP_TYPE, Page.ShopItemSelectionViewModel.Type.Furniture_shop);
            DontDestroyClass.ParamTable( this, Page.ShopList.KEY_COORDEROOMCALL, true);
            GotoNext("AvatarAndFurnitureShop", false);
        }

        public const string GACHA_IN = "GACHA_IN";
        [SerializeField]
        Button m_Shop;

        //家具再配置
        void RecreateCallback()
        {
            FurnitureShop.Category ch_mode = this.CheckMode();
            if ( ch_mode == FurnitureShop.Category.SystemWear )
            {//再配置 ちゃんと表示する 未着
                NowSelectFurniture();
            }

            model.RecreateItem -= RecreateCallback;
            TouchMask( false );
        }

        public void OnClickResetButton()
        {
            if (TouchMask( true )) return;
           
            model.RecreateItem += RecreateCallback;
            model.ChangeData( 0 );
        }

        public void OnClickTakenOffButton()
        {
            if (TouchMask( true )) return;

            model.RecreateItem += RecreateCallback;
            model.TakenOffData( 0 );
        }

        //コーディネートを → 保存したり、 気に入り画面にいたり 
        void FavoAddJob()
        {
            Texture2D tex = coordeCaptureCamera.Caputure();
            int nextSlotNumber = model.roomServerData.GetRoomData().slot.Length;
            AudioManager.Instance.PlaySe(23);
            string name = string.Empty;
            model.SaveFurnitureCode(nextSlotNumber, name, tex.EncodeToPNG(),
                (result) =>
                {
                    if ( CheckMode() == FurnitureShop.Category.SystemFavorite ) NowSelectFavorite();
                }
            );
        }

        //気に入り画面 → 気に入り削除1
        void FavoCloseJob()
        {
            if ( m_latestSelectFavo != -1 )
            {
                model.RemoveFurnitureFavorite( m_latestSelectFavo , (status)=>
                {
                    if (status)
                    {
                        NowSelectFavorite();
                        m_latestSelectFavo = -1;
                    }
                });
            }
        }

        public bool TouchMask( bool onoffflag )
        {
            return GameSystem.GameManager.Instance.TouchMask( onoffflag );
        }
    }
}
