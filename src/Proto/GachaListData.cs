/*
 * Gacha response shapes. GachaThemeData lists themes and turns each end_date string into
 * end_datetime after deserializing. GachaListData lists gachas: after deserializing, each
 * GachaInfo decodes model_code into avatar codes or a furniture code, then builds price ladders
 * from its campaign prices. latest_price picks from those ladders by pull count, unless a tutorial
 * state forces the base price. GachaItemListData lists a gacha's items and exposes each to the
 * selection view and the icon loader.
 */
using UnityEngine;
using System;
using Game;
using System.Collections.Generic;
using Game.Common;
using Master.Room;

/// <summary>
/// ガチャ情報格納庫
/// </summary>
[System.Serializable]
public class GachaThemeData : ErrorCode
{
    public Data data;

    /// <summary>
    /// ガチャ情報
    /// </summary>
    [System.Serializable]
    public class Theme : ISerializationCallbackReceiver
    {
        public int id;
        public string name;
        public int sort_num;
        public int avatar_gacha_id;
        public int furniture_gacha_id;
        public string banner_url;
        public int status;
        public string description;
        public string end_date;
        public DateTime end_datetime;

        /// <summary>
        /// デシリアライズ時に呼び出されます。
        /// </summary>
        public void OnAfterDeserialize()
        {
            // ParseExact needs end_date in exactly yyyy-MM-dd HH:mm:ss. Unlike the TryParseExact
            // used by QuestListData, it throws FormatException on other text and
            // ArgumentNullException on null.
            end_datetime = DateTime.ParseExact(end_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// シリアライズ時に呼び出されます。
        /// </summary>
        public void OnBeforeSerialize()
        {
        }
    }

    [System.Serializable]
    public class Data
    {
        public Theme[] thema;
    }
}

[System.Serializable]
public class GachaListData : ErrorCode
{
    public Data data;

    [System.Serializable]
    public class AvatarCode
    {
        public string[] avatar_code;
    }

    [System.Serializable]
    public class GachaInfo : ISerializationCallbackReceiver
    {
        public int                          id;
        public string                       name ;
        public int					        status;
        public GachaType	                gacha_type;
        public int	                        gacha_id;
        public ItemType		                item_type;
        public int					        price;
        public int					        ticket_id;
        public int					        ticket_num;
        /// <summary>
        /// Raw JSON text from the server; it is decoded and then set to null in OnAfterDeserialize.
        /// </summary>
        public string				        model_code;
        public Proto.Room.FurnitureCode	    furniture_code;
        public Proto.User.AvatarCode[]      avatar_code;
        public int                          campaign_price1;
        public int                          campaign_price2;
        public int                          campaign_price3;
        public int                          campaign_price_5execute;
        /// <summary>
        /// Price ladders filled in OnAfterDeserialize and indexed by gacha_normal_count and
        /// gacha_5execute_count in latest_price.
        /// </summary>
        public List<int>                    gacha_normal_prices = new List<int>();
        public List<int>                    gacha_5execute_prices = new List<int>();
        public int                          gacha_normal_count;
        public int                          gacha_5execute_count;

        /// <summary>
        /// デシリアライズ時に呼び出されます。
        /// </summary>
        public void OnAfterDeserialize()
        {
            // model_code is itself JSON. Text starting with {"avatar_code is read as an avatar
            // code list; anything else goes to FurnitureCode.FromJson. Only one of avatar_code or
            // furniture_code is filled by this step.
            if(model_code.StartsWith("{\"avatar_code"))
            {
                var ret = JsonUtility.FromJson<AvatarCode>(model_code);
                avatar_code = Proto.User.AvatarCode.ConvertAvatarCodeArray(ret.avatar_code);
            }
            else 
            {
                furniture_code = Proto.Room.FurnitureCode.FromJson(model_code);
            }

            model_code = null;

            // campaign_price1 is always added, even when 0; campaign_price2 and campaign_price3
            // only when nonzero. Example: 300, 500, 0 gives [300, 500].
            gacha_normal_prices.Add(campaign_price1);
            if(campaign_price2 != 0) { gacha_normal_prices.Add(campaign_price2); }
            if (campaign_price3 != 0) { gacha_normal_prices.Add(campaign_price3); }
            // The five-pull ladder gets exactly one entry here, campaign_price_5execute.
            gacha_5execute_prices.Add(campaign_price_5execute);
        }

