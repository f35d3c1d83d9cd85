/*
 * Shop catalog response: data.item lists each buyable item with its ItemId, price, count, status
 * and prefab name.
 */
using System;

public class ItemShop : ErrorCode
{
    public Data data;

    [Serializable]
    public class Item
    {
        public int  id;
        public string name;
        public ItemId item_id;
        public int status;
        public int price;
        public int count;
        public string prefab_name;
    }

    [Serializable]
    public class Data
    {
        public Item[] item;
    }
}
