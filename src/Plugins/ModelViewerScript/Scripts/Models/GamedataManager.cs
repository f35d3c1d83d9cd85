using UnityEngine;

using System;
using System.Collections;
using System.Linq;

using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.IO;
using GameSystem.Asset;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
using System.IO;
using Game.Avatar.Coorde;
using Game;
using ItemProto = Proto.ItemList;
using GameSystem.Sound;
using Game.Network;
using Game.Page;

namespace GameSystem
{
	public class GameManager : SingletonMonoBehaviour<GameManager>
	{
		// ゲームシステム変数をデータ化
		[SerializeField] GameSystemStatic m_GameSystemStatic;

		// userdata関連
		UserData m_UserData;
		GetBonusData m_GetBonusData;
		volatile bool m_GetItemListLock;
		public delegate void BonusInfoEvent(GetBonusData.Bonus_info[] bonus_info);
		public delegate void LevelEvent(LevelInfo levelInfo);
		public delegate void NameEvent(string name);
		public event BonusInfoEvent bonusInfoEvent;
		public event LevelEvent levelEvent;
		public event NameEvent nameEvent;
		public event NameEvent alienNameEvent;

		public readonly int eSTAMINA_MAX = 999;//スタミナマックス

		List<ItemProto.Inventory> m_ItemTotalList = new List<ItemProto.Inventory>();//期限付きが複数持てるので
		List<ItemProto.Inventory> m_ItemList = new List<ItemProto.Inventory>();
		List<ItemProto.Inventory> m_ItemGachaTicketList = new List<ItemProto.Inventory>();
		public List<ModelImage> m_Setitems = new List<ModelImage>();

		// Application Quit
		public static bool isQuit { get; private set; }
		// Instance Accsessor.
		public static GameManager Instance
		{
			get
			{
				if (isQuit == true)
				{
					return null;
				}
				if (instance == null)
				{
					//Find Singleton object.
					instance = FindObjectOfType<GameManager>();

					if (instance == null)
					{
						//Create Singleton object.
						var singletonObject = Instantiate(Resources.Load("Prefab/GameManager")) as GameObject;

						instance = singletonObject.GetComponent<GameManager>();
					};
				}
				return instance;
			}
		}

		static readonly string SAVE_NAME = "SaveData";

		/// <summary>
		/// Init application.
		/// </summary>
		void InitApplication()
		{
			// ゲームの設定を固定化
			Application.targetFrameRate = 30;
			//AppsFlyer.
			AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
#if UNITY_IOS
			if (m_GameSystemStatic.m_EditVersion == eReleaseMode.BETA_VERSION)
			{//おそらくベータのときだけでいいはず
				AppsFlyer.setIsDebug(true);
			}
#else
			AppsFlyer.setAppID("jp.cysavio.hoshitomo");
#endif
			AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");
		}

		void InitCahing()
		{
		}
		//サーバ切り替え初期化
		void InitHostURL()
		{
			switch (m_GameSystemStatic.m_EditVersion)
			{
			case eReleaseMode.RELEASE_VERSION:
				Apis.SetHostAddress(
					"https://api-release.example/",
					"ikepara/sp",
					"https://s3-ap-northeast-1.amazonaws.com/ikepara/html/");
				Loader.Instance.url = "https://s3-ap-northeast-1.amazonaws.com/ikepara/assetbundle";
				break;
			case eReleaseMode.BETA_VERSION:
				//beta
				Apis.SetHostAddress(
					"http://api-beta.example",
					"ikepara/sp",
					"https://s3-ap-northeast-1.amazonaws.com/ikepara-beta/html/");
				Loader.Instance.url = "https://s3-ap-northeast-1.amazonaws.com/ikepara-beta/assetbundle";
				break;
			default:
				//alpha
				Apis.SetHostAddress(
					"http://api-alpha.example",
					"ikepara/sp",
					"http://api-alpha.example/ikepara_static/");
				Loader.Instance.url = "https://s3-ap-northeast-1.amazonaws.com/ikepara-alpha/assetbundle/";
				break;
			}

		}

		void Awake()
		{
			// ベース処理を優先
			base.Awake();
			// もしくは、オブジェクトを削除されても DontOnDestroyLoad で設定したオブジェクトは削除されず残り続ける
			DontDestroyOnLoad(this);

			// 初期処理.
			InitApplication();
			// キャッシュ処理
			InitCahing();
			//サーバ切り替え
			InitHostURL();

			// CreateInstance.
			var tpopup = PopupManager.Instance;

			isQuit = false;
			Input.multiTouchEnabled = false;
		}

