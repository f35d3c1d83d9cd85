/*
 * Runs a store page that lists coin or gacha-ticket packs fetched from the game server and sells
 * them through the Google Play store via Purchaser. Awake reads the page parameters to pick the
 * stock type, and Start calls UpdateList, which rebuilds one button per active pack of that type
 * and then initializes Purchaser with the server's product ids. A click goes through OnBuyClicked
 * to a server buystart check, then to Purchaser.BuyProductID. The completion callback posts the
 * parsed receipt to the server, confirms the pending purchase only once the server accepts it, and
 * reloads items and buttons. m_Index, the last fetched list, links list building to the completion
 * path.
 */
namespace Game.Page
{
	using Game.Network;
	using GameSystem;
	using GameSystem.UI;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Purchasing;
	using UnityEngine.UI;

	public class ShopCoinBuy : PageBehaviour
	{
		/// <summary>
		/// Parameter key for the age value that Awake reads and both buy paths post with every
		/// buystart request.
		/// </summary>
		public const string SELECTED_AGE = "SELECTED_AGE";
		[SerializeField]
		private Transform m_Content = null;
		[SerializeField]
		private GameObject m_Button = null;
		[SerializeField]
		private GameObject m_ShopApplo = null;
		[SerializeField]
		private GameObject m_ShopGachaTicket = null;

		/// <summary>
		/// Page that opened this one; HideComplete returns through it.
		/// </summary>
		private ShopCoin m_Shop;
		private int m_SelectedAge;
		/// <summary>
		/// Last successful coinshop/index response; BuyCompleteCommon looks up the bought pack in
		/// it.
		/// </summary>
		private ShopIndex m_Index;
		/// <summary>
		/// Picks which packs are listed (matched against CoinShop.type), which panel shows and
		/// which buy path runs; stays at the enum default when the parameter is absent.
		/// </summary>
		private ShopCoin.eShopCoinType m_StockType;
		private UnityEngine.Coroutine m_DebugGachaticketAdd;
		/// <summary>
		/// Count of debug requests to send; DebugGachaticketAdd adds to it and the job resets it to
		/// 0.
		/// </summary>
		private int debugaddMax;


		[Serializable]
		class ShopIndex : ErrorCode
		{
			public Data data;
			[Serializable]
			public class CoinShop
			{
				public int id;
				public string product_id = string.Empty;
				public string name = string.Empty;
				public int coin = 0;
				public int bonus_coin = 0;
				public int price = 0;
				public string prefab_name = string.Empty;
				public Byte status = 0;
				public int type = 0;
				/// <summary>
				/// Parsed with the invariant culture and compared with local time to choose the
				/// button message.
				/// </summary>
				public string date_id;
				public string buy_date;
				/// <summary>
				/// Non-zero shows the button's FirstTimeLimited image.
				/// </summary>
				public Byte init_flag = 0;
			}
			[Serializable]
			public class Data
			{
				public CoinShop[] coinshop;
			}
		}

		[Serializable]
		class BuyStart : ErrorCode
		{
			public Data data;
			[Serializable]
			public class Data
			{
				public int month_buycoin;
				public string message;
			}
		}

		[Serializable]
		class BuyResult : ErrorCode
		{
			public Data data;
			[Serializable]
			public class Data
			{
				public Byte buyresult;
			}
		}

		[Serializable]
		class Receipt
		{
			public string Payload = string.Empty;
		}

		[Serializable]
		class Payload
		{
			public string json = string.Empty;
			public string signature = string.Empty;
		}

		[Serializable]
		class Json
		{
			public string purchaseToken = string.Empty;
			public string productId = string.Empty;
			public string orderId = string.Empty;
		}

