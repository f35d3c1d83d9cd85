/*
 * Loads talk main categories during singleton initialization and, through a separate explicit
 * call, talk sub-categories, storing each as an array. Base initialization runs only after the
 * main list arrives with status 0. Sub-categories are fetched only when GetSubCategory is called,
 * and m_SubInit signals that they have arrived.
 */
using UnityEngine;
using System;
using System.Linq;
using GameSystem;
using GameSystem.Pattern;

namespace Master.Talk {
    /// <summary>
    /// Main- and sub-category responses both carry the ErrorCode status and wrap their array in
    /// data.category.
    /// </summary>
    [Serializable]
    public class Main : ErrorCode
    {
        [Serializable]
        public class Category
        {
            public int category_id;
            public string name;
            public int status;
            public Type talk_type;
            public int sort_num;
            public byte single_flag;
        }

        [Serializable]
        public class Data
        {
            public Category[] category;
        }

        public Data data;
	}

    [Serializable]
    public class Sub : ErrorCode
    {
        [Serializable]
        public class Category
        {
            public int category_id;
            public int sub_category_id;
            public int inner_sub_category_id;
            public string name;
            public int status;
            public int sort_num;
        }

        [Serializable]
        public class Data
        {
            public Category[] category;
        }

        public Data data;
    }

	public class TalkCategoryMasterData : GameSystem.Pattern.Singleton<TalkCategoryMasterData>
    {
        public Main.Category[] main {get; private set;}

        public Sub.Category[] sub {get; private set;}

        /// <summary>
        /// Reset by OnInitialize and set only once a sub-category response with status 0 has been
        /// stored.
        /// </summary>
        internal bool m_SubInit;

        protected override void OnInitialize()
        {
            m_SubInit = false;

            Game.Network.Apis.WebRequest<Main>( "talk/getmaincategory.json", new WWWForm(), (Main result) => {
                if( result != null && result.status == 0 ) {
                    main = result.data.category;
                    // Base initialization runs inside the callback, so it happens only after a
                    // successful response, and never when the status is non-zero or the response
                    // is null.
                    base.OnInitialize();
                }
            }, true, false);
        }

        public void GetSubCategory() {
            Game.Network.Apis.WebRequest<Sub>( "talk/getsubcategory.json", new WWWForm(), (Sub result) => {
                if( result != null && result.status == 0 ) {
                    // Entries whose inner_sub_category_id is 0 are dropped; with ids 0, 5, 0 and
                    // 7, only the entries for 5 and 7 remain.
                    sub = result.data.category.Where( (c) => c.inner_sub_category_id != 0 ).ToArray();
                    m_SubInit = true;
                }
            }, true, false);
        }

        protected override void OnDispose()
        {
            main = null;
            sub = null;

            base.OnDispose();
        }
    }
}