        /// <summary>
        /// シリアライズ時に呼び出されます。
        /// </summary>
        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// 指定回数の最新の値段を返す
        /// </summary>
        public int latest_price(int times)
        {
            // True when the TutorialNavi5 instance flag is set and the tutorial quest flags lack
            // the Gacha bit. In that case the base price is returned unchanged, with no times
            // multiplier.
            bool tutorialDisable = Game.TutorialNavi5.isInstance == true  && (GameSystem.Pattern.Singleton<Game.TutorialNaviManager>.Instance.QFlag & TutorialQuestFlag.Gacha) == TutorialQuestFlag.None;
            int result = price;
            if (tutorialDisable == false)
            {
                if (times == 1)
                {
                    // Single pull: the count indexes the normal ladder, and past its end the base
                    // price stays. Example: ladder [300, 500], count 1 gives 500, count 2 gives
                    // price.
                    if (gacha_normal_count < gacha_normal_prices.Count) result = gacha_normal_prices[gacha_normal_count];
                }
                else
                {
                    // Any other times value uses the five-pull ladder entry, or price past its
                    // end, then multiplies by times. Example: ladder [1200], count 0, times 5
                    // gives 6000.
                    if (gacha_5execute_count < gacha_5execute_prices.Count) result = gacha_5execute_prices[gacha_5execute_count];
                    result *= times;
                }

            }
            return result;
        }
    }

    [System.Serializable]
    public class Data
    {
        public GachaInfo[] gachainfo;
    }
}



[System.Serializable]
public class GachaItemListData : ErrorCode
{
    public Data data;

    /// <summary>
    /// アイテム排出数情報
    /// </summary>
    [System.Serializable]
    public class InventoryInfo
    {
        public int id;
    }


    /// <summary>
    /// アイテム情報
    /// </summary>
    [System.Serializable]
    public class ItemInfo
    {
        public int id;
        public int category_id;
        public string name;
        public int status;
        public int price;
        public Rarity rare;
        public byte shop_flag;
        public string color_palette;
        public string default_color;
        public string prefab_name;
        public string description	;
        public string shopimage;
        public InventoryInfo inventory_info;
    }

    /// <summary>
    /// Gacha item exposed to the selection view and icon loader. GetText and GetInfo read
    /// item_info, so it must be set before either is called.
    /// </summary>
    [System.Serializable]
    public class Item : GameSystem.UI.ItemSelectionViewItem.IItem, Game.Asset.IconLoader.IIconLoaderItem
    {
        public int                          id;		    //シスルーク識別番号
        public int					        gacha_id;	    //ガチャId
        public int					        group_id;	    //グループId
        public int					        lot_id;		    //抽選枠Id
        public ItemType				        item_type;	    //アイテム種別 ※下記参照
        public int					        item_id;	    //アイテムId
        public int					        status;		//1:常排出、2:リセット排出 
        public ItemInfo 			        item_info;

        public Texture2D		icon;

        public Texture2D GetIcon()
        {
            return this.icon;
        }


        /// <summary>
        /// アイテムのテキストを返す(表示に使います)
        /// </summary>
        /// <returns>The text.</returns>
        public string GetText()
        {
            return item_info.name;
        }

        /// <summary>
        /// アイテムが操作できるかどうかを返す
        /// </summary>
        public bool IsEnable
        {
            get { return true; }

        }

        /// <summary>
        /// アイテムが選択されているかどうかを返す
        /// </summary>
        public bool IsSelected
        {
            get { return false; }
        }

        /// <summary>
        /// アイテムの背景色番号を返す
        /// </summary>
        public int ColorIndex
        {
            // ColorIndex and LoadRequestFlag are auto-properties, which JsonUtility does not fill,
            // so they start at 0 and false.
            get;
            set;
        }

        /// <summary>
        /// Same backing field as GetIcon, so a texture set through this property is what GetIcon
        /// returns.
        /// </summary>
        public Texture2D iconTexture
        {
            get { return icon; }
            set { icon = value; }
        }

        /// <summary>
        /// アイコンテクスチャが必要な場合はfalseを
        /// アイコンテクスチャが必要でない場合はtrueを返してください
        /// </summary>
        public bool LoadRequestFlag
        {
            get; set;
        }

        public string GetInfo()
        {
            return item_info.description;
        }
    }
    
    [System.Serializable]
    public class Data
    {
        public Item[]       gachaiteminfo;
    }
}
