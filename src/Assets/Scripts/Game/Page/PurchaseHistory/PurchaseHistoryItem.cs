/*
 * Fills one history row with the entry's date, a kind label with memo text below it, and its
 * amount from Item.coin.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.UI;
using GameSystem;
using Game.UI;
using Game.Asset;
using System;

namespace Game.Page
{
	public class PurchaseHistoryItem : ListContentItem<PurchaseHistory.PurchaseHistoryList.Item>
	{
		[SerializeField] private Text date;
		[SerializeField] private Text memo;
		[SerializeField] private Text value;
        

        public override void Setup(PurchaseHistory.PurchaseHistoryList.Item data)
		{
            if (data.m_AGMode == PurchaseHistory.AGMode.AGMode_Apollo)
            {
            }
            else if(data.m_AGMode == PurchaseHistory.AGMode.AGMode_GachaTicket)
            {
            }

			date.text = string.Format(data.date.ToString("MM.dd HH:mm"));
			memo.text = Texts.get(Texts.Category.Common, Texts.Family.Etc, 100 + data.kind) + "\n";
			// The memo is split on ':' and ','. One part shows the whole memo, two parts show the
			// second, and more parts show the second plus a count of the rest. For example,
			// "a:b,c,d" gives 4 parts, shows b and formats 2 into text 100.
			var param = data.memo.Split(new char[] { ':', ',' });
			if (param.Length == 1)
			{
				memo.text = memo.text + data.memo;
			}
			else if (param.Length == 2)
			{
				memo.text = memo.text + param[1];
			}
			else
			{
				int addnum = param.Length - 2;
				memo.text = memo.text + param[1] + string.Format(Texts.get(Texts.Category.Common, Texts.Family.Etc, 100), addnum);
			}
			value.text = data.coin.ToString();
		}
	}
}
