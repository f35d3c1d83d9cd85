/*
 * Coin shop scene root. Awake reads the stock type (1 for Apollo coin, 2 for gacha ticket) from
 * the param table when present. Start stores the shop itself under SHOP_COIN and the type back
 * under SHOP_COIN_TYPE for child pages such as ShopCoinAge.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Pattern;

namespace Game.Page
{
    public class ShopCoin : SceneBehaviour
    {
        public enum eShopCoinType
        {
            eShopCoinApplo = 1,      ///< アポロコイン
            eShopGachaTicket = 2,    ///< ガチャチケット
        };

        /// <summary>ショップ親クラス</summary>
        public const string SHOP_COIN = "SHOP_COIN";
        // 購入タイプ ( 1:アポロコイン / 2:ガチャチケット )
        public const string SHOP_COIN_TYPE = "SHOP_COIN_TYPE";


        /// <summary>
        /// Stays 0 when no type was passed in, and 0 matches no eShopCoinType member.
        /// </summary>
        internal eShopCoinType m_StockType;

        protected override void Awake()
        {
            base.Awake();

            if (DontDestroyClass.ParamTable(this).ContainsKey(SHOP_COIN_TYPE))
            {
                m_StockType = DontDestroyClass.ParamTable<eShopCoinType>(this, SHOP_COIN_TYPE);
            }
        }

        // Use this for initialization
        void Start()
        {
            DontDestroyClass.ParamTable(this, SHOP_COIN, this);
            DontDestroyClass.ParamTable(this, SHOP_COIN_TYPE, m_StockType);

        }
    }
}
