/*
 * Defines the serializable item master response and a singleton that downloads it, indexes each
 * item by item_id, and marks itself ready only after the whole list is stored. Until then, lookups
 * find an empty dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using GameSystem;
using GameSystem.Pattern;

namespace Master.Item
{
    /// <summary>
    /// Response shape decoded by WebRequest; data.item_mast holds one entry per item.
    /// </summary>
    [Serializable]
    public class Index : ErrorCode
    {
        [Serializable]
        public class Item {
            public int item_id;
            public int category;
            public string name;
            public int status;
            public int recovery_point;
        }

        [Serializable]
        public class Data
        {
            public Item[] item_mast;
        }

        public Index.Data data;
    }
}

namespace Master.Item {
    public class ItemIndexMasterData: GameSystem.Pattern.Singleton<ItemIndexMasterData>
    {
        bool _initializd = false;

        private Dictionary<int, Index.Item> dict = new Dictionary<int, Index.Item>();

        public override bool initialized
        {
            get { return _initializd; }
        }

        protected override void OnInitialize() {
            base.OnInitialize();

            _initializd = false;

            dict.Clear();
            // Sent with the session key and without a loading indicator; the callback runs later,
            // once the download completes.
            Game.Network.Apis.WebRequest<Index>( "item/getmast.json", new WWWForm(), (Index data) => {
                // A null response, which WebRequest passes when no download result comes back,
                // leaves initialized false.
                if( data == null ) {
                    return;
                }
                for( int i=0, length=data.data.item_mast.Length ; i<length ; ++i ) {
                    dict.Add( data.data.item_mast[i].item_id ,data.data.item_mast[i]);
                }
                AvatarIndexEnd();
            }, true, false);
        }

        protected override void OnDispose()
        {
            dict.Clear();

            base.OnDispose();
        }

        private void AvatarIndexEnd()
        {
            // Reached only after every item has been added to the dictionary.
            _initializd = true;
        }

        public Index.Item this[int id]{
            get{return dict[id];}
        }
    }
}
