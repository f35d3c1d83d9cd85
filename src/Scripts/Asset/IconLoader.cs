/*
 * Builds resource paths for icon textures and loads them asynchronously into a RawImage, a
 * SpriteRenderer or any IIconLoaderItem. The icons cover avatar parts, furniture, consumable
 * items, shop entries, quests, coins, EXP and login bonuses. OnInitialize fills the folder names
 * for avatar categories and furniture kinds. The avatar and furniture master data singletons
 * supply category ids and prefab names by id. Each public Load method formats a path and passes it
 * to a CommonIconLoad overload. That overload assigns the texture in the loader's callback, so the
 * target updates after the load completes, not when the method returns.
 */
using System.Collections.Generic;
using GameSystem.NetWork;
using GameSystem.Asset;
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Pattern;

using Master.Item;
using static Master.Item.Index;
using Master.Avatar;
using static Master.Avatar.AvatarIndex;
using Master.Room;
using static Master.Room.FurnitureShopIndexData;
using Master.FurnitureShop;
using Game;
using Game.Avatar;
using System.IO;

namespace Game.Asset
{
    public class IconLoader : Singleton<IconLoader>
    {
        /// <summary>
        /// アイコンアイテムインターフェイス
        /// </summary>
        public interface IIconLoaderItem
        {
            /// <summary>
            /// CommonIconLoad writes the loaded texture here, so any target can receive an icon,
            /// not just a renderer.
            /// </summary>
            Texture2D iconTexture { get; set; }
        }

        /// <summary>
        /// アイコンのパス
        /// </summary>
        private readonly string ETC_ICON_PATH = "Icon/Etc";
        private readonly string AVATAR_ICON_PATH = "Icon/Avatar";
        private readonly string ROOM_ICON_PATH = "Icon/Room";
        private readonly string ITEM_ICON_PATH = "Icon/Item";
        private readonly string SHOP_ICON_PATH = "Icon/Shop";
        private readonly string QUEST_ICON_PATH = "Icon/Quest";
        private readonly string LOGINBONUS_PATH = "LoginBonus";
        /// <summary>
        /// The arguments are the base path, the kind folder, the sub-category unity_name and the
        /// prefab name, giving Icon/Room/1_room/&lt;unity_name&gt;/&lt;prefab&gt;_m.png for a Room
        /// item.
        /// </summary>
        private readonly string ROOM_ICON_FORMAT = "{0}/{1}/{2}/{3}_m.png"; // ↓HasFurniture.cs内のICON_FORMATと同じ指定にすること

        /// <summary>
        /// 各アイコンの参照パス
        /// </summary>
        private Dictionary<int, string> avatarResourcePath = new Dictionary<int, string>();
        /// <summary>
        /// Keys are filled only in OnInitialize. A furniture kind without an entry makes
        /// getRoomIconPath throw KeyNotFoundException.
        /// </summary>
        private Dictionary<FurnitureShop.Kind, string> roomResourcePath = new Dictionary<FurnitureShop.Kind, string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public IconLoader() { }

        /// <summary>
        /// Initializer
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Clearing first keeps the Add calls below from throwing duplicate-key exceptions when
            // initialization runs again.
            avatarResourcePath.Clear();
            roomResourcePath.Clear();
            // アバター
            foreach (Avatar.Category category in System.Enum.GetValues(typeof(Game.Avatar.Category)))
            {
                if (category == Avatar.Category.None)
                {
                    avatarResourcePath.Add(1, "1_set_clothe");
                }
                else
                {
                    // The folder name is the enum member's name with its first character removed.
                    // Category None is stored under key 1 with folder 1_set_clothe instead of
                    // under its own value.
                    avatarResourcePath.Add((int)category, category.ToString().Substring(1));
                }
            }
            // 部屋
            roomResourcePath.Add(Game.FurnitureShop.Kind.Room, "1_room");
            roomResourcePath.Add(Game.FurnitureShop.Kind.House, "3_house");
            roomResourcePath.Add(Game.FurnitureShop.Kind.Deco, "4_deco");
            roomResourcePath.Add(Game.FurnitureShop.Kind.Frame, "5_frame");
            roomResourcePath.Add(Game.FurnitureShop.Kind.Pet, "6_pet");
        }

        // 各ロード なければnull
        public void LoadIcon(RawImage icon, ItemType item_type, int item_id, bool small = false)  // small Adjustment with coin and exp icons
        {
            // Item types not listed leave the image unchanged. Room ids always load the base
            // furniture icon because deco_id is -1.
            switch (item_type) {
                case ItemType.Avatar:
                    LoadAvatarPartsIcon(icon, item_id);
                    break;
                case ItemType.Room:
                    LoadRoomIcon(icon, item_id, -1);
                    break;
                case ItemType.Consume:
                    LoadItemIcon(icon, item_id, small);
                    break;
                case ItemType.Coin:
                    LoadCoinIcon(icon, small);
                    break;
                case ItemType.Exp:
                    LoadExpIcon(icon, small);
                    break;
            }
        }

