/*
 * Caches the furniture-shop sub-categories sent by the server in a singleton dictionary keyed by
 * category_id. Static helpers map a category id to its category record or to a Kind value. Loading
 * is asynchronous, so initialized stays false until a successful response has been stored.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSystem;
using GameSystem.Pattern;

namespace Master.FurnitureShop{
    public class FurnitureShopSubCategorysMasterData: GameSystem.Pattern.Singleton<FurnitureShopSubCategorysMasterData>
    {
        bool _initializd = false;

        private Dictionary<int, FurnitureShopSubCategorysData.Category> dict = new Dictionary<int, FurnitureShopSubCategorysData.Category>();

        public override bool initialized
        {
            get { return _initializd; }
        }

        protected override void OnInitialize()
		{
            base.OnInitialize();

            // Reset before the request so a re-initialization reports not ready until its own
            // response arrives; a null response or a negative status leaves it false.
            _initializd = false;

            dict.Clear();
            Game.Network.Apis.FurnitureShop.GetFurnitureSubCategory((FurnitureShopSubCategorysData data)=>{
                if( data != null && data.status >= 0 ) {
                    for( int i=0, length=data.data.category.Length ; i<length ; ++i ) {
                        // Dictionary.Add throws on a repeated category_id, which stops the loop
                        // before the flag is set.
                        dict.Add( data.data.category[i].category_id, data.data.category[i] );
                    }

                    _initializd = true;
                }
            });
        }

        protected override void OnDispose()
        {
            dict.Clear();

            base.OnDispose();
        }

        public FurnitureShopSubCategorysData.Category this[int categoryId] {
            // Throws KeyNotFoundException for an id that was not loaded, including any lookup made
            // before the response has been stored.
            get{ return dict[categoryId]; }
        }

        public static Game.FurnitureShop.Kind ConvertKind( int categoryId ) {
            // The raw unity_category_id is cast straight to Kind, so 3 becomes (Kind)3 whether or
            // not Kind declares that value.
            int unityCategoryId = Instance[categoryId].unity_category_id;
            return (Game.FurnitureShop.Kind)unityCategoryId;
        }

        public static FurnitureShopSubCategorysData.Category ConvertCategory( int categoryId ) {
            return Instance[categoryId];
        }
    }
}
