/*
 * Tutorial scene where the player browses preset looks taken from a list of user IDs, worn
 * together with the player's own items from the configured categories. Awake gathers those own
 * items and restores the saved index. Start fetches each user's data in turn, then the player's
 * avatar bag, then builds the first look. Swipes and arrow buttons slide the avatar out, step the
 * wrapped index, rebuild through UpdateAvatar and slide it back in, with m_LR_LockFlag blocking
 * input meanwhile. Deciding captures and uploads a PNG of the avatar and moves on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Game.Avatar;
using DefaultExecutionOrder = GameSystem.DefaultExecutionOrder;
using Proto;
using Proto.User;
using Game.Avatar.Coorde;
using DG.Tweening;

namespace Game
{
	public class TutorialCoordeSelect : SceneBehaviour
	{

		// Title Name attacher
		[SerializeField]
		Text m_Title;
		string m_TitleBase;

		// Coorde attacher
		[SerializeField]
		AvatarCoordinator m_Coordinator;

		[SerializeField]
		Game.Avatar.CoordeCategoryData m_CoordeCategoryData;


		// Scene change parameter must need this 
		public const string AVATAR_ID = "AVATAR_ID";

		// Avatar body Base
		[SerializeField]
		Game.Avatar.Avatar m_Avatars;

		int m_NowActiveAvatarindex;
		Vector2 m_StartPos;


		// Screen render texture camera
		[SerializeField]
		GameSystem.Camera.ScreenCaputureCamera2 captureCamera;
		/// <summary>
		/// Player's own items whose category is in m_CoordeCategoryData; they go into every preset
		/// and override preset items of the same category.
		/// </summary>
		List<AvatarCode> m_StockListup = new List<AvatarCode>();


		CoordeData m_CoordeData = new CoordeData();
		private List<AvatarCode> m_AvatarCode = new List<AvatarCode>();

		// Convert data

		public Proto.AvatarBag.List.AvatarInventory[] avatarList;

		/// <summary>
		/// Set while data loads, a rebuild runs or a slide tween plays; every input handler checks
		/// it first, so overlapping swipes or clicks are ignored.
		/// </summary>
		private bool m_LR_LockFlag;


		/// <summary>
		/// Serialized, so the Inspector's values replace this default list; Start removes IDs whose
		/// fetch fails, which keeps its length equal to the count of m_OtherDatas.
		/// </summary>
		[SerializeField]
		// Tutorial user IDs
		private int[] m_UserIdLists =
		{
			100,
			101,
			102,
			103,
			104,
			105,
		};
		public class tOtherDataParam
		{
			public int m_UserId;
			public OtherUserData m_UserData;
		}
		private List<tOtherDataParam> m_OtherDatas = new List<tOtherDataParam>();


		void Awake()
		{
			base.Awake();

			// Show avatar body
			m_Avatars.gameObject.SetActive(true);

			// Pickup Initialize params
			Transform transform = m_Avatars.GetComponent<Transform>();
			m_StartPos = transform.position;

			// Convert ( System login Body -> Coorde Tools data )

			CoordeModel model = GameSystem.Pattern.Singleton<CoordeModel>.Instance;
			AvatarCode[] avatarCodeData = model.GetNowSlot.avatar_code_data;
			foreach (var a in avatarCodeData)
			{
				Master.Avatar.AvatarIndex.Avatar master = GameSystem.Pattern.Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[a.avatar_id];
				foreach (var b in m_CoordeCategoryData.categoryList)
				{
					foreach (var c in b.family)
					{
						foreach (var d in c.categorys)
						{
							if ((int)d == master.category_id)
							{
								m_StockListup.Add(a);
								// This break leaves only the innermost loop, so an item that
								// matches in several families is added once per matching family.
								break;
							}
						}
					}
				}
			}



			// Avatar general load ( extend character of default )
			if (DontDestroyClass.ParamTable(this).ContainsKey(AVATAR_ID))
			{
				// Restores the index saved by OnClickReturn or by TutorialCoordeTest when this
				// scene is entered again.
				m_NowActiveAvatarindex = DontDestroyClass.ParamTable<int>(this, AVATAR_ID);
			}
			else
			{
				m_NowActiveAvatarindex = 0;
			}

			// Title parameter edit
			m_TitleBase = m_Title.text;
			// Wraps the restored index into range; for example, a saved 7 with six IDs gives (7 +
			// 0 + 6) % 6 = 1.
			IndexControl(0);
		}

		void OnEnable()
		{
			HedgehogTeam.EasyTouch.EasyTouch.On_SwipeEnd += new HedgehogTeam.EasyTouch.EasyTouch.SwipeEndHandler(SwipeEnd);
		}

		void OnDisable()
		{
			HedgehogTeam.EasyTouch.EasyTouch.On_SwipeEnd -= new HedgehogTeam.EasyTouch.EasyTouch.SwipeEndHandler(SwipeEnd);
		}

		void Update()
		{
		}

		IEnumerator Start()
		{
			m_LR_LockFlag = true;
			var endflag = false;
			// foreach reads the array once, so reassigning m_UserIdLists in the callback doesn't
			// disturb this loop.
			foreach (var id in m_UserIdLists)
			{
				endflag = false;

				WWWForm wwwform = new WWWForm();
				wwwform.AddField("user_id", id);

				Network.Apis.WebRequest<OtherUserData>("user/getotherdata.json", wwwform, (OtherUserData data) =>
				{
					if (data != null && data.status == 0)
					{
						tOtherDataParam param = new tOtherDataParam();
						param.m_UserId = id;
						param.m_UserData = data;
						m_OtherDatas.Add(param);
					}
					else
					{
						// A null reply or a non-zero status drops the ID, so indices into
						// m_UserIdLists and m_OtherDatas still line up.
						m_UserIdLists = System.Array.FindAll(m_UserIdLists, u => u != id);
					}
					endflag = true;
				}, true);

				// Waiting for each reply keeps the requests sequential, which keeps m_OtherDatas
				// in the same order as the IDs.
				yield return new WaitUntil(() => { return endflag; });
			}
			endflag = false;
			Game.Network.Apis.AvatarBag.List(1, (Proto.AvatarBag.List data) => {
				avatarList = data.data.avatar_inventory;
				endflag = true;
			});

			yield return new WaitUntil(() => { return endflag; });


			yield return StartCoroutine(UpdateAvatar());


			m_LR_LockFlag = false;
		}

		void SwipeEnd(HedgehogTeam.EasyTouch.Gesture gesture)
		{
			// A left swipe advances the index and a right swipe steps back. The lock is set before
			// the tween starts, so further swipes are ignored until it clears.
			if (m_LR_LockFlag == false)
			{
				// 間を置かずに何度もスワイプされた時用フラグ
				if (HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Left == gesture.swipe)
				{
					m_LR_LockFlag = true;
					LeftOutNowActiveAvatar();
				}
				else if (HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Right == gesture.swipe)
				{
					m_LR_LockFlag = true;
					RightOutNowActiveAvatar();
				}
			}
		}


		// Event create on decide button
		public void OnDecideButton()
		{
			if (m_LR_LockFlag == false)
			{
				StartCoroutine(SaveTex());
			}
		}

		private IEnumerator SaveTex()
		{
			// Make texture
			m_Avatars.StopBlink();
			// Waits for the frame to finish rendering so the capture sees the avatar with blinking
			// stopped.
			yield return new WaitForEndOfFrame();

			// Character code save
			DontDestroyClass.ParamTable(this, "AVATAR_CODE", m_AvatarCode.ToArray());

			// Texture save
			Texture2D texSum = captureCamera.Caputure((int)TutorialFilterTargetType.Player);
			// The PNG is uploaded with an empty callback and the scene change follows at once, so
			// nothing waits on the save result.
			byte[] ping = texSum.EncodeToPNG();

			// Body change and save network
			SendBodySave(ping);

			// Scene change
			GotoNext((int)TutorialCoordeTransitionType.GoNext);

		}


		/// <summary>
		/// Adds addsub and wraps into [0, length). Adding length first keeps the dividend
		/// non-negative, because C#'s % keeps the sign of the dividend: 0 - 1 + 6 = 5, and 5 % 6 =
		/// 5. This holds for addsub down to -length, and the list must not be empty or the modulo
		/// throws.
		/// </summary>
		public void IndexControl(int addsub)
		{
			int length = m_UserIdLists.Length;

			m_NowActiveAvatarindex += addsub;
			m_NowActiveAvatarindex += length;
			m_NowActiveAvatarindex = m_NowActiveAvatarindex % length;
		}

		public void OnClickLeft()
		{
			if (m_LR_LockFlag == false)
			{
				m_LR_LockFlag = true;
				RightOutNowActiveAvatar();
			}
		}

		public void OnClickRight()
		{
			if (m_LR_LockFlag == false)
			{
				m_LR_LockFlag = true;
				LeftOutNowActiveAvatar();
			}
		}

		void LeftOutNowActiveAvatar()
		{
			Transform transform = m_Avatars.GetComponent<Transform>();
			// Tweens off the left edge in 0.5 s. The callback advances the index, restarts
			// UpdateAvatar (stopping any earlier run), jumps to the right edge and tweens back to
			// the start x, so the new look slides in from the right.
			transform.DOMoveX(-Screen.width, 0.5f).OnComplete(ScreenOutLeftEnd);
		}

		void ScreenOutLeftEnd()
		{
			IndexControl(1);
			if (m_UpdateAvatar != null)
			{
				StopCoroutine(m_UpdateAvatar);
			}
			m_UpdateAvatar = StartCoroutine(UpdateAvatar());

			Transform transform = m_Avatars.GetComponent<Transform>();
			Vector3 outVector = transform.position;
			outVector.x = Screen.width;
			transform.position = outVector;

			transform.DOMoveX(m_StartPos.x, 0.5f).OnComplete(ChangeLeftEnd);
		}

		void ChangeLeftEnd()
		{
			m_LR_LockFlag = false;
		}

		void RightOutNowActiveAvatar()
		{
			Transform transform = m_Avatars.GetComponent<Transform>();
			transform.DOMoveX(Screen.width, 0.5f).OnComplete(ScreenOutRightEnd);
		}

		void ScreenOutRightEnd()
		{
			IndexControl(-1);
			if (m_UpdateAvatar != null)
			{
				StopCoroutine(m_UpdateAvatar);
			}
			m_UpdateAvatar = StartCoroutine(UpdateAvatar());

			Transform transform = m_Avatars.GetComponent<Transform>();
			Vector3 outVector = transform.position;
			outVector.x = -Screen.width;
			transform.position = outVector;

			transform.DOMoveX(m_StartPos.x, 0.5f).OnComplete(ChangeRightEnd);
		}

		void ChangeRightEnd()
		{
			m_LR_LockFlag = false;
		}

		Coroutine m_UpdateAvatar;
		/// <summary>
		/// Detaches the current look and clears its items' use flags. It then builds the new look
		/// from the stock items plus the items of the active user's first body and slot, attaches
		/// it, waits for the attach callback and marks every listed item as in use.
		/// </summary>
		IEnumerator UpdateAvatar()
		{
			m_LR_LockFlag = true;
			// Avatar previous model remove from data
			CoordeModel model = GameSystem.Pattern.Singleton<CoordeModel>.Instance;
			var coordes = m_CoordeData.coordinates;
			foreach (var a in coordes)
			{
				CoordeData.Info b = a.Value;
				m_Coordinator.DetouchAvatarItem(b.data);
				AvatarItemUseFlagStatusChange(model, b.id, false);
			}
			coordes.Clear();
			m_AvatarCode.Clear();

			// new avatar code disk save
			m_AvatarCode.AddRange(m_StockListup.ToArray());
			var body = m_OtherDatas[m_NowActiveAvatarindex].m_UserData.data.body_list[0];
			// Only items known to the master data are considered, and a preset item is skipped
			// when a stock item shares its category; for example, a stock item of category 5 drops
			// the preset's category-5 item.
			foreach (var a in body.slot[0].avatar_code_data)
			{
				if (Master.Avatar.AvatarIndexMasterData.Instance.CheckKey(a.avatar_id))
				{
					Master.Avatar.AvatarIndex.Avatar avindex = Master.Avatar.AvatarIndexMasterData.Instance[a.avatar_id];
					bool flag = true;
					foreach (var b in m_StockListup)
					{
						Master.Avatar.AvatarIndex.Avatar mast2 = Master.Avatar.AvatarIndexMasterData.Instance[b.avatar_id];
						if (avindex.category_id == mast2.category_id)
						{
							flag = false;
							break;
						}
					}
					if (flag)
					{

						Proto.AvatarBag.List.AvatarInventory avatar = null;
						foreach (var b in avatarList)
						{
							if (b.avatar_id == a.avatar_id)
							{
								avatar = b;
								break;
							}
						}
						// When the player's bag holds the same avatar_id, the item takes the bag's
						// id so the use flags point at the player's own inventory. This writes
						// into the cached user data, so the change persists on later visits.
						if (avatar != null)
						{
							a.id = avatar.id;
						}

						m_AvatarCode.Add(a);
					}
				}
			}



			m_CoordeData = CoordeData.Create(m_AvatarCode.ToArray());
			bool endflag = false;
			m_Coordinator.AttachCoorde(m_CoordeData, () =>
			{
				endflag = true;
			});
			yield return new WaitUntil(() => { return endflag; });
			foreach (var id in m_AvatarCode)
			{
				AvatarItemUseFlagStatusChange(model, id.id, true);
			}
			m_LR_LockFlag = false;
		}

		/// <summary>
		/// Not gated by the lock; saves the index and codes so Awake can reopen this look when the
		/// scene is entered again.
		/// </summary>
		public void OnClickReturn()
		{
			DontDestroyClass.ParamTable(this, AVATAR_ID, m_NowActiveAvatarindex);
			DontDestroyClass.ParamTable(this, "AVATAR_CODE", m_AvatarCode.ToArray());

			GotoNext((int)TutorialCoordeTransitionType.GoPrev);

		}
		/// <summary>
		/// Sets use_flag on every model entry with the given id, not only the first.
		/// </summary>
		private void AvatarItemUseFlagStatusChange(CoordeModel model, int id, bool flag)
		{
			foreach (var a in model.avatarList)
			{
				if (a.id == id)
				{
					a.use_flag = flag;
				}
			}
		}






		/// <summary>
		/// Posts the body ID with the PNG as the multipart file field upfile, and does nothing when
		/// the bytes are null.
		/// </summary>
		private void SendBodySave(byte[] ping)
		{
			if (ping != null)
			{
				int bodyID = GameSystem.Pattern.Singleton<CoordeModel>.Instance.BodyId;

				WWWForm form = new WWWForm();
				form.AddField("body_id", bodyID);
				form.AddBinaryData("upfile", ping);

				Network.Apis.WebRequest<StatusCode>("body/save.json", form, (StatusCode data) => {
					// Body save request and callback
				}, true);
			}
		}

	}
}