        /// <summary>
        /// アバターアイコンロード　自分の写真。ドロー用別処理
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="url"></param>
        public void LoadAvatarIcon(RawImage icon, string url)
        {
            // The player's own photo comes from a URL through IconDownloader's cache, not through
            // the asset loader.
            IconDownloader.Instance.CacheOrDownload(url, icon);
        }

        /// <summary>
        /// 画像ロード　アバター（汎用）
        /// </summary>
        /// <param name="iconItem"></param>
        /// <param name="id"></param>
        public void LoadAvatarPartsIcon(IconLoader.IIconLoaderItem iconItem, int id)
        {
            CommonIconLoad(iconItem, getAvatarPartsPath(id));
        }
        public void LoadAvatarPartsIcon(RawImage icon, int id)
        {
            CommonIconLoad(icon, getAvatarPartsPath(id));
        }
        public void LoadAvatarPartsIcon(SpriteRenderer icon, int id)
        {
            CommonIconLoad(icon, getAvatarPartsPath(id));
        }

        /// <summary>
        /// 画像ロード　部屋家具（汎用）
        /// </summary>
        /// <param name=""></param>
        /// <param name="id"></param>
        /// <param name="deco_id"></param>
        public void LoadRoomIcon(RawImage icon, int id, int deco_id = -1)
        {
            CommonIconLoad(icon, getRoomIconPath(id, deco_id));
        }
        public void LoadRoomIcon(SpriteRenderer icon, int id, int deco_id = -1)
        {
            CommonIconLoad(icon, getRoomIconPath(id, deco_id));
        }

        public void LoadRoomIcon(IconLoader.IIconLoaderItem iconItem, int id, int deco_id = -1)
        {
            CommonIconLoad(iconItem, getRoomIconPath(id, deco_id));
        }

        /// <summary>
        /// 画像ロード　アイテム（汎用）
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="id"></param>
        /// <param name="small"></param>
        public void LoadItemIcon(RawImage icon, int id, bool small = false)
        {
            Item master_data = ItemIndexMasterData.Instance[id];

            // The id is zero-padded to ten digits. For example, id 42 with small false gives
            // Icon/Item/item_0000000042_m.png, and with small true it ends in _s.png.
            CommonIconLoad(icon, string.Format("{0}/item_{1:0000000000}{2}.png", ITEM_ICON_PATH, id, small ? "_s" : "_m"));
        }
        public void LoadItemIcon(SpriteRenderer icon, int id, bool small = false)
        {
            Item master_data = ItemIndexMasterData.Instance[id];

            CommonIconLoad(icon, string.Format("{0}/item_{1:0000000000}{2}.png", ITEM_ICON_PATH, id, small ? "_s" : "_m"));
        }

        /// <summary>
        /// 画像ロード　ショップ
        /// </summary>
        public void LoadShopIcon(RawImage icon, string prefab_name)
        {
            CommonIconLoad(icon, string.Format("{0}/{1}.png", SHOP_ICON_PATH, prefab_name));
        }

        /// <summary>
        /// クエスト画像ロード
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="id"></param>
        public void LoadQuestIcon(RawImage icon, int id, bool m = false)
        {
            // The id is padded to two digits. For example, id 3 with m true gives
            // Icon/Quest/quest_chr_navi03_m.png, and with m false it gives quest_chr_navi03.png.
            CommonIconLoad(icon, string.Format("{0}/quest_chr_navi{1}{2}.png", QUEST_ICON_PATH, id.ToString("00"), m ? "_m" : string.Empty));
        }

        /*  アポロコイン/エイリアンエバーEXPの画像追加 */

        /// <summary>
        /// アポロコイン画像ロード
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="small"></param>
        public void LoadCoinIcon(RawImage icon, bool small = false)
        {
            // Without small there is no suffix, giving Icon/Etc/apollo_money.png. With small it
            // becomes apollo_money_s.png.
            CommonIconLoad(icon, string.Format("{0}/apollo_money{1}.png", ETC_ICON_PATH, small ? "_s" : string.Empty));
        }
        public void LoadCoinIcon(SpriteRenderer icon, bool small = false)
        {
            CommonIconLoad(icon, string.Format("{0}/apollo_money{1}.png", ETC_ICON_PATH, small ? "_s" : string.Empty));
        }

