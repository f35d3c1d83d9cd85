/*
 * Fetches a fixed list of other users' rooms one request at a time, clones the room template for
 * each and lays the clones out side by side, then lets the player step through them by swipe or
 * left/right button. A button or swipe sets m_LR_LockFlag and primes the scroll fields; the
 * AutoScroll coroutine, polling that flag every frame, slides this object over 0.6 seconds, swaps
 * the shown room halfway, then advances the index, re-lays the rooms and clears the flag. Deciding
 * stores the avatar code carried in from the previous scene and the shown room's furniture code,
 * then moves on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using UnityEngine.UI;
using Game.Network;
using Game.App;
using Proto.Room;

namespace Game
{
	/// <summary>
	/// チュートリアルのアバター選択部分の処理
	/// </summary>
	public class TutorialRoomSelect : SceneBehaviour
	{
		/// <summary>
		/// 仮想的な人物データ構造体
		/// </summary>
		public class tOtherDataParam
		{
			/// <summary>
			/// ソートされた順番
			/// </summary>
			public int m_Index;
			/// <summary>
			/// ユーザーID
			/// </summary>
			public int m_UserId;
			/// <summary>
			/// UserData
			/// </summary>
			public OtherUserData m_UserData;
			/// <summary>
			/// 部屋のGameObject
			/// </summary>
			public GameObject m_RoomBase;
			/// <summary>
			/// 部屋生成をしているスクリプト
			/// </summary>
			public TutorialRoomCtrl m_Scr;
		}

#region UnityEditor
		[SerializeField]
		private Text m_Title = null;
		private string m_TitleBase;
		/// <summary>
		/// Roomのオブジェクト
		/// </summary>
		[SerializeField]
		private GameObject m_RoomBase = null;
		/// <summary>
		/// ボタン類を格納している親オブジェクト
		/// </summary>
		[SerializeField]
		private GameObject m_Button = null;
		/// <summary>
		/// 表示されているアバター名
		/// </summary>
		private int m_NowActiveAvatarindex = 0;
		/// <summary>
		/// 自分のスクリプトの初期位置
		/// </summary>
		private Vector2 m_StartPos;
		/// <summary>
		/// 左右のボタンの処理が終わるまで次のボタン処理が出来ないようにするためのフラグ
		/// </summary>
		private bool m_LR_LockFlag = false;
		/// <summary>
		/// データ上主人公はいるが、見た目だけのアバターのデータ
		/// </summary>
		private tOtherDataParam m_LatestData = null;
		/// <summary>
		/// 家具のServerCodeを保存しておくデータ
		/// </summary>
		private FurnitureCodeItem[] furnitureCodeList = null;
		/// <summary>
		/// ServerCodeを保存しておくデータ
		/// </summary>
		private string m_AvatarServerCode = null;
		/// <summary>
		/// 自動でスクロールをさせるコルーチン
		/// </summary>
		private Coroutine m_ScrollCoroutine;
		/// <summary>
		/// スクロールをさせるために必要な開始引き算分
		/// </summary>
		private float m_ScrollXStart;
		/// <summary>
		/// スクロールをさせるために必要な終了足し算分
		/// </summary>
		private float m_ScrollXEnd;
		/// <summary>
		/// スクロールに足り引きのための値
		/// </summary>
		private float m_ScrollXLeap;
		/// <summary>
		/// スクロールする方向
		/// </summary>
		private bool m_ScrollDir;
		/// <summary>
		/// チュートリアルで選択できるAvatarの順番
		/// </summary>
		[SerializeField]
		private List<int> m_SelectIndex = new List<int>();
		/// <summary>
		/// チュートリアルで表示する部屋のユーザーID
		/// </summary>
		[SerializeField]
		private int[] m_UserIdLists = new int[]
		{ 10336,
		  10338,
		  10339,
		};
#endregion

		/// <summary>
		/// チュートリアルのアバター人物の管理リスト
		/// </summary>
		private List<tOtherDataParam> m_OtherDatas = new List<tOtherDataParam>();

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			base.Awake();

			m_Button.SetActive( false );
			m_StartPos = transform.position;

			// titleは毎回一緒
			m_TitleBase = m_Title.text;
			// Wraps the index against m_SelectIndex.Count, so that list must hold at least one
			// entry; a Count of zero makes the modulo throw.
			IndexControl(0);

			// アバターコードを取得
			if( DontDestroyClass.ParamTable( this ).ContainsKey( "AVATAR_CODE_DATA" ) )
			{
				m_AvatarServerCode = DontDestroyClass.ParamTable<string>( this, "AVATAR_CODE_DATA" );
			}
			GameSystem.UI.Loading.StartLoading();
		}
		
		IEnumerator Start()
		{
			// BGM再生
			Audios.PlayBgm( 2, true );
			// One request per user ID, strictly in sequence: the WaitUntil below holds the loop
			// until the callback reports done, so m_Index values follow the order of successful
			// loads.
			foreach( var id in m_UserIdLists )
			{
				bool endflag = false;

				var wwwform = new WWWForm();
				wwwform.AddField( "user_id", id );
				Apis.WebRequest<OtherUserData>( "user/getotherdata.json" , wwwform ,
									(data) => {
										if( data != null && data.status == 0 )
										{
											var newData = new tOtherDataParam
											{
												m_UserId = id,
												m_UserData = data,
											};
											// The number of rooms already added is this room's
											// position in m_OtherDatas, so the first success gets
											// 0, the second 1, and so on.
											newData.m_Index = m_OtherDatas.Count;
											newData.m_RoomBase = Instantiate(m_RoomBase, transform);
											newData.m_RoomBase.name = newData.m_UserId.ToString();
											Vector3 temp = newData.m_RoomBase.transform.localPosition;
											// First layout: index 0 sits at x = 0, index 1 one
											// slot to the right and the rest one slot to the left,
											// a slot being twice the screen width; with a width of
											// 1080 that is 0, 2160 and -2160.
											if( newData.m_Index < 2 )
											{
												temp.x = newData.m_Index * (Screen.width * 2);
											}
											else
											{
												temp.x = -(Screen.width * 2);
											}
											newData.m_RoomBase.transform.localPosition = temp;
											newData.m_Scr = newData.m_RoomBase.GetComponent<TutorialRoomCtrl>();
											// The room is rebuilt from its first room entry's code
											// list, and it joins m_OtherDatas and releases the
											// loop only when that rebuild reports completion.
											newData.m_Scr.m_Model.OpeningRecreate( newData.m_UserData.data.room_list[0].codeList ,() => {
												m_OtherDatas.Add( newData );
												endflag = true;
											});
										}
										else
										{
											// A failed user drops one entry from m_SelectIndex, so
											// its Count, the modulo for every index wrap, shrinks
											// along with the number of rooms loaded.
											m_SelectIndex.RemoveAt( m_SelectIndex.Count - 1 );
											endflag = true;
										}
									} , true , true );

				yield return new WaitUntil( () => endflag);
			}
			m_RoomBase.SetActive( false );
			// m_NowActiveAvatarindex is still 0 from Awake, so the first loaded room becomes the
			// one OnDecideButton reads.
			m_LatestData = m_OtherDatas[m_NowActiveAvatarindex];
			StartRoom( 0 );
			// Memo : 自動スクロール処理を開始
			m_ScrollCoroutine = StartCoroutine( AutoScroll() );

			GameSystem.UI.Loading.EndLoading();
			m_Button.SetActive( true );
			// SwipeEnd is already subscribed from OnEnable, so clearing the flag here discards any
			// swipe received while rooms were loading.
			m_LR_LockFlag = false;

		}

		void Update() { }

		void OnEnable()
		{
			EasyTouch.On_SwipeEnd += SwipeEnd;
		}

		void OnDisable()
		{
			EasyTouch.On_SwipeEnd -= SwipeEnd;
		}

		/// <summary>
		/// 決定ボタンが押された時の処理。
		/// </summary>
		public void OnDecideButton()
		{
			if( !m_LR_LockFlag )
			{
				// アバターコードを代入
				DontDestroyClass.ParamTable( this, "AVATAR_CODE_DATA", m_AvatarServerCode );
				// 家具コードを代入
				if( m_LatestData != null )
				{
					DontDestroyClass.ParamTable( this, "FUNITURE_CODE_DATA", m_LatestData.m_Scr.m_Model.GetSaveCode() );
				}
				GotoNext(0, false);
			}
		}

		/// <summary>
		/// リストの管理
		/// </summary>
		/// <param name="addsub"></param>
		public void IndexControl(int addsub)
		{
			// Adding Count before the modulo keeps a negative step in range: Count 3, index 0,
			// step -1 gives (0 - 1 + 3) % 3 = 2.
			m_NowActiveAvatarindex = (m_NowActiveAvatarindex + addsub + m_SelectIndex.Count) % m_SelectIndex.Count;
		}

		/// <summary>
		/// 指定したデータが指定１番最初に来るようにする計算
		/// </summary>
		/// <param name="addsub"></param>
		public int calcIndex(int addsub)
		{
			return (m_NowActiveAvatarindex + addsub + m_SelectIndex.Count) % m_SelectIndex.Count;
		}

		/// <summary>
		/// EasyTouchを使って、スワイプが終わった時の処理
		/// </summary>
		private void SwipeEnd(Gesture gesture)
		{
			if( !m_LR_LockFlag )
			{
				if( gesture.swipe == EasyTouch.SwipeDirection.Left )
				{
					LeftOutNowActiveAvatar();
					m_LR_LockFlag = true;
				}
				else if( gesture.swipe == EasyTouch.SwipeDirection.Right )
				{
					RightOutNowActiveAvatar();
					m_LR_LockFlag = true;
				}
			}
		}

		/// <summary>
		/// UIのColliderで受け取った左クリック処理
		/// </summary>
		public void OnClickLeft()
		{
			if( !m_LR_LockFlag )
			{
				m_LR_LockFlag = true;
				LeftOutNowActiveAvatar();
			}
		}
		
		/// <summary>
		/// UIのColliderで受け取った右クリック処理
		/// </summary>
		public void OnClickRight()
		{
			if( !m_LR_LockFlag )
			{
				m_LR_LockFlag = true;
				RightOutNowActiveAvatar();
			}
		}

		/// <summary>
		/// 左右どちらかが押された時に、一時的に部屋を表示しておく
		/// </summary>
		/// <param name="addsub"></param>
		/// <param name="nowflag"></param>
		/// <param name="nextflag"></param>
		private void StartRoom( int addsub , bool nowflag = true, bool nextflag = false )
		{
			int now = m_NowActiveAvatarindex;
			int next = calcIndex(addsub);
			foreach( var i in m_OtherDatas )
			{
				if( i.m_Index == now )
				{
					i.m_RoomBase.SetActive( nowflag );
				}
				else if( i.m_Index == next )
				{
					if( nextflag )
					{
						i.m_RoomBase.SetActive( true );
					}
					else
					{
						i.m_RoomBase.SetActive( false );
					}
				}
				else
				{
					i.m_RoomBase.SetActive( false );
				}
			}
		}

		/// <summary>
		/// Index更新後の部屋の更新
		/// </summary>
		private void UpDateRoom()
		{
			m_LatestData = null;

			transform.position = m_StartPos;
			for( int i = 0; i < m_OtherDatas.Count; ++i )
			{
				var data = m_OtherDatas[i];
				// How far this room lies ahead of the current one, wrapped: with Count 3 and
				// current 1, room 0 gets 2, room 1 gets 0 and room 2 gets 1, so room 1 is centred,
				// room 2 sits one slot right and room 0 one slot left.
				int calc = (data.m_Index + m_SelectIndex.Count - m_NowActiveAvatarindex) % m_SelectIndex.Count;
				Vector3 temp = data.m_RoomBase.transform.localPosition;
				if(calc < 2)
				{
					temp.x = calc * (Screen.width * 2);
				}
				else
				{
					temp.x = -(Screen.width * 2);
				}
				data.m_RoomBase.transform.localPosition = temp;
				if( calc == 0 )
				{
					data.m_RoomBase.SetActive( true );
					m_LatestData = data;
				}
				else
				{
					data.m_RoomBase.SetActive( false );
				}
			}
		}

		/// <summary>
		/// 自動スクロールさせる処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator AutoScroll()
		{
			while( true )
			{
				if( m_LR_LockFlag )
				{
					var tran = transform;
					Vector3 pos = tran.position;
					int dir = m_ScrollDir ? 1 : -1;
					m_ScrollXLeap += (Time.deltaTime);
					// Elapsed time divided by 0.6 gives the progress, so one scroll takes 0.6
					// seconds whatever the frame rate.
					float leap = m_ScrollXLeap / 0.6f;
					if( leap <= 1 )
					{
						float value = Mathf.Lerp( m_ScrollXStart, m_ScrollXEnd, leap );
						float temp = value % (Screen.width * 2);
						pos.x = (m_ScrollDir ) ? -temp : temp;
						tran.position = pos;
						var latest = m_OtherDatas[m_NowActiveAvatarindex];
						// Swaps rooms once, at the halfway point: after StartRoom hides the
						// current room its activeSelf is false and this check fails on later
						// frames.
						if( latest.m_RoomBase.activeSelf
						   && (leap >= 0.5f) )
						{
							StartRoom( dir, false, true );
						}
					}
					else
					{
						IndexControl(dir);
						UpDateRoom();
						m_ScrollXLeap = m_ScrollXStart = m_ScrollXEnd = 0;
						m_LR_LockFlag = false;
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// 左側アニメーションでUIを動かす処理
		/// </summary>
		private void LeftOutNowActiveAvatar()
		{
			// Keeps the current room shown and the neighbour hidden until AutoScroll reaches
			// halfway; the scroll itself only starts once the caller sets m_LR_LockFlag.
			StartRoom(1);
			m_ScrollDir = true;
			m_ScrollXStart = 0;
			m_ScrollXEnd = Screen.width * 2;
			m_ScrollXLeap = 0;
		}

		/// <summary>
		/// 右側アニメーションでUIを動かす処理
		/// </summary>
		private void RightOutNowActiveAvatar()
		{
			StartRoom(-1);
			m_ScrollDir = false;
			m_ScrollXStart = 0;
			m_ScrollXEnd = Screen.width * 2;
			m_ScrollXLeap = 0;
		}
	}
}
