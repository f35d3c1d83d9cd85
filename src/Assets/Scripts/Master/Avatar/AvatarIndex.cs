/*
 * Holds the avatar index response: an ErrorCode subclass whose data holds an array of avatar
 * entries. After deserialization, OnAfterDeserialize parses each entry's publish start and end
 * strings with the fixed format yyyy-MM-dd HH:mm:ss and the invariant culture into DateTime
 * fields.
 */
using UnityEngine;
using System;
using GameSystem;
using Game.Network;

namespace Master.Avatar
{
    public class AvatarIndex : ErrorCode, ISerializationCallbackReceiver
    {
        [System.Serializable]
        public struct Avatar
        {
            public int category_id;
            public int id;
            public string name;
            /// <summary>
            /// Byte-sized flag fields use the serializer's numeric form.
            /// </summary>
            public byte pay_item;
            public int price;
            public int status;
            public byte shop_flag;      //ショップフラグ  0-出現　1-推し　2-報酬　3-非出現

            // デフォルト色番号
            public byte default_color;

            public string shopimage;
            public Rarity rare;
            public string prefab_name;
            public string description;      //説明  

            public string publish_end_date;        //配信終了時間
            public string publish_start_date;      //配信開始時間

            /// <summary>
            /// Set by OnAfterDeserialize from the two string fields above.
            /// </summary>
            public DateTime publish_end;        //配信終了時間
            public DateTime publish_start;      //配信開始時間

            public string regist_date;          //登録日
        }

        [System.Serializable]
        public struct Data
        {
            public Avatar[] avatar;
        }

        public Data data;

        //------------------------------------------------------
        // ISerializationCallbackReceiver
        //------------------------------------------------------
        public void OnAfterDeserialize()
        {
            // Avatar is a struct, so the loop writes through data.avatar[i] to change the stored
            // element rather than a copy; ParseExact throws if either string is null or does not
            // match the format.
            for (int i = 0, max = data.avatar.Length; i < max; i++)
            {
                data.avatar[i].publish_end = System.DateTime.ParseExact(data.avatar[i].publish_end_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                data.avatar[i].publish_start = System.DateTime.ParseExact(data.avatar[i].publish_start_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Nothing needs converting before serialization.
        /// </summary>
        public void OnBeforeSerialize()
        {
        }
    }
}