        /// <summary>
        /// エイリアンEXP画像ロード
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="small"></param>
        public void LoadExpIcon(RawImage icon, bool small = false)
        {
            // The naming follows the coin icon: alien_exp.png, or alien_exp_s.png when small.
            CommonIconLoad(icon, string.Format("{0}/alien_exp{1}.png", ETC_ICON_PATH, small ? "_s" : string.Empty));
        }
        public void LoadExpIcon(SpriteRenderer icon, bool small = false)
        {
            CommonIconLoad(icon, string.Format("{0}/alien_exp{1}.png", ETC_ICON_PATH, small ? "_s" : string.Empty));
        }

        /// <summary>
        /// Load loginbonus
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="dateid"></param>
        public void LoadLoginBonus(RawImage icon, int dateid)
        {
            // Only the last two digits of dateid choose the file. For example, 20415 % 100 = 15
            // gives 15.png, and 7 gives 07.png.
            CommonIconLoad(icon, Path.Combine(LOGINBONUS_PATH, (dateid % 100).ToString("00") + ".png"));
        }

        /// <summary>
        /// 共通のロード処理（RawImage）
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="path"></param>
        void CommonIconLoad(RawImage icon, string path)
        {
            // Whatever the callback receives is assigned as the texture, with no null check,
            // unlike the SpriteRenderer overload.
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Asset.Loader>.Instance.LoadAsync<Texture2D>(path, (texture) => {
                icon.texture = texture;
            });
        }

        /// <summary>
        /// 共通のロード処理（SpriteRenderer）
        /// </summary>
        /// <param name="icon"></param>
        /// <param name="path"></param>
        void CommonIconLoad(SpriteRenderer icon, string path)
        {
            GameSystem.Pattern.SingletonMonoBehaviour<GameSystem.Asset.Loader>.Instance.LoadAsync<Texture2D>(path, (texture) => {
                if (null != texture) {
                    // The sprite spans the whole texture with its pivot at the centre. A null
                    // texture leaves the existing sprite unchanged.
                    icon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
            });
        }

        /// <summary>
        /// コモンロード
        /// </summary>
        /// <param name="iconItem"></param>
        /// <param name="path"></param>
        void CommonIconLoad(IconLoader.IIconLoaderItem iconItem, string path)
        {
            Loader.Instance.LoadAsync<Texture2D>(path, (texture) =>
            {
                // As with RawImage, the texture is stored without a null check.
                iconItem.iconTexture = texture;
            });
        }

        string getAvatarPartsPath(int id)
        {
            AvatarIndexMasterData avatar_manager = AvatarIndexMasterData.Instance;

            Master.Avatar.AvatarIndex.Avatar master_data = avatar_manager[id];

            // The master record's category_id must be a key added in OnInitialize or the lookup
            // throws. The result looks like Icon/Avatar/<folder>/<prefab_name>_m.png.
            return string.Format("{0}/{1}/{2}_m.png", AVATAR_ICON_PATH, avatarResourcePath[master_data.category_id], master_data.prefab_name);
        }


        string getRoomIconPath(int id, int deco_id = -1)
        {
            var furniture_shop_master = FurnitureShopIndexMasterData.Instance;
            // サーバー用ID
            Furniture master_data = furniture_shop_master[id];

            // The furniture kind and the sub-category both come from category_id. The kind selects
            // the roomResourcePath folder and the sub-category's unity_name is the next folder.
            var category = FurnitureShopSubCategorysMasterData.ConvertKind(master_data.category_id);
            var sub_category = FurnitureShopSubCategorysMasterData.ConvertCategory(master_data.category_id);

            // A deco_id of -1 asks for the base furniture icon. A furniture record with an empty
            // decoimage also falls back to that path.
            if (deco_id == -1) {
                return string.Format(ROOM_ICON_FORMAT, ROOM_ICON_PATH, roomResourcePath[category], sub_category.unity_name, master_data.prefab_name);
            } else {

                if (0 == master_data.decoimage.Length) {
                    return string.Format(ROOM_ICON_FORMAT, ROOM_ICON_PATH, roomResourcePath[category], sub_category.unity_name, master_data.prefab_name);
                }

                // 家具IDの削る
                var lastID = master_data.prefab_name.Replace("all", string.Empty);
                if (lastID.Length < 10) {
                    return null;
                }

                // 家具IDか10けたの数字だけ
                var lastcut = lastID.Substring(lastID.Length - 10, 10);
                // The deco id is added to the ten-digit number and re-padded, so a name ending
                // 0000001200 with deco_id 3 ends 0000001203. int.Parse throws on non-digits or on
                // values above 2147483647. Replace changes every occurrence of those ten digits in
                // the name.
                var lastcutint = int.Parse(lastcut);

                // ルートのＩＤ
                return string.Format(ROOM_ICON_FORMAT, ROOM_ICON_PATH, roomResourcePath[category], sub_category.unity_name, lastID.Replace(lastcut, string.Format("{0:0000000000}", lastcutint + deco_id)));

            }
        }
    }
}
