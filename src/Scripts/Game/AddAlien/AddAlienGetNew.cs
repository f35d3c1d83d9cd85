/*
 * Lets the player choose a character type for the current body. Awake reads the first-contact flag
 * and any avatar codes from the param table, sets the fixed texts and hides the dialog. Start
 * passes both values on, fetches the character list from the server and fills the list, falling
 * back to the inspector data if the request does not report success. Tapping an item opens a
 * dialog that pages through its messages. Deciding posts the chosen type and then advances to the
 * next page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Avatar.Coorde;
using GameSystem;
using GameSystem.UI;
using static Game.Network.Apis;
using Game.Page;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    //============
    //宇宙人の選択
    //============

    public class AddAlienGetNew : PageBehaviour
    {
        [SerializeField]
        Text m_Title = null;

        [SerializeField]
        AddAlienTypeContentFiller m_ContentFiller = null;

        //仮で作ったキャラクタータイプデータ
        [SerializeField]
        TypeItemData[] m_TestData = null;

        //ダイアログ
        [SerializeField]
        GameObject m_Dialog = null;
        [SerializeField]
        Text m_DialogTitle = null;
        [SerializeField]
        Text m_DialogInfo = null;
        [SerializeField]
        Text m_DialogMessage = null;
        [SerializeField]
        Text m_DialogOKButton = null;
        [SerializeField]
        Text m_DialogNOButton = null;
        [SerializeField]
        GameObject m_Arrow = null;

        /// <summary>
        /// The item behind the open dialog; OnClickDecide and OnClickNextMessage read its data.
        /// </summary>
        AddAlienTypeItem m_SelectItem = null;

        private bool m_isContact = false;
        /// <summary>
        /// Index into the selected item's info2 messages; reset to 0 on each item click.
        /// </summary>
        public int m_info2count = 0;

        //オープニングのカスタムカラー用
        private bool m_Opening = false;
        private Proto.User.AvatarCode[] m_AvatarCode = null;

        private void Awake()
        {
            base.Awake();
            if (DontDestroyClass.ParamTable(this).ContainsKey("FIRST_CONTACT"))
            {
                m_isContact = DontDestroyClass.ParamTable<bool>(this, "FIRST_CONTACT");
            }

            m_Opening = false;
            if (DontDestroyClass.ParamTable(this).ContainsKey("AVATAR_CODE"))
            {
                // The mere presence of the key sets this, even if the stored array is null.
                m_Opening = true;
                m_AvatarCode = DontDestroyClass.ParamTable<Proto.User.AvatarCode[]>(this, "AVATAR_CODE");
            }

            m_Title.text = Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 2);
            m_DialogOKButton.text = Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 3);
            m_DialogNOButton.text = Texts.get(Texts.Category.AddAlien, Texts.Family.Dialog, 4);
            m_Dialog.SetActive(false);
            // Unity does not serialize delegate fields, so inspector-made items get their callback
            // here.
            foreach (var td in m_TestData)
            {
                td.callback = OnClickCallBack;
            }
        }

        private IEnumerator Start()
        {
            // Written back right away so the following pages find the same values; m_AvatarCode is
            // written even when it was not passed in.
            DontDestroyClass.ParamTable(this, "FIRST_CONTACT", m_isContact);
            DontDestroyClass.ParamTable(this, "AVATAR_CODE", m_AvatarCode);

            CharaList getdata = null;
            WWWForm wwwform = new WWWForm();

            WebRequest<CharaList>("body/charalist.json", wwwform, (CharaList indata) =>
            {
                getdata = indata;
            }, exceptionWhenError: true);

            // The wait ends only once the callback has set getdata.
            yield return new WaitUntil(() => getdata != null);

            if (getdata.status == 0 && getdata.data.list != null)
            {
                var addlist = new List<TypeItemData>();

                foreach (var chara in getdata.data.list)
                {
                    var data = new TypeItemData
                    {
                        id = chara.chara_id,
                        title = chara.name,
                        info1 = chara.description1,
                        info2 = chara.description2,
                        callback = OnClickCallBack
                    };
                    addlist.Add(data);
                }

                // A successful but empty list adds nothing and does not fall back to the test
                // data.
                if (addlist.Count != 0)
                {
                    AddItems(addlist.ToArray());
                }
            }
            else
            {
                //サーバからが取れなかったらのダミー用
                AddItems(m_TestData);
            }
        }

        /// <summary>
        /// クリック--　プレイヤーのキャラクターを変更
        /// </summary>
        public void OnClickDecide()
        {
            m_Dialog.SetActive(false);
            if (m_SelectItem != null)
            {
                StartCoroutine(SetType());
            }
        }

        /// <summary>
        /// Posts the selected character id together with the current body id, waits for the
        /// callback, then advances whatever the response contains.
        /// </summary>
        IEnumerator SetType()
        {
            int bodyid = CoordeModel.Instance.BodyId;

            bool endflag = false;
            WWWForm wwwform = new WWWForm();
            wwwform.AddField("chara", m_SelectItem.m_Data.id);
            wwwform.AddField("body_id", bodyid);
            WebRequest<ErrorCode>("body/setchara.json", wwwform, (ErrorCode indata) =>
            {
                endflag = true;
            }, exceptionWhenError: true);

            yield return new WaitUntil(() => endflag);

            GotoNext();
        }

        public void OnClickCancel()
        {
            m_Dialog.SetActive(false);
        }

        //アイテム追加
        public void AddItems(TypeItemData[] items)
        {
            // Null or empty input leaves the list untouched and skips the refresh.
            if (items == null) { return; }
            if (items.Length <= 0) { return; }

            // Select is deferred, so each Contains call enumerates itemList as it stands at that
            // moment. Ids already in the list are skipped.
            var ids = m_ContentFiller.itemList.Select(t => t.id);

            foreach (var item in items)
            {
                if (!ids.Contains(item.id))
                {
                    m_ContentFiller.AddItem(item);
                }
            }

            // Refreshes once after the whole batch instead of once per item.
            m_ContentFiller.RefleshContent();
        }

        //クリック時コールバック
        void OnClickCallBack(AddAlienTypeItem itemdata)
        {
            m_info2count = 0;
            m_SelectItem = itemdata;
            // Adds the etc text 0 suffix to the item title for the dialog heading.
            m_DialogTitle.text = itemdata.m_Data.title + Texts.get(Texts.Category.AddAlien, Texts.Family.Etc, 0);
            m_DialogInfo.text = itemdata.m_Data.info1;
            m_DialogMessage.text = itemdata.m_Data.info2[m_info2count];
            // The arrow for paging is shown only when there is more than one message to cycle
            // through.
            if (m_SelectItem.m_Data.info2.Length > 1)
            {
                m_Arrow.SetActive(true);
            }
            else
            {
                m_Arrow.SetActive(false);
            }
            m_Dialog.SetActive(true);
        }

        //矢印の次のメッセージの準備
        public void OnClickNextMessage()
        {
            // Wraps back to the first message, e.g. with 3 messages the index goes 0, 1, 2, 0.
            m_info2count = (m_info2count + 1) % (m_SelectItem.m_Data.info2.Length);
            m_DialogMessage.text = m_SelectItem.m_Data.info2[m_info2count];
        }

        //キャラクター１つ分のデータ
        [Serializable]
        public class TypeItemData
        {
            public int id = 0;
            public string title = null;
            public string info1 = null;
            public string[] info2 = null;
            /// <summary>
            /// Set per item to OnClickCallBack; AddAlienTypeItem invokes it with itself when
            /// tapped.
            /// </summary>
            public Action<AddAlienTypeItem> callback = null;
        }
    }
}
