/*
 * Keeps a client-side cache of the user's avatar inventory and body list, and tracks which body is
 * selected by its position in that list. The two lists are filled by separate asynchronous
 * requests, and the model counts as initialized only after both callbacks have run. Saving an
 * outfit chains four steps: the server code update, a local inventory update, optional body and
 * slot image uploads, and a final body list refresh. Each step starts only from the previous
 * step's callback. Most getters index into the body list with the selected position, so they need
 * a loaded body list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Proto.User;
using System;
using GameSystem.UI;
using Game.Network;
using AvatarInventory = Proto.AvatarBag.List.AvatarInventory;

namespace Game.Avatar.Coorde
{
    public class CoordeModel : GameSystem.Pattern.Singleton<CoordeModel>
    {
        /// <summary>
        /// Set by the avatar inventory request callback.
        /// </summary>
        internal bool initedFirst;
        /// <summary>
        /// Set by the body list request callback.
        /// </summary>
        internal bool initedSecond;

        /// <summary>
        /// A position in bodyList, not a body_id; CreateActiveAlien and the getters below rely on
        /// that.
        /// </summary>
        public int m_NowSelectUtyujin;
        public CoordeModel()
        {
        }

        // Initialize取得
        public List<AvatarInventory> avatarList { get; private set; }

        // コーデ取得
        private List<Proto.User.BodyList.List> bodyList { get; set; }

        /// <summary>
        /// Selects the first body whose body_id equals id. If no body matches, the previous
        /// selection is kept unchanged.
        /// </summary>
        public void CreateActiveAlien(int id)
        {
            int i = 0;
            // 通し番号に変換
            for (i = 0; i < bodyList.Count; i++)
            {
                if (bodyList[i].body_id == id)
                {
                    m_NowSelectUtyujin = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the position of the first body with this body_id, or 0 when none matches, so an
        /// unknown id maps to the first body.
        /// </summary>
        public int BodyIdtoIndex(int id)
        {
            int i = 0;
            // 通し番号に変換
            for (i = 0; i < bodyList.Count; i++)
            {
                if (bodyList[i].body_id == id)
                {
                    return i;
                }
            }
            return 0;
        }

        public int BodyId
        {
            get
            {
                return bodyList[m_NowSelectUtyujin].body_id;
            }
        }
        public int RoomId
        {
            get
            {
                return bodyList[m_NowSelectUtyujin].room_id;
            }
        }
        public int BodyListMax
        {
            get
            {
                return bodyList.Count;
            }
        }

        /// <summary>
        /// Always 0, so GetNowSlot reads the first slot and the active slot lookups search for
        /// slot_id 0.
        /// </summary>
        public int SlotId
        {
            get
            {
                return 0;
            }
        }

        public BodyList.List GetNowBodyList
        {
            get
            {
                return bodyList[m_NowSelectUtyujin];
            }
        }
        public List<BodyList.List> GetNowAllBodyList
        {
            get
            {
                return bodyList;
            }
        }

        public BodyList.Slot GetNowSlot
        {
            get
            {
                return GetNowBodyList.slot[SlotId];
            }
        }

        /// <summary>
        /// Stays false until both UpdateAvatarLists and UpdateBodyList have received their
        /// responses.
        /// </summary>
        public override bool initialized
        {
            get
            {
                return initedFirst && initedSecond;
            }
        }

        /// <summary>
        /// Only the avatar list is requested here, so initialized stays false until UpdateBodyList
        /// has also completed.
        /// </summary>
        protected override void OnInitialize()
        {
            initedFirst = false;
            initedSecond = false;
            // アバター一覧の反映
            UpdateAvatarLists();
            base.OnInitialize();
        }

        public void UpdateAvatarLists()
        {
            initedFirst = false;
            // The list is replaced only when the response arrives; until then avatarList keeps its
            // previous contents or is null.
            Apis.AvatarBag.List(1, data =>
            {
                avatarList = data.data.avatar_inventory.ToList();

                initedFirst = true;
            });
        }
        public void UpdateBodyList(Action<int> action = null)
        {
            initedSecond = false;
            Apis.User.GetBodyList(getData =>
            {
                // Replacing the list can change what the position stored in m_NowSelectUtyujin
                // points to.
                bodyList = getData.data.list.ToList();

                if (action != null)
                {
                    // Runs before initedSecond is set, so the action still sees initialized as
                    // false.
                    action(getData.status);
                }

                initedSecond = true;
            });
        }

        /// <summary>
        /// slotId is a position in the selected body's slot array, not a server slot_id. The action
        /// receives the status of the final body list refresh on success, or the negative status
        /// from the save. When the first response status is non-zero, only the loading indicator is
        /// closed.
        /// </summary>
        public void SaveCoorde( int slotId,  CoordeData coordeData, string name, byte[] bytes, byte[] coordeimage , Action<int> action)
        {
            Loading.StartLoading();

            int SlotId = 0;
            // そのスロットが存在している場合は上書き（更新する）
            if (slotId < GetNowBodyList.slot.Length)
            {
                SlotId = GetNowBodyList.slot[slotId].slot_id;
            }
            // 存在していない場合は新規作成する
            else
            {
                int maxslottempid = 0;
                foreach (var slotitem in GetNowBodyList.slot)
                {
                    if (maxslottempid < slotitem.slot_id)
                    {
                        maxslottempid = slotitem.slot_id;
                    }
                }

                SlotId = maxslottempid + 1;
            }

            
            // BodyId is read again inside the callbacks, so the upload goes to whichever body is
            // selected when each callback runs.
            Apis.Body.SetAvatarCode(BodyId, SlotId, coordeData.ToAvatarCode(), name, data =>
            {
                if(data.status == 0)
                {
                    BodyList value = data;
                    if (value.status >= 0)
                    {
                        // Updates the cached inventory before the uploads, without waiting for the
                        // refreshed lists.
                        UpdateAvatarInventory(coordeData, BodyId);
                        // Nested callbacks fix the order: body image, then slot image, then the
                        // list refresh, then closing the loading indicator.
                        SendBodySave(bytes,()=> 
                            SendCoordeImage(BodyId, SlotId,coordeimage,()=>
                            {
                                // 最後にbodylistを更新する
                                UpdateBodyList(action);
                                Loading.EndLoading();
                            }));
                    }
                    else
                    {
                        Loading.EndLoading();
                        if (action != null)
                        {
                            action(value.status);
                        }
                    }
                    
                }
                else
                {
                    Loading.EndLoading();
                }
            });
        }

        private void SendBodySave(byte[] ping,Action callback)
        {
            // A null payload skips the request but still calls the callback, so the save chain
            // goes on.
            if (ping != null)
            {
                WWWForm sendForm = new WWWForm();
                sendForm.AddField("body_id", BodyId);
                sendForm.AddBinaryData("upfile", ping);
                // The callback runs whatever status the response carries.
                Network.Apis.WebRequest<StatusCode>("body/save.json", sendForm, (data) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                 }, true, true);
            }
            else
            {
                if(callback != null)
                {
                    callback();
                }
            }
        }

        private void SendCoordeImage(int bodyid,int slotid, byte[] ping, Action callback)
        {
            if (ping != null)
            {
                WWWForm sendForm = new WWWForm();
                sendForm.AddField("id", bodyid);
                sendForm.AddField("slot", slotid);
                // Sends category 1 with every slot image; no other value is used here.
                sendForm.AddField("category", 1);
                sendForm.AddBinaryData("upfile", ping);

                Network.Apis.WebRequest<StatusCode>("slotimage/save.json", sendForm, (data) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }, true, true);
            }
            else
            {
                if (callback != null)
                {
                    callback();
                }
            }

            
        }

        public void RemoveCoorde(int slotId, Action<int> action)
        {
            // Position 0 cannot be removed; the call returns without a request and without calling
            // action.
            if(slotId <= 0)
            {
                return;
            }

            // Converts the position into the server slot_id; a position past the array throws
            // here.
            int SlotId = GetNowBodyList.slot[slotId].slot_id;

            Loading.StartLoading();
            Apis.Body.RemoveAvatarSlot(BodyId, SlotId, data =>
            {
                if(data.status == 0)
                {
                    BodyList value = data;
                    if (value.status >= 0)
                    {
                        // The refreshed body list comes back in the removal response, so no
                        // separate GetBodyList call is needed.
                        bodyList = value.data.list.ToList();
                    }

                    if (action != null) { action(data.status); }
                }
                Loading.EndLoading();
            });
        }

        /// <summary>
        /// Detaches every cached item from this body first, then reattaches each item whose
        /// inventory id matches one in coordeData.coordinates.
        /// </summary>
        private void UpdateAvatarInventory(CoordeData coordeData, int bodyId)
        {
            // コードを解放する
            var all = avatarList;
            foreach (var item in all.Where(item => item.body_id == bodyId))
            {
                item.body_id = 0;
            }
 
            // コードをくわえる
            foreach (var avatar in coordeData.coordinates)
            {
                for(int i_1=0,max=all.Count;i_1 < max;i_1++)
                {
                        if (avatar.Value.id == all[i_1].id)
                        {
                            all[i_1].body_id = bodyId;
                            continue;
                        }
                }
                }
        }
        /// <summary>
        /// New entries are marked new (new_flag 1) and unassigned (body_id 0). user_id is left at 0
        /// because it is not known locally.
        /// </summary>
        public void AddInventory(CommonData.BuyIDs[] idlist,int dist_flag, string gacha_name = "")
        {
            foreach (var item in idlist)
            {
                var obj = new Proto.AvatarBag.List.AvatarInventory
                {
                    id = item.id,
                    avatar_id = item.item_id,
                    body_id = 0,
                    user_id = 0,
                    use_flag = false,
                    new_flag = 1,
                    dist_flag = dist_flag,
                    gacha_name = gacha_name
                };

                avatarList.Add(obj);
            }
        }
        public AvatarInventory GetInventory(int id)
        {
            // Throws when no entry has this id, because First has no fallback.
            return avatarList.First(item => item.id == id);
        }

        /// <summary>
        /// Returns the first slot whose slot_id equals SlotId, or slot 0 when none matches. The
        /// slot array must not be empty.
        /// </summary>
        public BodyList.Slot getNowActiveSlot()
        {
            int slotId = SlotId;
            BodyList.Slot _activeSlot = GetNowBodyList.slot[0];
            foreach (var slot in GetNowBodyList.slot)
            {
                if (slot.slot_id == slotId)
                {
                    _activeSlot = slot;
                    break;
                }
            }

            return _activeSlot;
        }
        /// <summary>
        /// Matches by avatar_id and takes only the first inventory entry for each code entry.
        /// Duplicates of one avatar are therefore listed once for each code entry, not once for
        /// each owned copy.
        /// </summary>
        public List<AvatarInventory> getNowWearList()
        {
            List<AvatarInventory> templist = new List<AvatarInventory>();
            BodyList.Slot _activeSlot = GetNowBodyList.slot[0];
            foreach (var slot in GetNowBodyList.slot)
            {
                if (slot.slot_id == SlotId)
                {
                    _activeSlot = slot;
                    break;
                }
            }

            foreach (var item in _activeSlot.avatar_code_data)
            {
                foreach (var litem in avatarList)
                {
                    if (litem.avatar_id == item.avatar_id)
                    {
                        templist.Add(litem);
                        break;
                    }
                }
            }

            return templist;
        }
    }
}
