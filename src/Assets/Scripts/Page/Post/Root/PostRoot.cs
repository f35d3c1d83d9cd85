/*
 * Hosts the post page and is shared by the notice, present and trade states through their m_Root.
 * Awake reads the viewed user, the close and startup options and the owning Post from the
 * parameter table. It then picks the toggle group for the player's own post or another user's
 * post, and shows either the tabs or the start notice. Start writes these values back and turns on
 * the toggle whose name matches the requested tab. The page also owns the bottom button, the
 * new-mail badges and the list operations the states call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Communication;
using GameSystem;
using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;

namespace Game.Page
{
	public class PostRoot : PageBehaviour
	{
		public const string POST_ROOT = "POST_ROOT";

		[SerializeField]
		private
		Button m_Bottom;

		[SerializeField]
		private
		PostContentFiller m_ContentFiller;

		public
		PostContentFiller contentFiller
		{
			get
			{
				return m_ContentFiller;
			}
		}

		[SerializeField]
		private
		ToggleGroup m_MyTGroup;

		[SerializeField]
		private
		ToggleGroup m_OtherTGroup;

		[SerializeField]
		GameObject m_StartNotice;

		/// <summary>
		/// Set by comparing against the saved user id; OnClickIcon uses it to decide which side of
		/// a mail to open.
		/// </summary>
		[HideInInspector]
		public
		bool m_MyPost = true;

		private
		ToggleGroup m_TGroup;

		public
		int UserID
		{
			get;
			private set;
		}

		private
		Post m_Post;

		[System.Serializable]
		public class tNewBadge
		{
			public GameObject m_Object;
			public MailType m_Type;
		}


		/// <summary>
		/// Each badge is shown only while Main reports new mail of its type.
		/// </summary>
		[SerializeField]
		List<tNewBadge> m_NewBagge;

		List<Toggle> m_ToggleList = new List<Toggle>();

		string m_OldScene;

		public
		System.Action mSendMailCallback;

		void Awake()
		{
			base.Awake();

			GameManager gamemgr = GameManager.Instance;
			var userData = gamemgr.userData;

			UserID = userData.userbase.user_id;
			// Defaults to the logged-in user; a POST_OPEN_USERID in the parameter table opens
			// another user's post instead.
			if (DontDestroyClass.ParamTable(this).ContainsKey("POST_OPEN_USERID"))
			{
				UserID = DontDestroyClass.ParamTable<int>(this, "POST_OPEN_USERID");
			}

			// 自分のページかどうか
			if (UserID == gamemgr.saveData.user_id)
				m_MyPost = true;
			else
				m_MyPost = false;
			
			if (DontDestroyClass.ParamTable(this).ContainsKey("POST_ALLCLOSE"))
			{
				allclose = DontDestroyClass.ParamTable<bool>(this, "POST_ALLCLOSE");
			}

			if (DontDestroyClass.ParamTable(this).ContainsKey("POST_STARTUP"))
			{
				m_StartcallScr = DontDestroyClass.ParamTable<MyPageViewModel>(this, "POST_STARTUP"); // 通知
			}

			m_Post = DontDestroyClass.ParamTable<Post>(this, "POST");

			m_OldScene = string.Empty;
			m_BottomCallback = null;
			if (DontDestroyClass.ParamTable(this).ContainsKey("POST_OPENID"))
			{
				scenename = DontDestroyClass.ParamTable<string>(this, "POST_OPENID");
			}
			m_MyTGroup.gameObject.SetActive(false);
			m_OtherTGroup.gameObject.SetActive(false);
			// The player's own post uses m_MyTGroup and other posts use m_OtherTGroup; both groups
			// were hidden first, so only one ends up active.
			if (UserID == userData.userbase.user_id)
			{
				m_TGroup = m_MyTGroup;
			}
			else
			{
				m_TGroup = m_OtherTGroup;
			}

			// When the page is opened with a startup caller, the tabs stay hidden and the start
			// notice is shown instead.
			if (m_StartcallScr != null)
			{
				m_TGroup.gameObject.SetActive(false);
				m_StartNotice.SetActive(true);
			}
			else
			{
				m_TGroup.gameObject.SetActive(true);
				m_StartNotice.SetActive(false);
			}
			// Collected after the group is chosen, so Start only sets toggles from the active
			// group.
			m_ToggleList.AddRange(m_TGroup.GetComponentsInChildren<Toggle>());
			BadgeSetup();
		}

		public
		void BadgeSetup()
		{
			foreach (var i in m_NewBagge)
			{
				i.m_Object.SetActive(Main.Instance.CheckNewMail(i.m_Type));
			}
		}

		private
		string scenename;

		private
		bool allclose;

		internal
		MyPageViewModel m_StartcallScr;

		void Start()
		{
			// Stores this page, and below it the opening options, back in the parameter table so
			// later pages can read them.
			DontDestroyClass.ParamTable(this, POST_ROOT, this);

			GameManager gamemgr = GameManager.Instance;
			var userData = gamemgr.userData;
			if (UserID != userData.userbase.user_id)
			{
				DontDestroyClass.ParamTable(this, "POST_OPEN_USERID", UserID);
			}

			if (allclose == true)
				DontDestroyClass.ParamTable(this, "POST_ALLCLOSE", true);
			
			if (m_StartcallScr != null)
				DontDestroyClass.ParamTable(this, "POST_STARTUP", m_StartcallScr);
			
			foreach (var i in m_ToggleList)
			{
				// Only a toggle whose name equals the POST_OPENID value is turned on; with no
				// POST_OPENID, no toggle matches.
				i.isOn = i.name.Equals(scenename);
			}
		}

		public override void OnStateBegin()
		{
			base.OnStateBegin();
			BadgeSetup();
		}

		public override void OnStateBack()
		{
			base.OnStateBack();
		}

		public override void OnStateEnd()
		{
			base.OnStateEnd();
		}

		void OnDestroy()
		{
			GameManager.Instance.GetItemList(null);
			base.OnDestroy();
		}

		protected override void HideComplete()
		{
			HideCompleteCallBack();
			// Returns to the owning Post once hiding completes.
			m_Post.GotoBack();
		}

		private
		System.Action m_BottomCallback;

		/// <summary>
		/// ボトムボタンのクリック
		/// </summary>
		public void OnBottomClicked()
		{
			if (m_BottomCallback != null)
				m_BottomCallback();
		}

		public
		void SetButton(string text, bool isEnable, System.Action callback)
		{
			// Null or empty text hides the button and keeps the previous callback.
			if (string.IsNullOrEmpty(text))
			{
				m_Bottom.gameObject.SetActive(false);
			}
			else
			{
				// Sets the Button component's enabled flag; the button stays visible when isEnable
				// is false.
				m_Bottom.enabled = isEnable;
				m_Bottom.GetComponentInChildren<Text>().text = text;
				m_Bottom.gameObject.SetActive(true);
				m_BottomCallback = callback;
			}
		}

		public class PostItemData
		{
			public PostItem.PlateMode m_plateMode;
			public int id;
			public string iconimage;
			public ItemType itemtype;
			public int itemid;
			public string name;
			public string title;
			public string time;
			public bool isnew;
			public object m_itemData;
			public System.Action<object, PostItem> callback;
			public System.Action<object> iconcallback;
			public bool iconenable = true;
			public int category = -1;
		}

		public
		void AddItems(PostItemData[] items)
		{
			if (items == null)
				return;

			if (items.Length <= 0)
				return;

			// Rows whose id is already shown are skipped, so paging or refetching does not add
			// presents or trades twice.
			var ids = from i in m_ContentFiller.itemList
						 select i.id;

			foreach (var i in items)
			{
				if (!ids.Contains(i.id))
				{
					m_ContentFiller.AddItem(i);
				}
			}
			m_ContentFiller.RefleshContent();
		}

		public
		void AddMailItems(PostItemData[] items)
		{
			if (items == null)
				return;

			if (items.Length <= 0)
				return;

			var ids = from i in m_ContentFiller.itemList
						 select i.id;

			// Unlike AddItems, this adds every item without an id check; PostNotice clears the
			// list before calling it.
			foreach (var i in items)
			{
				m_ContentFiller.AddItem(i);
			}
			m_ContentFiller.RefleshContent();
		}

		public
		void RemoveItem(PostItemData item)
		{
			m_ContentFiller.RemoveItem(item);
			m_ContentFiller.RefleshContent();
		}

		public
		void OnClickCloseButton()
		{
			Hide();
		}

		public
		void OnClickIcon(object itemData)
		{
			var mail = (MailboxData.Mail)itemData;

			// Stays -1 for Notice mails and any other type, so no profile opens.
			int userId = -1;
			// On the player's own post, a Normal mail addressed to the viewed user opens its
			// sender, and a mail sent by them opens its recipient. On another user's post, a mail
			// addressed to the viewed user opens that user, and any other mail opens its sender.
			if (mail.to_user_id == UserID)
			{
				if (m_MyPost)
				{
					if (mail.type == MailType.Normal)
					{
						userId = mail.user_id;
					}
					else if (mail.type == MailType.Notice)
					{
					}
				}
				else
				{
					if (mail.type == MailType.Normal)
					{
						userId = mail.to_user_id;
					}
					else if (mail.type == MailType.Notice)
					{
					}
				}
			}
			else
			{
				if (m_MyPost)
				{
					if (mail.type == MailType.Normal)
					{
						userId = mail.to_user_id;
					}
					else if (mail.type == MailType.Notice)
					{
					}
				}
				else
				{
					if (mail.type == MailType.Normal)
					{
						userId = mail.user_id;
					}
					else if (mail.type == MailType.Notice)
					{
					}
				}
			}

			if (userId != -1)
			{
				m_Post.CallProfile(userId);
			}
		}
	}
}