		//起動時以外
		void OnApplicationPause(bool pause)
		{
			if (pause == true)
			{//非タッチへ
			}
			else
			{
				var tPushControl = Singleton<PushControl>.Instance;
				if (tPushControl != null)
				{
					tPushControl.clearNotification();
				}
			}
		}

		void OnApplicationQuit()
		{
			isQuit = true;
		}

		// Save file
		static string GetLoadSaveName()
		{
			var path = Path.Combine(Application.persistentDataPath, SAVE_NAME);
			return path;
		}

		public void ReadSaveData()
		{
			var path = GetLoadSaveName();
			saveData = SaveData.Read(path);
		}
		//初期化ここ
		public void WriteSaveData(bool delFlag = false)
		{
			var path = GetLoadSaveName();
			if (delFlag == true)
			{
				GameSystem.IO.File.DeleteFile(path);
			}
			SaveData.Write(path, saveData);
		}

		/// <summary>
		/// ボーナスリストに追加と重複整理
		/// </summary>
		public GetBonusData getBonusData
		{
			get
			{
				return m_GetBonusData;
			}
			set
			{
				m_GetBonusData = value;
				if (m_GetBonusData.bonus_info == null) return;
				//獲得した数が重複していたらまとめる処理⇒Caster側から処理（個数のみのためリミッターなし）
				List<GetBonusData.Bonus_info> tlist = new List<GetBonusData.Bonus_info>();
				foreach (var cell in m_GetBonusData.bonus_info)
				{
					bool overlap = false;
					foreach (var seclist in tlist)
					{
						if (seclist.bonus_id == cell.bonus_id)
						{
							seclist.bonus_limit_count += cell.bonus_limit_count;
							TimeSpan targettime = new TimeSpan((long)seclist.bonus_limit_time);
							if (new TimeSpan((long)seclist.bonus_limit_time).Ticks > targettime.Ticks)
							{
								seclist.bonus_limit_time = cell.bonus_limit_time;
							}
							overlap = true;
							break;
						}
					}
					if (!overlap)
					{
						tlist.Add(cell);
					}
				}
				m_GetBonusData.bonus_info = tlist.ToArray();
				for (int i = 0; i < m_GetBonusData.bonus_info.Length; i++)
				{
					var cell = m_GetBonusData.bonus_info[i];
					if (cell.bonus_limit_count < 0)
					{
						cell.latestTime = DateTime.Now.Add(TimeSpan.FromSeconds(cell.bonus_limit_time));
					}
				}
				if (bonusInfoEvent != null)
				{
					bonusInfoEvent(m_GetBonusData.bonus_info);
				}
			}
		}


		/// <summary>
		/// OnLogin時にのみ処理される
		/// </summary>
		public UserData userData	//ログイン時にしか更新しない
		{
			get
			{
				return m_UserData;
			}
			set
			{
				m_UserData = value;
				if (m_UserData.bonus_info != null)
				{//ボーナス情報があったら
					//バフ・デバフ情報上書き
					GetBonusData targetgetbonusdata = new GetBonusData();
					targetgetbonusdata.bonus_info = m_UserData.bonus_info;
					getBonusData = targetgetbonusdata;
				}
			}
		}
		#region Itemの管理
		/// <summary>
		/// ガチャ券リスト
		/// </summary>
		public List<ItemProto.Inventory> GetGachaTicketList
		{
			get
			{
				return m_ItemGachaTicketList;
			}
		}

		/// <summary>
		/// 期限付きのとある券が現在使える数を総計
		/// </summary>
		public int GetGachaTikectNumber()
		{
			int tnumber = 0;
			TimeSpan elapsedaydata = new TimeSpan(1, 0, 0, 0);
			foreach (var setitem in m_ItemGachaTicketList)
			{
				DateTime tlimilittime = DateTime.Parse(setitem.use_limit_datetime, System.Globalization.CultureInfo.InvariantCulture);
				var ttimenow = DateTime.Now;
				ttimenow = new DateTime(ttimenow.Year, ttimenow.Month, ttimenow.Day, 4, 0, 0);
				tlimilittime = tlimilittime - elapsedaydata;
				TimeSpan targetdiff = tlimilittime.Subtract(ttimenow);
				if (targetdiff.Days >= 0)
				{
					tnumber += setitem.count;
				}
			}
			return tnumber;
		}

