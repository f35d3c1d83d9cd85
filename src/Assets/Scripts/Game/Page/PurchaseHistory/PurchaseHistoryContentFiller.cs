/*
 * Binds the generic list filler to history rows and Item data, and adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.UI;
using Game.UI;

namespace Game.Page
{
	public class PurchaseHistoryContentFiller : ListContentFiller<PurchaseHistoryItem, PurchaseHistory.PurchaseHistoryList.Item>
	{
		protected override void Awake()
		{
			base.Awake();
		}
	}
}