		//---------------------------------------------------------------
		void Awake()
		{
			base.Awake();
			// Both panels start hidden so at most one, matching the stock type, ends up shown.
			m_ShopApplo.SetActive(false);
			m_ShopGachaTicket.SetActive(false);
			m_Shop = this.ParamTable<Game.Page.ShopCoin>("SHOP_COIN");
			if (this.ParamTable().ContainsKey("SHOP_COIN_TYPE"))
			{
				m_StockType = this.ParamTable<ShopCoin.eShopCoinType>("SHOP_COIN_TYPE");
				if (m_StockType == ShopCoin.eShopCoinType.eShopCoinApplo)
				{
					m_ShopApplo.SetActive(true);
				}
				else if (m_StockType == ShopCoin.eShopCoinType.eShopGachaTicket)
				{
					m_ShopGachaTicket.SetActive(true);
				}
			}
			m_SelectedAge = this.ParamTable<int>(SELECTED_AGE);
		}

		private void Start()
		{
			UpdateList(null);
		}

		private void UpdateList(Action<bool> endfunc)
		{
			// The success path of OnPurchaseInitialized ends this loading indicator.
			GameSystem.UI.Loading.StartLoading();
			GameObject[] children = m_Content.GetChildren(false);

			// Old buttons go first, so a refresh after a purchase does not duplicate them.
			foreach (GameObject child in children)
			{
				Destroy(child.gameObject);
			}

			Apis.WebRequest<ShopIndex>("coinshop/index.json", new WWWForm(), result =>
			{
				if (result != null && result.status == 0)
				{
					m_Index = result;

					foreach (ShopIndex.CoinShop c in m_Index.data.coinshop)
					{
						if (c.status == 1 && c.type == (int)m_StockType)
						{
							GameObject obj = UnityEngine.Object.Instantiate(m_Button, m_Content, false);
							string name = string.Empty;
							string message = string.Empty;
							if (m_StockType == ShopCoin.eShopCoinType.eShopCoinApplo)
							{
								name = Texts.getCoinString();
							}
							else if (m_StockType == ShopCoin.eShopCoinType.eShopGachaTicket)
							{
								name = Texts.getGacheTicketString();
								if (!string.IsNullOrEmpty(c.date_id))
								{
									TimeSpan ts = DateTime.Parse(c.date_id, System.Globalization.CultureInfo.InvariantCulture).Subtract(System.DateTime.Now);
									// A negative span means the date has passed, which picks
									// message 1; GachaTicketCheck later blocks buying on exactly
									// that text.
									if (ts.Ticks < 0)
									{
										message = Texts.get(Texts.Category.Shop, Texts.Family.Etc, 1);
									}
									else if (ts.Hours == 0)
									{
										message = Texts.get(Texts.Category.Shop, Texts.Family.Etc, 0);
									}
								}
							}
							Text[] txts = obj.GetComponentsInChildren<Text>();
							foreach (Text text in txts)
							{
								switch (text.name)
								{
									case "Name":
										// E.g. coin 120 shows "120" followed by the currency word.
										text.text = string.Format("{0}{1}", c.coin, name);
										break;
									case "Price":
										// E.g. price 1200 shows "￥1,200".
										text.text = string.Format("￥{0}", c.price.ToString("0,0"));
										break;
									case "Message":
										text.text = message;
										break;
									case "Bonus":
										// Coin packs split the total into base and bonus: coin
										// 120, bonus_coin 20 shows "（100+20）".
										if (m_StockType == ShopCoin.eShopCoinType.eShopCoinApplo)
											text.text = string.Format("（{0}+{1}）", c.coin - c.bonus_coin, c.bonus_coin);
										else if (m_StockType == ShopCoin.eShopCoinType.eShopGachaTicket)
										{
											// Ticket packs without a bonus show the total alone,
											// e.g. "（10）".
											if (c.bonus_coin == 0)
												text.text = string.Format("（{0}）", c.coin);
											else
												text.text = string.Format("（{0}+{1}）", c.coin - c.bonus_coin, c.bonus_coin);
										}
										break;
								}
							}

							RawImage img = obj.GetComponentInChildren<RawImage>();
							Game.Asset.IconLoader.Instance.LoadShopIcon(img, c.prefab_name);

							Image[] imgs = obj.GetComponentsInChildren<Image>();
							foreach (Image image in imgs)
							{
								if (image.name == "FirstTimeLimited")
								{
									image.gameObject.SetActive(c.init_flag == 0 ? false : true);
								}
							}

							// The button name carries the product id, which both buy paths read
							// back as the product to buy.
							obj.name = c.product_id;
							obj.SetActive(true);
						}
					}

					// Every product id from the response goes to Purchaser, including entries the
					// filter above hid.
					var text2 = from c in m_Index.data.coinshop select c.product_id;
					// BuyCompleteInit and BuyFailedInit are registered here, apart from the
					// per-click callbacks; endfunc travels with OnPurchaseInitialized, whose
					// signature takes it back.
					Purchaser.Instance.InitializePurchasing("GooglePlay"
						, text2.ToList()
						, new List<string>()
						, new List<string>()
						, OnPurchaseInitialized
						, endfunc
						, BuyCompleteInit
						, BuyFailedInit
						, true
						);
				}
				else
				{
					// A missing or error index response takes the same route as a failed store
					// initialization.
					OnPurchaseInitialized(false, endfunc);
				}
			}, true, false);
		}