		/// <summary>
		/// 期限付きのとある券の使える数
		/// チケットが増えたから
		/// </summary>
		public string m_GachaTimeMessage
		{
			get
			{
				if (m_ItemGachaTicketList.Count == 0) return Texts.get(Texts.Category.MainMenu, Texts.Family.UI, 1);//メッセージなし(無限
				var tmessage = string.Empty;
				DateTime nowDate = new DateTime(9999, 12, 31, 23, 59, 59);
				//対象のいずれか１つでもよいのでチケット全体でひとまとめに処理（いらん可能性ある
				foreach (var limitdata in m_ItemGachaTicketList)
				{
					//一応もらってきたデータが日付だったら
					if (!string.IsNullOrEmpty(limitdata.use_limit_datetime))
					{
						DateTime tnowTime = DateTime.Parse(limitdata.use_limit_datetime, System.Globalization.CultureInfo.InvariantCulture);
						if (tnowTime.Ticks < nowDate.Ticks)
						{
							nowDate = tnowTime;
						}
					}
				}
				TimeSpan targetdiff = nowDate.Subtract(DateTime.Now);
				if (targetdiff.Days > 1)
				{//2日以上=残りO日
					tmessage = nowDate.ToString(Texts.get(Texts.Category.MainMenu, Texts.Family.UI, 2));
				}
				else if (targetdiff.Days <= 1)
				{//１日以内||()
					tmessage = Texts.get(Texts.Category.MainMenu, Texts.Family.UI, 0);
				}
				return tmessage;
			}
		}
		public ItemProto.Inventory[] itemList
		{
			get
			{
				return m_ItemList.ToArray();
			}
			set
			{
				m_ItemList.Clear();
				m_ItemGachaTicketList.Clear();
				m_ItemTotalList.Clear();
				foreach (var itemcell in value)
				{
					itemListAdd = itemcell;
				}
			}
		}

		public ItemProto.Inventory itemListAdd
		{
			set
			{//期限付きのデータ
				if (value.item_id==ItemId.GachaTicket||value.item_id==ItemId.GachaTicket2)
				{//どっちも含めた総計
					if(!string.IsNullOrEmpty(value.use_limit_datetime))
					{
						m_ItemTotalList.Add(value);
						m_ItemGachaTicketList.Add(value);
					}
				}
				else
				{
					m_ItemTotalList.Add(value);
					m_ItemList.Add(value);
				}
			}
		}

		public Proto.ItemList.Inventory GetItemInventory(ItemId getid)
		{
			Proto.ItemList.Inventory tinventory = null;
			foreach (var setinven in m_ItemTotalList)
			{
				if (setinven.item_id == getid)
				{
					tinventory = setinven;
					break;
				}
			}
			return tinventory;
		}
		public int wordTicketCount
		{
			get
			{
				foreach (var itemcell in itemList)
				{
					if (itemcell.item_id == ItemId.WordTicket)
					{
						return itemcell.count;
					}
				}
				return 0;
			}
		}

		#endregion


		/// <summary>
		/// セーブデータ
		/// </summary>
		public SaveData saveData { get; set; }



		//----------------------------------------------------------------------------------
		// Other Function.
		//----------------------------------------------------------------------------------
		/// <summary>
		/// Set item.
		/// </summary>
		/// <param name="itemInfo"></param>
		public void SetItem(CommonData.ItemInfo itemInfo)
		{
			Proto.ItemList.Inventory getinventory = GetItemInventory((ItemId)itemInfo.item_id);
			if (getinventory == null)
			{
				var nowItem = new Proto.ItemList.Inventory()
				{
					id = itemInfo.inventory_info.id,
					item_id = (ItemId)itemInfo.item_id,
					name = itemInfo.name,
					category = (ItemCategory)itemInfo.category,
					count = itemInfo.count,
					price = 0//売却専用のためリザルト系に渡す必要無し
				};
				itemListAdd = nowItem;
			}
			else
			{
				getinventory.count = itemInfo.count;
			}
		}

