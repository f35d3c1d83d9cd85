/*
 * Tutorial scene that shows a preset look fetched for a single user ID, with item ids matched to
 * the player's bag and colors reset, and hands the result back to the select scene. On a first
 * entry, Start fetches the user's data and the avatar bag, then rebuilds the view through
 * CoordeViewModel; when m_ReturnCoordeSelect is set, it only shows the avatar. Buttons slide the
 * avatar out by m_Width, step the wrapped index and rebuild, with m_LR_LockFlag blocking input.
 * Decide, reached through the view model's tutorial callback, reads the current codes, filters
 * them by category and, when returning, saves the index for TutorialCoordeSelect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Avatar;
using DefaultExecutionOrder = GameSystem.DefaultExecutionOrder;
using Game.Avatar.Coorde;
using System.Linq;
using Proto;
using Proto.User;
using Proto.Furniture;
using Proto.FurnitureBag;
using DG.Tweening;

namespace Game
{
	public class TutorialCoordeTest : MonoBehaviour
	{
		// Avatar attachment - coorde manager
		[SerializeField]
		AvatarCoordinator m_Coordinator;

		[SerializeField]
		Game.Avatar.CoordeCategoryData m_CoordeCategoryData;

		[SerializeField]
		CoordeViewModel m_CoordeViewModel;

		[SerializeField]
		GameObject m_AvatarObject;

		// Avatar class use of renderer
		[SerializeField]
		Game.Avatar.Avatar m_Avatars;


		// Scene param
		int m_NowActiveAvatarindex;

		// Initilize vector 
		Vector2 m_StartPos;


		// Data form from login
		Proto.AvatarBag.List.AvatarInventory[] avatarList;

		// Hammar move OK ( Coroutine check flag )
		private bool m_LR_LockFlag;


		// Return calssic/custom coorde select scene
		internal bool m_ReturnCoordeSelect;
		/// <summary>
		/// When true, Start skips all fetching and only shows the avatar, and DecideUpdateAvatar
		/// writes this index under TutorialCoordeSelect.AVATAR_ID.
		/// </summary>
		internal int m_ReturnCoordeSelectIndex;

		List<AvatarCode> m_StockListup = new List<AvatarCode>();

		// Avatar single create and update
		CoordeData m_CoordeData = new CoordeData();
		private List<AvatarCode> m_AvatarCode = new List<AvatarCode>();



		[SerializeField]
		// Tutorial user IDs
		private int[] m_UserIdLists =
		{
			100,
		};

		public class tOtherDataParam
		{
			public int m_UserId;
			public OtherUserData m_UserData;
		}
		private List<tOtherDataParam> m_OtherDatas = new List<tOtherDataParam>();

		/// <summary>
		/// Slide distance in world x for the tweens, used here in place of the screen width.
		/// </summary>
		float m_Width = 160f;

		/// <summary>
		/// Hides the avatar until the first rebuild shows it; IndexControl(0) leaves the index at 0
		/// with the one-entry list.
		/// </summary>
		void Awake()
		{
			// Avatar no active. Wait init
			m_AvatarObject.SetActive(false);

			// Pickup initilize params
			Transform transform = m_Avatars.GetComponent<Transform>();
			m_StartPos = transform.position;

			// Scene changer <- coordeselect
			IndexControl(0);
		}


		void OnDestroy()
		{
		}

		void Update()
		{
		}

		IEnumerator Start()
		{

			// Avatar avatar is calssic/custom coorde + color select view. finish select and return this scene.
			if (m_ReturnCoordeSelect == false)
			{
				// Hooks Decide before loading; it is set again after the branch, so the returning
				// path gets it too.
				m_CoordeViewModel.m_TutorialCallback = Decide;

				// Lock set
				m_LR_LockFlag = true;
				var endflag = false;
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
							// Failed IDs are dropped so that m_UserIdLists stays aligned with
							// m_OtherDatas.
							m_UserIdLists = System.Array.FindAll(m_UserIdLists, u => u != id);
						}
						endflag = true;
					}, true);

					yield return new WaitUntil(() => { return endflag; });
				}

				endflag = false;
				Game.Network.Apis.AvatarBag.List(1, (Proto.AvatarBag.List data) => {
					avatarList = data.data.avatar_inventory;
					endflag = true;
				});

				yield return new WaitUntil(() => { return endflag; });


				// Character body create
				yield return StartCoroutine(UpdateAvatar());

			}
			else
			{
				// Calssic/custom coorde showtime
				m_AvatarObject.SetActive(true);
			}

			m_CoordeViewModel.m_TutorialCallback = Decide;

			// Waits one frame before releasing the lock.
			yield return null;
			// Lock release
			m_LR_LockFlag = false;
		}

		void SwipeEnd(HedgehogTeam.EasyTouch.Gesture gesture)
		{
			if (m_LR_LockFlag == false)
			{
				// Begin not many, meny swipes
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

		// Button call event - Slide L
		public void IndexControl(int addsub)
		{
			int length = m_UserIdLists.Length;
			// Wraps into [0, length). With the default single ID, (0 + 1 + 1) % 1 = 0, so every
			// slide reloads the same user.
			m_NowActiveAvatarindex = (m_NowActiveAvatarindex + addsub + length) % length;
		}



		// Button call evnet - L
		public void OnClickLeft()
		{
			if (m_LR_LockFlag == false)
			{
				// Lock set
				m_LR_LockFlag = true;

				// Slide update
				RightOutNowActiveAvatar();
			}
		}

		// Button call evnet - R
		public void OnClickRight()
		{
			if (m_LR_LockFlag == false)
			{
				// Lock set
				m_LR_LockFlag = true;

				// Slide update
				LeftOutNowActiveAvatar();
			}
		}

		void LeftOutNowActiveAvatar()
		{
			Transform transform = m_Avatars.GetComponent<Transform>();
			// Slides out by m_Width. The callback advances the index, restarts UpdateAvatar, jumps
			// to +m_Width and tweens back to the start x, and clears the lock once that tween
			// ends.
			transform.DOMoveX(-m_Width, 0.5f).OnComplete(ScreenOutLeftEnd);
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
			outVector.x = m_Width;
			transform.position = outVector;

			transform.DOMoveX(m_StartPos.x, 0.5f).OnComplete(ChangeLeftEnd);
		}

		void ChangeLeftEnd()
		{
			// Lock release
			m_LR_LockFlag = false;
		}

		void RightOutNowActiveAvatar()
		{
			Transform transform = m_Avatars.GetComponent<Transform>();
			transform.DOMoveX(m_Width, 0.5f).OnComplete(ScreenOutRightEnd);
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
			outVector.x = -m_Width;
			transform.position = outVector;

			transform.DOMoveX(m_StartPos.x, 0.5f).OnComplete(ChangeRightEnd);
		}

		void ChangeRightEnd()
		{
			// Lock release
			m_LR_LockFlag = false;
		}

		// L -> R, R -> L Load character and create with target index
		Coroutine m_UpdateAvatar;
		/// <summary>
		/// Unlike TutorialCoordeSelect's version, this neither sets nor clears m_LR_LockFlag; Start
		/// and the slide tweens release it.
		/// </summary>
		IEnumerator UpdateAvatar()
		{

			m_AvatarCode.Clear();

			// new avatar code disk save
			m_AvatarCode.AddRange(m_StockListup.ToArray());
			var body = m_OtherDatas[m_NowActiveAvatarindex].m_UserData.data.body_list[0];
			// Keeps each master-known item of the user's first body and slot unless a stock item
			// shares its category; when the bag holds a matching avatar_id, the item takes the
			// bag's id.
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
						if (avatar != null)
						{
							a.id = avatar.id;
						}

						// Every kept item's color is set to 0 before display.
						a.color = 0;
						m_AvatarCode.Add(a);
					}
				}
			}



			// Removing the old look and applying the new one each happen after a frame ends; touch
			// is unmasked and the avatar shown only after DefaultCoorde's callback.
			yield return new WaitForEndOfFrame();
			m_CoordeViewModel.RemoveAllAvatar(true);

			yield return new WaitForEndOfFrame();
			bool endflag = false;
			m_CoordeViewModel.DefaultCoorde(m_AvatarCode.ToArray(), () =>
			{
				endflag = true;
			});
			yield return new WaitUntil(() => { return endflag; });

			m_CoordeViewModel.TouchMask(false);

			m_AvatarObject.SetActive(true);
		}



		public void Decide()
		{
			// Ignored while loading or sliding.
			if (m_LR_LockFlag == false)
			{
				StartCoroutine(DecideUpdateAvatar());
			}
		}

		private IEnumerator DecideUpdateAvatar()
		{
			List<Proto.User.AvatarCode> StockListup = new List<Proto.User.AvatarCode>();
			List<Proto.User.AvatarCode> AvatarCode = new List<Proto.User.AvatarCode>();

			StockListup.Clear();

			// Player codes
			Proto.User.AvatarCode[] newAvaterCode = null;
			// The view model's current look is serialized to a comma-separated code string and
			// converted back into AvatarCode entries.
			string nowcoordecode = m_CoordeViewModel.coordeData.ToAvatarCode();
			{
				string[] splitcode = nowcoordecode.Split(',');
				newAvaterCode = Proto.User.AvatarCode.ConvertAvatarCodeArray(splitcode);
			}

			// category flag check
			foreach (var a in newAvaterCode)
			{
				// Keeps entries whose category is in m_CoordeCategoryData; as in
				// TutorialCoordeSelect.Awake, the break leaves only the innermost loop.
				Master.Avatar.AvatarIndex.Avatar master = GameSystem.Pattern.Singleton<Master.Avatar.AvatarIndexMasterData>.Instance[a.avatar_id];
				foreach (var b in m_CoordeCategoryData.categoryList)
				{
					foreach (var c in b.family)
					{
						foreach (var d in c.categorys)
						{
							if ((int)d == master.category_id)
							{
								StockListup.Add(a);
								break;
							}
						}
					}
				}
			}

			AvatarCode.Clear();
			AvatarCode.AddRange(StockListup.ToArray());

			// Passing values to the calssic/custom wardrobe screen.
			// Select - Enter Finish - Return wardrobe screen.
			if (m_ReturnCoordeSelect)
			{
				// TutorialCoordeSelect.Awake reads this key and opens on that index.
				DontDestroyClass.ParamTable(this, TutorialCoordeSelect.AVATAR_ID, m_ReturnCoordeSelectIndex);
			}
			yield return null;
		}
	}
}