		/// <summary>
		/// On failure shows Shop dialog 110 and hides the page before calling endfunc; on success
		/// ends loading and calls endfunc at once.
		/// </summary>
		public void OnPurchaseInitialized(bool success, Action<bool> endfunc)
		{
			if (!success)
			{
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 110), () =>
				{
					this.Hide();
					if (endfunc != null)
					{
						endfunc(success);
					}
				});
			}
			else
			{
				GameSystem.UI.Loading.EndLoading();
				if (endfunc != null)
				{
					endfunc(success);
				}
			}
		}

		/// <summary>
		/// Completion callback given to InitializePurchasing, while BuyComplete is given to
		/// BuyProductID; both run the same server check.
		/// </summary>
		public void BuyCompleteInit(Product product)
		{
			BuyCompleteCommon(product, true);
		}

		public void BuyComplete(Product product)
		{
			BuyCompleteCommon(product, false);
		}

		public void BuyCompleteCommon(Product product, bool byinit)
		{
			var receipt = JsonUtility.FromJson<Receipt>(product.receipt);
			var payload = JsonUtility.FromJson<Payload>(receipt.Payload);
			var json = JsonUtility.FromJson<Json>(payload.json);
			// The server always gets an order_id field; a random GUID fills it when the receipt
			// has none.
			if (String.IsNullOrEmpty(json.orderId))
				json.orderId = System.Guid.NewGuid().ToString();

			WWWForm buywww = new WWWForm();
			buywww.AddField("product_id", json.productId);
			buywww.AddField("purchase_token", json.purchaseToken);
			buywww.AddField("order_id", json.orderId);
			// The raw receipt string is sent too, beside the three extracted fields.
			buywww.AddField("response", product.receipt);

			Apis.WebRequest<BuyResult>("coinshop/buygoogle.json", buywww, result =>
			{
				if (result != null)
				{
					if (result.status == 0)
					{
						// First throws if the product id is not in m_Index, so the list must have
						// loaded before a completion arrives.
						ShopIndex.CoinShop c = m_Index.data.coinshop.First(c2 => c2.product_id.Equals(json.productId));
						// Only coin packs add to the local coin count here.
						if (m_StockType == ShopCoin.eShopCoinType.eShopCoinApplo)
						{
							GameSystem.GameManager.Instance.AddCoin(c.coin, false);
						}
						// The purchase is confirmed only after the server returns status 0; on any
						// error branch it is left unconfirmed.
						Purchaser.Instance.ConfirmPendingPurchase(product);

						GameSystem.GameManager.Instance.GetItemList(isSuccess => 
						{
							if (isSuccess)
							{
								// Rebuilding the list restarts loading and reinitializes
								// Purchaser; dialog 111 opens only after that finishes.
								UpdateList(remsg => {
									PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 111), () =>
									{
									});
								});
							}
						});
					}
					else
					{
						PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 112), () =>
						{
						});
					}
				}
				else {
					PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 112), () =>
					{
					});
				}
				// Runs after every branch, ending the indicator the buy path left on.
				GameSystem.UI.Loading.EndLoading();
			}, true, true);
		}

		/// <summary>
		/// Failure reported through the InitializePurchasing registration; shows dialog 115 instead
		/// of 112.
		/// </summary>
		public void BuyFailedInit(Product product, PurchaseFailureReason reason)
		{
			PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 115), () =>
			{
			});
			GameSystem.UI.Loading.EndLoading();
		}

		public void BuyFailed(Product product, PurchaseFailureReason reason)
		{
			PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 112), () =>
			{
			});
			GameSystem.UI.Loading.EndLoading();
		}

		/// <summary>
		/// Detects an expired pack by comparing the button's Message text with the text UpdateList
		/// writes for a past date, shows that text and returns false.
		/// </summary>
		private bool GachaTicketCheck(GameObject button)
		{
			bool returnmsg = true;
			Text[] txts = button.GetComponentsInChildren<Text>();
			foreach (Text text in txts)
			{
				if (text.name == "Message")
				{
					if (text.text.Equals(Texts.get(Texts.Category.Shop, Texts.Family.Etc, 1)))
					{
						returnmsg = false;
						PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Etc, 1), () =>
						{
						});
					}
				}
			}
			return returnmsg;
		}
		
		public void OnBuyClicked(GameObject button)
		{
			if (!GachaTicketCheck(button))
				return;

			if (m_StockType == ShopCoin.eShopCoinType.eShopCoinApplo)
			{
				BuyApollo(button);
			}
			else if (m_StockType == ShopCoin.eShopCoinType.eShopGachaTicket)
			{
				BuyGachaticket(button);
			}
		}

		/// <summary>
		/// Asks the server via buystart whether this pack may be bought before starting the store
		/// purchase.
		/// </summary>
		private void BuyApollo(GameObject button)
		{
			GameSystem.UI.Loading.StartLoading();
			WWWForm www = new WWWForm();
			www.AddField("age", m_SelectedAge);
			www.AddField("product_id", button.name);
			Apis.WebRequest<BuyStart>("coinshop/buystart.json", www, result => 
			{
				bool failed = false;
				if (result == null)
				{
					failed = true;
				}
				else if (result.status == 0)
				{
					// On success loading stays on until BuyComplete or BuyFailed ends it.
					Purchaser.BuyFailureReason reason = Purchaser.Instance.BuyProductID(button.name
						, GameSystem.GameManager.Instance.saveData.user_id.ToString()
						, BuyComplete
						, BuyFailed
						);
					if (reason != Purchaser.BuyFailureReason.none)
					{
						failed = true;
					}
				}
				else if (result.status == -301)
				{
					PopupManager.Instance.OpenOKDialogBox(Texts.format(Texts.Category.Shop, Texts.Family.Dialog, 113, new object[] { result.data.month_buycoin }), () =>
					{
					});
					GameSystem.UI.Loading.EndLoading();
				}
				else if (result.status == -302)
				{
					PopupManager.Instance.OpenOKDialogBox(result.data.message, () =>
					{
					});
					GameSystem.UI.Loading.EndLoading();
				}
				else
				{
					failed = true;
				}

				// Null responses, unknown statuses and a non-none store reason all end here with
				// dialog 112.
				if (failed)
				{
					PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 112), () =>
					{
					});
					GameSystem.UI.Loading.EndLoading();
				}
			}, true, true);
		}

		/// <summary>
		/// Same server check as BuyApollo, but each error branch shows its dialog and ends loading
		/// in place.
		/// </summary>
		private void BuyGachaticket(GameObject button)
		{
			GameSystem.UI.Loading.StartLoading();
			WWWForm www = new WWWForm();
			www.AddField("age", m_SelectedAge);
			www.AddField("product_id", button.name);
			Apis.WebRequest<BuyStart>("coinshop/buystart.json", www, result =>
			{
				if (result == null)
				{
					ErrorMessage(112, "coinshop/buystart");
					GameSystem.UI.Loading.EndLoading();
				}
				else if (result.status == 0)
				{
					Purchaser.BuyFailureReason reason = Purchaser.Instance.BuyProductID(button.name
						, GameSystem.GameManager.Instance.saveData.user_id.ToString()
						, BuyComplete
						, BuyFailed
						);
					if (reason != Purchaser.BuyFailureReason.none)
					{
						ErrorMessage(112, "BuyFailureReason.none");
						GameSystem.UI.Loading.EndLoading();
					}
				}
				else if (result.status == -301)
				{
					PopupManager.Instance.OpenOKDialogBox(Texts.format(Texts.Category.Shop, Texts.Family.Dialog, 113, new object[] { result.data.month_buycoin }), () =>
					{
					});
					GameSystem.UI.Loading.EndLoading();
				}
				else if (result.status == -302)
				{
					PopupManager.Instance.OpenOKDialogBox(result.data.message, () =>
					{
					});
					GameSystem.UI.Loading.EndLoading();
				}
				else
				{
					ErrorMessage(112, "Purchase error");
					GameSystem.UI.Loading.EndLoading();
				}
				return;
			}, true, true);
		}

		/// <summary>
		/// Shows Shop dialog text id in an OK box.
		/// </summary>
		private void ErrorMessage(int id, string logmesg)
		{
			PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, id), () =>
			{
			});
		}

		/// <summary>
		/// Adds max to the pending count, runs the job to completion, then clears the coroutine
		/// handle.
		/// </summary>
		private IEnumerator DebugGachaticketAdd(int max)
		{
			debugaddMax += max;
			yield return StartCoroutine(DebugGachaticketAddJob());
			m_DebugGachaticketAdd = null;
		}

		private IEnumerator DebugGachaticketAddJob()
		{
			bool isEnd = false;
			int callcount = 0;
			int sucesscount = 0;
			WWWForm debugwww = new WWWForm();
			debugwww.AddField("command", "item");
			// The same form is reused for every request in the loop.
			debugwww.AddField("type", 3);
			debugwww.AddField("id", 15);
			// As a do-while, at least one request is sent even when debugaddMax is 0.
			do
			{
				isEnd = false;
				Apis.WebRequest<ErrorCode>("debug/command.json", debugwww, debugresult =>
				{
					if (debugresult != null && debugresult.status == 0)
					{
						sucesscount++;
					}
					isEnd = true;
					callcount++;
				}, true, true);
				// Waits for each response before sending the next, so requests run one at a time.
				yield return new WaitUntil(() => isEnd);
			} while (callcount < debugaddMax);

			// The item list and buttons reload only if every request succeeded; e.g. 3 calls with
			// 2 successes show dialog 112.
			if (sucesscount == debugaddMax)
			{
				GameSystem.GameManager.Instance.GetItemList(retcode =>
				{
					UpdateList(retcode2 =>
					{
						debugaddMax = 0;
						PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 111), () =>
						{
						});
						GameSystem.UI.Loading.EndLoading();
					});
				});
			}
			else
			{
				debugaddMax = 0;
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Shop, Texts.Family.Dialog, 112), () =>
				{
				});
				GameSystem.UI.Loading.EndLoading();
			}
			yield return null;
		}

		/// <summary>
		/// Runs after the hide finishes and hands navigation back to the opening page.
		/// </summary>
		protected override void HideComplete()
		{
			m_Shop.GotoBack();
		}

		public void OnCloseClicked()
		{
			this.Hide();
		}

		public void OnButtonClicked(OptionItem item)
		{
			// Items with no target do nothing.
			if (string.IsNullOrEmpty(item.m_TransitionNameOrUrl)) return;

			// A web view opens the Android URL field; otherwise the value names the next page.
			if (item.m_OpenWebView)
			{
				string url = item.m_TransitionNameOrUrl;
				if (item.m_OpenWebViewZend)
				{
					url = item.m_TransitionNameOrUrlAndroid;
				}
				else
				{
					url = item.m_TransitionNameOrUrlAndroid;
				}
				GameSystem.Web.WebManager.instance.Show(url);
			}
			else {
				this.GotoNext(item.m_TransitionNameOrUrl);
			}
		}
	}
}