		/// <summary>
		/// Add items.
		/// </summary>
		/// <param name="itemInfo"></param>
		public void AddItem(CommonData.ItemInfo itemInfo)//ガチャなどの演出
		{
			Proto.ItemList.Inventory getinventory = GetItemInventory((ItemId)itemInfo.item_id);
			if (getinventory == null)
			{
				var nowItem = new Proto.ItemList.Inventory()
				{
					id = itemInfo.inventory_info.id,
					item_id = (ItemId)itemInfo.item_id,
					name = itemInfo.name,
					category = (ItemCategory)itemInfo.category,
					count = itemInfo.count,
					price = 0//売却専用のためリザルト系に渡す必要無し
				};
				itemListAdd = nowItem;
			}
			else
			{
				getinventory.count += itemInfo.count;
			}
		}
		/// <summary>
		/// 外部から振るやつ
		/// </summary>
		/// <param name="id"></param>
		/// <param name="count"></param>
		public bool AddItem(ItemId id, int count)//ガチャなどの演出
		{
			Proto.ItemList.Inventory getinventory = GetItemInventory(id);
			if (getinventory == null)
			{
				Master.Item.ItemIndexMasterData targetmaster;//データ設定
				targetmaster = GameSystem.Pattern.Singleton<Master.Item.ItemIndexMasterData>.Instance;
				Master.Item.Index.Item tkagudata = targetmaster[(int)id];
				var nowItem = new Proto.ItemList.Inventory()
				{
					id = 1,
					item_id = (ItemId)tkagudata.item_id,
					name = tkagudata.name,
					category = (ItemCategory)tkagudata.category,
					count = count,
					price = 0//売却専用のためリザルト系に渡す必要無し
				};
				itemListAdd = nowItem;
			}
			else
			{
				getinventory.count += count;
			}
			return true;
		}

		/// <summary>
		/// Add coin.
		/// </summary>
		/// <param name="addCoin"></param>
		/// <param name="isFree"></param>
		public void AddCoin(int addCoin, bool isFree)
		{
			if (isFree == true)
			{
				userData.coindata.free_coin += addCoin;
				if (userData.coindata.free_coin < 0)
				{//有償コインの消費
					userData.coindata.paid_coin += userData.coindata.free_coin;
					userData.coindata.free_coin = 0;
				}
			}
			else
			{
				userData.coindata.paid_coin += addCoin;
				if (userData.coindata.paid_coin < 0)
				{//無償コインの消費
					userData.coindata.free_coin += userData.coindata.paid_coin;
					userData.coindata.paid_coin = 0;
				}
			}
		}

		/// <summary>
		/// set stamina
		/// </summary>
		/// <param name="stamina"></param>
		/// <param name="latesttime"></param>
		public void SetStamina(int stamina, DateTime latesttime = new DateTime())//スタミナ更新タイマー処理
		{
			DateTime now = DateTime.Now;
			TimeSpan ts = latesttime - now;
			userData.userbase.stamina = stamina;
			userData.userbase.stamina_latestTime = ts;
			userData.userbase.stamina_LatestDateTime = latesttime;
		}
		/// <summary>
		/// ボーナス物処理
		/// </summary>
		/// <param name="bonus"></param>
		public void AddBonus(CommonData.BonusInfo[] bonus)
		{
			int coin = 0;
			List<CommonData.BuyIDs> alienbuylist = new List<CommonData.BuyIDs>();
			List<CommonData.BuyIDs> roombuylist = new List<CommonData.BuyIDs>();
			foreach (var cell in bonus)
			{
				switch (cell.item_type)
				{
				case ItemType.Avatar:
					alienbuylist.Add(new CommonData.BuyIDs()
					{
						id = cell.item_info.inventory_info.id,
						item_id = cell.item_id
					});
					break;
				case ItemType.Room:
					roombuylist.Add(new CommonData.BuyIDs()
					{
						id = cell.item_info.inventory_info.id,
						item_id = cell.item_id
					});
					break;
				case ItemType.Consume:
					AddItem(cell.item_info);
					break;
				case ItemType.Coin:
					coin += cell.count;
					break;
				case ItemType.Exp:
					//今はexpはでてこないはず
					break;
				}
			}
			Singleton<CoordeModel>.Instance.AddInventory(alienbuylist.ToArray(), 10, String.Empty);
			Singleton<Game.Room.RoomServerDataModel>.Instance.AddInventory(roombuylist.ToArray(), 10, String.Empty);
			if (coin != 0)
			{
				AddCoin(coin, true);
			}
		}
		/// <summary>
		/// Level up.
		/// </summary>
		/// <param name="levelInfo"></param>
		public void AddLevel(LevelInfo levelInfo)
		{
			if (levelInfo == null) return;
			if (levelInfo.add_exp == 0) return;
			userData.userbase.exp += levelInfo.add_exp;
			userData.userbase.lv = levelInfo.lv;
			userData.level_info.lv = levelInfo.lv;
			userData.level_info.before_lv = levelInfo.lv;
			userData.level_info.before_exp = levelInfo.before_exp + levelInfo.add_exp;
			userData.level_info.level_mast = levelInfo.level_mast;
			userData.level_info.level_up = levelInfo.level_up;
			userData.level_info.body_dist = levelInfo.body_dist;
			userData.level_info.body_id = levelInfo.body_id;
			userData.level_info.level_up_bonus = levelInfo.level_up_bonus;

			if (levelEvent != null)
			{
				levelEvent(levelInfo);
			}

		}
		/// <summary>
		/// Name変更
		/// </summary>
		/// <param name="name"></param>
		public void SetName(string name)
		{
			userData.userbase.name = name;
			if (nameEvent != null)
			{
				nameEvent(name);
			}
		}
		/// <summary>
		/// 宇宙生物名変更
		/// </summary>
		/// <param name="name"></param>
		public void SetAlienName(string name)
		{
			var tActor = Singleton<CoordeModel>.Instance;
			tActor.GetNowBodyList.name = name;
			if (alienNameEvent != null)
			{
				alienNameEvent(name);
			}
		}
		public string GetAlienName()
		{
			var tActor = Singleton<CoordeModel>.Instance;
			return tActor.GetNowBodyList.name;
		}
		#region api wrapper

