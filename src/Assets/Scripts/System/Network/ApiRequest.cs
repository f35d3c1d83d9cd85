/*
 * Wraps the game server calls in static helpers that build a form, post it to the configured host
 * and decode the reply. SetHostAddress supplies the host, and Login stores the session key that
 * later requests attach; both are static state shared by all calls. WebRequest is the common path:
 * it adds the session and version fields, optionally shows a loading indicator, and decodes the
 * reply into the expected ErrorCode subtype. CheckErrorCode then routes certain negative statuses
 * to game-level dialogs, and only other results reach the caller. Nested classes group endpoint
 * helpers by feature.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using GameSystem;
using GameSystem.NetWork;
using Game.FurnitureShop;

namespace Game.Network {
    public static class Apis
    {
        /// <summary>
        /// Host parts stay empty until SetHostAddress assigns them.
        /// </summary>
        private static string URL = string.Empty;
        private static string SECOND_URL = string.Empty;
        private static string STATIC_URL = string.Empty;

        /// <summary>
        /// Assigned by Login from a response and sent as session_key by every request that leaves
        /// useSessionKey true.
        /// </summary>
        public static string sessionKey { get; set; }
        public static void SetHostAddress(string url, string second, string staticurl) {
            URL = url;
            SECOND_URL = second;
            STATIC_URL = staticurl;
        }

        private static string GetHostURL(){
            // For URL "root" and SECOND_URL "sub" the result is "root/sub", and WebRequest then
            // appends "/" plus the endpoint path.
            string host = URL + "/" + SECOND_URL;
            return host;
        }

        public static string GetTopHostURL(){
            string host = URL;
            return host;
        }

        public static string GetStaticURL(){
            return STATIC_URL;
        }

        /// <summary>
        /// Returns true when the status is handled here by a restart or version dialog, and
        /// WebRequest then withholds the result from the caller. Any other status, including 0 and
        /// unlisted negatives, returns false.
        /// </summary>
        private static bool CheckErrorCode(ErrorCode indata, string errurl){
            if (indata.status == -101)
            {
                // The dialog body is the maintenance_text supplied in the server response.
                GameManager.RestartDiag(Texts.get(Texts.Category.Error, Texts.Family.UI, 501), indata.maintenance_text);
                return true;
            }

            if (indata.status == -103 || indata.status == -104 || indata.status == -2 || indata.status == -6)
            {
                // The status is negated to pick text ids, so -2 looks up entry 2 in both the
                // Dialog and the UI families.
                GameManager.RestartDiag(Texts.get(Texts.Category.Error, Texts.Family.Dialog, -indata.status), Texts.get(Texts.Category.Error, Texts.Family.UI, -indata.status));
                return true;
            }

            if (indata.status == -201)
            {   //ver上げて
                GameManager.VertionError();
                return true;
            }

            // Handled the same way as -201, with the same version error call.
            if (indata.status == -202)
            {
                GameManager.VertionError();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts the form and, on completion, calls inEndFunc with the decoded response, or with
        /// null when no download handler comes back. Returns the coroutine from HttpManager so the
        /// request can be passed to CancelRequest.
        /// </summary>
        public static Coroutine WebRequest<T>(string api, WWWForm wwwForm, System.Action<T> inEndFunc, bool useSessionKey = true, bool isLoading = true, bool isDisableScreen = false, bool isEnableFacilityCache = false, bool exceptionWhenError = false) where T : ErrorCode
        {
            if (useSessionKey)
			{
				// Registration and login pass useSessionKey false because no key exists before
				// login.
				wwwForm.AddField("session_key", sessionKey);
            }

            GameManager gameManager = GameManager.Instance;

            //サーバーから取得したバージョン情報に書き換える
            wwwForm.AddField("app_version", gameManager.ServerReturnVersion());

            // The indicator started here is ended at the top of the response callback, so start
            // and end stay paired for both null and decoded responses.
            if (isLoading) {
                GameSystem.UI.Loading.StartLoading();
            }

			return HttpManager.WebRequest (
                GetHostURL() + "/" + api,
                wwwForm, 
				(DownloadHandler downloadHandler) =>
				{
                    if (isLoading) {
                        GameSystem.UI.Loading.EndLoading();
                    }

					// A null handler skips decoding and CheckErrorCode, so callbacks must handle a
					// null argument.
					if (downloadHandler == null)
					{
						if (inEndFunc != null)
							inEndFunc (null);
                        return;
					}

                    // The text is decoded as the caller's type T, so each endpoint's callback gets
                    // its own response shape alongside the shared status field.
                    T loginStatus = ErrorCode.Decode<T>(downloadHandler.text);

                    bool checkErr = CheckErrorCode(loginStatus, api);

                    // Statuses handled by CheckErrorCode never reach inEndFunc, so callbacks do
                    // not see those failures.
                    if (checkErr == false && inEndFunc != null)
                    {
                        inEndFunc(loginStatus);
                    }
                }
            );
        }

        /// <summary>
        /// Takes a coroutine returned by WebRequest or by one of the helpers that pass it on.
        /// </summary>
        public static void CancelRequest(Coroutine coroutine)
        {
            HttpManager.CancelRequest(coroutine);
        }
        
        public static void FirstLogin(string name, System.Action<NewRegistStatus> inEndFunc) {
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("name", name);

            // Sent without a session key, since registration happens before any login.
            WebRequest("regist/regist.json", wwwForm, inEndFunc, false, true);
        }

        public static void Login(string uuid, string token, System.Action<LoginStatus> inEndFunc) {
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("uuid", uuid);
            // The token field is left out when the token is null or empty.
            if( !string.IsNullOrEmpty(token) ) {
                wwwForm.AddField("fcm_token", token);
            }
            wwwForm.AddField("term_id", 2);

            // Also sent without a session key; the key comes from this response.
            WebRequest("login/login.json", wwwForm, (LoginStatus loginStatus) =>
            {
                if( loginStatus != null ) {
                    // A null response leaves the previously stored key unchanged.
                    sessionKey = loginStatus.data.session_key;
                }

                inEndFunc( loginStatus );
            }, false, true);
        }

		public static void Registration(string avatar, string furniture, System.Action<ErrorCode> inEndFunc) {
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("init_avatar_code", avatar);
			wwwForm.AddField("init_furniture_code", furniture);

			WebRequest("/user/approval.json", wwwForm, (ErrorCode result) => {
                // After an approval with status 0, the saved uuid is copied into Regular_uuid and
                // written out before the caller is notified.
                if( result != null && result.status == 0 ) {
                    var manager = GameManager.Instance;
                    manager.saveData.Regular_uuid = manager.saveData.uuid;
                    manager.WriteSaveData(false);
                }

				if (inEndFunc != null)
					inEndFunc (result);
			}, true, true);
		}

        /// <summary>
        /// Fetches a timeline page without a loading indicator and returns the coroutine, so a
        /// pending page load can be cancelled.
        /// </summary>
        public static Coroutine GetTimeline(int bodyId, int page, System.Action<TimelineData> inEndFunc, bool reafflag = true) {
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("body_id", bodyId);
			wwwForm.AddField("page", page);

			return WebRequest("talk/gettimeline.json", wwwForm, inEndFunc, true, false);
        }

		public static Coroutine GetFineList(int userId, int bodyId, int page, System.Action<TimelineData> inEndFunc) {
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("user_id", userId);
			wwwForm.AddField("body_id", bodyId);
			wwwForm.AddField("page", page);

			return WebRequest("talk/finelist.json", wwwForm, inEndFunc, true, false);
        }

		public static Coroutine Fine(int id, bool isValid, System.Action<ErrorCode> inEndFunc) {
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("timeline_id", id);

			// isValid picks the endpoint: true posts to talk/fine.json and false to
			// talk/fineinvalid.json, both with the same timeline_id.
			return WebRequest("talk/" + (isValid ? "fine" : "fineinvalid") + ".json", wwwForm, inEndFunc, true, false);
        }

		public static Coroutine GetCheer(int subCategoryId, int bodyId, System.Action<CheerData> inEndFunc) {
			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("sub_category_id", subCategoryId);
			wwwForm.AddField("body_id", bodyId);

			return WebRequest("talk/getcheer.json", wwwForm, inEndFunc, true, false);
        }

		/// <summary>
		/// Fetches the body list with the session key and without a loading indicator.
		/// </summary>
		public static class User
		{
			public static void GetBodyList(System.Action<Proto.User.BodyList> inEndFunc)
			{
				WWWForm wwwForm = new WWWForm();

				WebRequest("user/getbodylist.json", wwwForm, inEndFunc, true, false);
			}
		}

		public static class Body
		{
            /// <summary>
            /// Shows the loading indicator for the request; the callback receives a body list.
            /// </summary>
            public static void SetAvatarCode(int bodyId, int slotId, string avatarCode, string name, System.Action<Proto.User.BodyList> inEndFunc)
			{
				WWWForm wwwForm = new WWWForm();
				wwwForm.AddField("body_id", bodyId);
				wwwForm.AddField("slot_id", slotId);
				wwwForm.AddField("avatar_code", avatarCode);
                wwwForm.AddField("name", name );

                WebRequest("/body/setavatarcode.json", wwwForm, inEndFunc, true, true);
			}

			public static void RemoveAvatarSlot(int bodyId, int slotId, System.Action<Proto.User.BodyList> inEndFunc)
			{
				WWWForm wwwForm = new WWWForm();
				wwwForm.AddField("body_id", bodyId);
				wwwForm.AddField("slot_id", slotId);

				WebRequest("/body/deletecoord.json", wwwForm, inEndFunc, true, true);
			}
		}

        public static class AvatarBag
        {
            /// <summary>
            /// Every AvatarBag helper has optional arguments: page defaults to 1 and user_id to 0.
            /// A null callback is allowed because WebRequest checks for it.
            /// </summary>
            public static void List(int page = 1, System.Action<Proto.AvatarBag.List> inEndFunc = null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("page", page);

                Apis.WebRequest("avatarbag/list.json", wwwForm, inEndFunc, true, false);
            }
            /// <summary>
            /// The Other variants add user_id to read another user's lists.
            /// </summary>
            public static void OtherUserList(int page = 1, int user_id = 0, System.Action<Proto.AvatarBag.List> inEndFunc = null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("page", page);
                wwwForm.AddField("user_id", user_id);

                Apis.WebRequest("avatarbag/listother.json", wwwForm, inEndFunc, true, false);
            }

            public static void PluralList(int page = 1, System.Action<Proto.AvatarBag.PluralList> inEndFunc = null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("page", page);

                Apis.WebRequest("avatarbag/doublelist.json", wwwForm, inEndFunc, true, false);
            }

            public static void OtherUserPluralList(int page = 1, int user_id = 0, System.Action<Proto.AvatarBag.PluralList> inEndFunc = null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("page", page);
                wwwForm.AddField("user_id", user_id);

                Apis.WebRequest("avatarbag/doublelistother.json", wwwForm, inEndFunc, true, false);
            }

            public static void WishList(int page = 1, System.Action<Proto.AvatarBag.WishList> inEndFunc = null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("page", page);

                Apis.WebRequest("wantlist/getlist.json", wwwForm, inEndFunc, true, false);
            }

            public static void OtherUserWishList(int page = 1, int user_id = 0, System.Action<Proto.AvatarBag.WishList> inEndFunc = null)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("page", page);
                wwwForm.AddField("user_id", user_id);

                Apis.WebRequest("wantlist/getlistother.json", wwwForm, inEndFunc, true, false);
            }
        }

        /// <summary>
        /// The list calls here run without a loading indicator, while the set, delete and option
        /// calls below show it.
        /// </summary>
        public static class Room
        {
            public static void GetFurnitureList(System.Action<Proto.Room.FurnitureListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();

                Apis.WebRequest("room/list.json", wwwForm, inEndFunc, true, false);
            }

            public static void GetOtherFurnitureList(int user_id , System.Action<Proto.Room.FurnitureListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("user_id", user_id);

                Apis.WebRequest("room/listother.json", wwwForm, inEndFunc, true, false);
            }

            public static void GetFurniturePluralList(System.Action<Proto.Room.FurniturePluralListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();

                Apis.WebRequest("room/doublelist.json", wwwForm, inEndFunc, true, false);
            }

            public static void GetOtherFurniturePluralList(int user_id, System.Action<Proto.Room.FurniturePluralListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("user_id", user_id);

                Apis.WebRequest("room/doublelistother.json", wwwForm, inEndFunc, true, false);
            }

            public static void GetRoomList(System.Action<Proto.Room.RoomListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();

                Apis.WebRequest("room/getroomlist.json", wwwForm, inEndFunc, true, false);
            }

            public static void SetFurnitureCode(int roomId, int no, int slotId, string name, string furnitureCode, System.Action<Proto.Room.RoomListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();

                wwwForm.AddField("room_id", roomId);
                wwwForm.AddField("no", no);
                wwwForm.AddField("slot_id", slotId);
                wwwForm.AddField("name", name);
                wwwForm.AddField("furniture_code", furnitureCode);

                // The wrapper forwards the decoded room list, or null, to inEndFunc unchanged.
                Apis.WebRequest("room/setfurniturecode.json", wwwForm,
                    (Proto.Room.RoomListData getData) =>
                    {
                        inEndFunc(getData);
                    }
                    , true, true);
            }

            public static void RemoveFavoriteFurnitureCode(int roomId, int slotId, System.Action<Proto.Room.RoomListData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();

                wwwForm.AddField("room_id", roomId);
                wwwForm.AddField("slot_id", slotId);
                Apis.WebRequest("room/deletecoord.json", wwwForm,
                    (Proto.Room.RoomListData getData) =>
                    {
                        inEndFunc(getData);
                    }
                    , true, true);
            }

            public static void SetFurnitureOption(int id, string option, System.Action<Proto.Room.SetFurnitureOptionData> inEndFunc)
            {
                WWWForm wwwForm = new WWWForm();

                wwwForm.AddField("id", id);
                wwwForm.AddField("option", option);

                Apis.WebRequest("room/setfurnitureoption.json", wwwForm, inEndFunc, true, true);
            }
        }

        public static class AvatarRoom
        {
            public enum Type
            {
                Avatar,
                Furniture,
            }

            /// <summary>
            /// Posts id_csv, left out when newids is null, to the avatar-bag or room endpoint
            /// chosen by type. A value outside Avatar and Furniture sends nothing, and the callback
            /// is never called.
            /// </summary>
            public static void ChangeNew(Type type, string newids, System.Action<ErrorCode> inEndFunc = null)
            {
                var form = new WWWForm();

                if (newids != null)
                    form.AddField("id_csv", newids);

                if (type == Type.Avatar)
                {
                    Apis.WebRequest("avatarbag/changenewflag.json", form, inEndFunc, true, true);
                }
                else if (type == Type.Furniture)
                {
                    Apis.WebRequest("room/changenewflag.json", form, inEndFunc, true, true);
                }
            }
        }

        public static class FurnitureShop
        {
            public static void Buy( int furnitureId, System.Action<Proto.FurnitureShop.FurnitureShopBuyData> inEndFunc )
            {
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("furniture_id", furnitureId);
                // A new Guid is generated on each call, so two purchases of the same furniture
                // send different order ids.
                wwwForm.AddField("order_id", System.Guid.NewGuid().ToString() );
                Apis.WebRequest( "furnitureshop/buy.json", wwwForm, inEndFunc, true, true );
            }

            public static void Index( System.Action<Master.Room.FurnitureShopIndexData> inEndFunc )
            {
                WWWForm wwwForm = new WWWForm();
                Apis.WebRequest( "furnitureshop/index.json", wwwForm, inEndFunc, true, false );
            }

            public static void GetFurnitureCategory( System.Action<Master.FurnitureShop.FurnitureShopCategorysData> inEndFunc )
            {
                WWWForm wwwForm = new WWWForm();
                Apis.WebRequest( "furnitureshop/getmaincategory.json", wwwForm, inEndFunc, true, false );
            }

            /// <summary>
            /// The response is the data that FurnitureShopSubCategorysMasterData loads into its
            /// lookup table.
            /// </summary>
            public static void GetFurnitureSubCategory( System.Action<Master.FurnitureShop.FurnitureShopSubCategorysData> inEndFunc )
            {
                WWWForm wwwForm = new WWWForm();
                Apis.WebRequest( "furnitureshop/getsubcategory.json", wwwForm, inEndFunc, true, false );
            }
        }
    } // class Apis
}
