/*
 * Serves clerk master data: ClerkListData models the clerk/list.json response, and ClerkList is a
 * singleton that fetches it on initialize and answers lookups. Each Mast entry turns its
 * avatar_code strings into AvatarCode data after deserialization and then drops the strings.
 * ClerkList stores the entries only for a non-null response with success status; until then, or
 * after dispose, both indexers return null. Each lookup scans the array and returns the first
 * entry matching the clerk ID or the room area.
 */
using Game.Network;
using GameSystem;
using GameSystem.Pattern;
using Proto.User;
using System;
using UnityEngine;

namespace Master.Clerk
{
    /// <summary>
    /// 家臣マスター
    /// </summary>
    [System.Serializable]
    public class ClerkListData : ErrorCode
    {
        [System.Serializable]
        public class Mast : ISerializationCallbackReceiver
        {
            public ClerkID clerk_id;
            public ClerkArea clerk_area_id;
            public string name;
            public string area_name;
            /// <summary>
            /// 家臣アバターの装備コード配列
            /// </summary>
            public string[] avatar_code;
            /// <summary>
            /// Skipped by the serializer; OnAfterDeserialize fills it from avatar_code.
            /// </summary>
            [NonSerialized()]
            public AvatarCode[] avatar_code_data;
            public byte status;

            public void OnAfterDeserialize()
            {
                // An empty array leaves avatar_code_data null and keeps the empty strings array.
                if (avatar_code.Length <= 0)
                    return;

                avatar_code_data = AvatarCode.ConvertAvatarCodeArray(avatar_code);
                // After conversion only the AvatarCode form remains on the entry.
                avatar_code = null;
            }

            public void OnBeforeSerialize()
            {
            }
        }

        [System.Serializable]
        public class Data
        {
            public Mast[] mast;
        }

        public Data data;
    }

    public class ClerkList : Singleton<ClerkList>
    {
        /// <summary>
        /// Null until a successful response arrives and again after OnDispose.
        /// </summary>
        public ClerkListData.Mast[] mast { get; private set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Apis.WebRequest<ClerkListData>("clerk/list.json",
                new WWWForm(),
                (ClerkListData result) =>
                {
                    // A failed or null response leaves mast unchanged.
                    if (result != null && result.status == (int)ErrorCode.Code.Success)
                    {
                        mast = result.data.mast;
                    }
                });
        }

        protected override void OnDispose()
        {
            mast = null;

            base.OnDispose();
        }

        /// <summary>
        /// 家臣IDから家臣の情報を取得
        /// </summary>
        public ClerkListData.Mast this[ClerkID id]
        {
            get
            {
                if (mast == null)
                    return null;

                for (int i = 0; i < mast.Length; i++)
                {
                    // Returns the first match; a later entry with the same ID is never reached.
                    if (mast[i].clerk_id == id)
                        return mast[i];
                }

                return null;
            }
        }

        /// <summary>
        /// 部屋エリアIDから家臣の情報を取得
        /// </summary>
        public ClerkListData.Mast this[ClerkArea area]
        {
            get
            {
                if (mast == null)
                    return null;

                for (int i = 0; i < mast.Length; i++)
                {
                    // Same first-match scan, keyed by room area instead of clerk ID.
                    if (mast[i].clerk_area_id == area)
                        return mast[i];
                }

                return null;
            }
        }
    }
}