		/// <summary>
		/// user/data.jsonのAPIをたたきます。
		/// </summary>
		/// <param name="callback">コールバック。</param>
		public void RequestUserData(Action<UserData> callback)
		{

			var wwwForm = new WWWForm();
			Apis.WebRequest<UserData>(
				"user/data.json", wwwForm, indata =>
				{
					if (indata != null)
					{
						userData = indata;
						var tlateststamina = DateTime.Parse(indata.userbase.max_stamina_date, System.Globalization.CultureInfo.InvariantCulture);
						SetStamina(indata.userbase.stamina, tlateststamina);
						if (callback != null) { callback(indata); }
					}
				}
			);
		}
		/// <summary>
		/// ペットバフリクエスト用
		/// </summary>
		/// <param name="callback"></param>
		public void RequestPetBuff(Action<GetBonusData> callback)
		{
			var wwwForm = new WWWForm();
			Apis.WebRequest<GetBonusData>(
				"/user/getbonusdata.json", wwwForm, indata =>
				{
					if (indata != null && indata.status == 0)
					{
						getBonusData = indata;
						if (callback != null)
						{
							callback(indata);
						}
					}
				}
			);
		}
		#endregion
		//通知タップ直後に生成。データがあったらタイトル系から別シーンに飛んで確認
		public void PushCallBack(PushControl.tPushCallbackParam param)
		{
			saveData.m_CallbackParam = param;
			Debug.Log("entry callback job. Received a new message from: " + param.m_Mesg.Message.From);
		}
		/// <summary>
		/// 帰ってきたらUpdateでもろもろ有効化
		/// </summary>
		void Update()
		{
			if (getBonusData != null && getBonusData.bonus_info != null)
			{
				// もしバフをもっていたら
				for (int i = 0; i < getBonusData.bonus_info.Length; i++)
				{
					var cell = getBonusData.bonus_info[i];
					if (cell.bonus_limit_count < 0)
					{//挑戦回数が無制限なら、マナぶ時間が存在するので計算する
						TimeSpan targetdiff = cell.latestTime.Subtract(DateTime.Now);
						if (targetdiff <= new TimeSpan())
						{
							cell.bonus_limit_time = 0;
							cell.bonus_id = -1;
						}
						else
						{
							cell.bonus_limit_time = ((int)targetdiff.TotalSeconds);
						}
					}
				}
				if (bonusInfoEvent != null)
				{
					bonusInfoEvent(m_GetBonusData.bonus_info);
				}
			}
		}
		public string GetVersionText()
		{
			var tversionstr = string.Empty;
			tversionstr += "AppVer " + m_GameSystemStatic.AppliVersion + "_";
			if (m_GameSystemStatic.m_EditVersion == eReleaseMode.RELEASE_VERSION)
			{
				tversionstr += "R";
			}
			else if (m_GameSystemStatic.m_EditVersion == eReleaseMode.BETA_VERSION)
			{
				tversionstr += "B";
			}
			else
			{
				tversionstr += "D";
			}
			tversionstr += "\n" + string.Format("SerVer {0}", ServerReturnVersion());
			return tversionstr;
		}
		//サーババージョンを取るだけ
		public string ServerReturnVersion()
		{
			return m_GameSystemStatic.GameVersion;
		}

