/*
 * Same payload shape as FurnitureListData.Data, reusing its Inventory rows, under a separate
 * response type.
 */
namespace Proto.Room
{
    public class FurniturePluralListData : ErrorCode
    {
        public Data data;

        [System.Serializable]
        public struct Data
        {
            public int status;
            public FurnitureListData.Inventory[] furniture_inventory;
            public int next_page;
        }
    }
}
