/*
 * Purchase response for furniture: the coin total after buying and an array of CommonData.BuyIDs
 * id pairs.
 */
namespace Proto.FurnitureShop
{

    /// <summary>
    /// 家具購入用レスポンス
    /// </summary>
    [System.Serializable]
    public class FurnitureShopBuyData : ErrorCode
    {
        public Data data;
        [System.Serializable]
        public struct Data
        {
            public int                  coin;       // 購入後の所持コイン数
            public CommonData.BuyIDs[]  idlist;     // inventory_idとfurniture_idの配列
        }
    }

}