		public void GetItemList(Action<bool> endCallback = null)
		{
			StartCoroutine(GetItemListJob(endCallback));
		}

		private IEnumerator GetItemListJob(Action<bool> endCallback)
		{
			var dic = new WWWForm();
			bool m_GetItemListLock = false;
			Apis.WebRequest<ItemProto>("item/list.json", dic, indata =>
			{
				if (indata != null && indata.status == 0)
				{
					itemList = indata.data.item_inventory;
				}
				if (endCallback != null)
				{
					endCallback(indata != null && indata.status == 0);
				}
				m_GetItemListLock = true;
			},
			true);

			yield return new WaitWhile(() => m_GetItemListLock);
		}





		#region 異常処理



		/// <summary>
		/// 再起動
		/// </summary>
		public static void AppliRestart()
		{
			Loading.DestroyLoading();
			SceneManager.LoadScene("RelayTitle");
		}

		/// <summary>
		/// 再起動
		/// </summary>
		public static void RestartDiag(string title, string body)
		{//起動ボタンを押して終わるか再起動するか	
			SingletonMonoBehaviour<PopupManager>.Instance.OpenDialogBox(title, body
				, Texts.get(Texts.Category.Common, Texts.Family.Etc, 13
				), () =>
				{
					AppliRestart();
				});
		}
		/// <summary>
		/// ストアへのリンク
		/// </summary>
		public static void VertionError()
		{
			SingletonMonoBehaviour<PopupManager>.Instance.OpenDialogBox(
				Texts.get(Texts.Category.Error, Texts.Family.Dialog, 200)
				,
				Texts.get(Texts.Category.Error, Texts.Family.UI, 200)
				, Texts.get(Texts.Category.Common, Texts.Family.Etc, 16
				),
				() =>
				{
					UniStoreOpener.OpenStore();
				});
		}
		/// <summary>
		/// ゲームを終了するかどうか
		/// </summary>
		public static void AppliQuitDiag()
		{//アプリを終了するか
			SingletonMonoBehaviour<PopupManager>.Instance.OpenDialogBox(
				Texts.get(Texts.Category.Common, Texts.Family.Etc, 17)//ゲームを終了する
				,
				Texts.get(Texts.Category.Common, Texts.Family.Etc, 18)
				, Texts.get(Texts.Category.Common, Texts.Family.Etc, 19
				),
				() =>
				{
					AppliQuit();
				});
		}
		static void AppliQuit()
		{
			Application.Quit();
		}
		/// <summary>
		/// 図鑑未読管理をセットする
		/// </summary>
		/// <param name="infodata"></param>
		public void ReadSet(InfoData.Info infodata)
		{
			var instance = GameManager.Instance;
			instance.saveData.mInfoCache.Add(infodata.id);
			instance.WriteSaveData();
		}
		public void ReadSet(string ids)
		{
			var instance = GameManager.Instance;
			string[] splist = ids.Split(',');
			foreach (var targetidstr in splist)
			{
				int targetid = int.Parse(targetidstr);
				if (!instance.saveData.mInfoCache.Contains(targetid))
				{//含まれてない
					instance.saveData.mInfoCache.Add(targetid);
				}
				instance.WriteSaveData();
			}
		}
		#endregion

		#region タッチ状態

		[SerializeField] GameObject m_Mask = null;
		[SerializeField] bool m_TouchFlag = false;//falseで非タッチ状態
		bool m_OldTouchFlag;
		Coroutine TouchSystem;
		void StartTouchSystem()
		{
			if (TouchSystem != null)
			{
				StopCoroutine(TouchSystem);
			}
			TouchSystem = StartCoroutine(TouchIdle());
		}
		private IEnumerator TouchIdle()
		{//4フレーム待機してから状態を反映
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			m_OldTouchFlag = m_TouchFlag;
			TouchSystem = null;
		}
		///戻り値=以前のタッチ状態
		public bool TouchMask(bool onoffflag)
		{
			if (m_TouchFlag != m_OldTouchFlag)
			{//フレーム中に変えていたら
				return m_OldTouchFlag;//ナンモ変わってません
			}
			m_Mask.SetActive(onoffflag);
			m_TouchFlag = onoffflag;
			var butupu = m_OldTouchFlag;
			if (onoffflag)
			{
				m_OldTouchFlag = m_TouchFlag;
			}
			else
			{
				StartTouchSystem();
			}
			return butupu;
		}
		public bool GetTouchFlag()
		{
			return m_TouchFlag;
		}
		#endregion



	}

}
