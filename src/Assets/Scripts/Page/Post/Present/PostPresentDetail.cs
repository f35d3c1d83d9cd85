/*
 * Confirms and receives a single present chosen in PostPresent. Awake pulls the present and the
 * receive callback from the parameter table, Start fills in the message and icon, and Yes posts
 * presentbox/receive.json with the present id. On success the reward is applied locally by item
 * type, and the page waits for pending HTTP work. It then shows a confirmation and calls back so
 * PostPresent drops the present before this page hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameSystem;
using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;
using GameSystem.Web;
using Game.Avatar.Coorde;
using Game.Asset;
using Game.Room;
using Game.Network;

namespace Game.Page
{
	public class PostPresentDetail : PageBehaviour
	{
		public const string PRESENT_DATA = "PRESENT_DATA";
		public const string RECEIVE_CALLBACK = "RECEIVE_CALLBACK";

		[SerializeField]
		private
		RawImage m_Icon;

		[SerializeField]
		private
		Text m_Message;

		private
		PresentboxData.Present m_Data;

		private
		PostPresent.ReceiveDelegate m_Callback;

		void Awake()
		{
			base.Awake();
			m_Data = DontDestroyClass.ParamTable<PresentboxData.Present>(this, PRESENT_DATA);
			m_Callback = DontDestroyClass.ParamTable<PostPresent.ReceiveDelegate>(this, RECEIVE_CALLBACK);
		}

		void Start()
		{
			m_Message.text = string.Format("{0}\n{1}個\n\n受け取りますか？", m_Data.item_info.name, m_Data.count);
			Singleton<IconLoader>.Instance.LoadIcon(m_Icon, m_Data.item_type, m_Data.item_id, false);
		}

		public void OnNoClicked()
		{
			Hide();
		}

		public void OnYesClicked()
		{
			var form = new WWWForm();
			form.AddField("id", m_Data.id);

			Apis.WebRequest<PresentboxReceiveData>("presentbox/receive.json", form, result =>
				{
					if (result != null && result.status == 0)
					{
						// The outer status only says the request worked, while data.status says
						// whether the receive itself succeeded; a nonzero outer status does
						// nothing here.
						if (result.data.status != 0)
						{
							PopupManager.Instance.OpenOKDialogBox(
								"受け取りに失敗しました。\nまたあとで試してください。",
								Hide);
						}
						else
						{
							StartCoroutine(ReceiveCoroutine(result));
						}
					}
				}, true, true);
		}

		IEnumerator ReceiveCoroutine(PresentboxReceiveData result)
		{
			Loading.StartLoading();
			switch (m_Data.item_type)
			{
				case ItemType.Avatar:
					CoordeModel.Instance.AddInventory(new CommonData.BuyIDs[] {
							new CommonData.BuyIDs() {
								id = m_Data.id,
								item_id = m_Data.item_id
							} }, 5, string.Empty);
					break;

				case ItemType.Room :
					RoomServerDataModel.Instance.AddInventory (new CommonData.BuyIDs[]
						{
							new CommonData.BuyIDs() {
								id = m_Data.id,
								item_id = m_Data.item_id
							}
						}, 5, string.Empty);  // 受け取りました
					break;
				case ItemType.Coin:
					GameManager.Instance.AddCoin(m_Data.count, true);
					break;

				case ItemType.Consume:
					break;

				// Experience comes from the server's level info rather than from the count.
				case ItemType.Exp:
					GameManager.Instance.AddLevel(result.data.level_info);
					break;

				default:
					break;
			}

			// Waits for the inventory and coin calls started above to finish before the loading
			// display ends.
			yield return new WaitWhile(() =>
				{
					return HttpManager.Instance.isBusy;
				});
			
			Loading.EndLoading();

			PopupManager.Instance.OpenOKDialogBox(
				string.Format("{0} x {1}\n受け取りました。", m_Data.item_info.name, m_Data.count),
				GetItemHide);
		}

		void GetItemHide()
		{
			// Runs before Hide so PostPresent removes the present from its list and rows.
			m_Callback.Invoke(m_Data);
			Hide();
		}
	}
}
