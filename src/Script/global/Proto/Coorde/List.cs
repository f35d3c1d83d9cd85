/*
 * Response for the coordinate favourites list. WearFavorite adapts a saved slot to the item
 * selection view: its text comes from the slot name and its icon is fetched from the slot URL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Proto.Interface;
using GameSystem.UI;
using GameSystem.Pattern;
using GameSystem.NetWork;

namespace Proto.Coorde
{
	[Serializable]
	public class List : ErrorCode
	{
		[Serializable]
		public class WearFavorite : ItemSelectionViewItem.IItem
		{
			public SlotInterface baseSlot;
			public Texture2D icon;
			public bool m_addmode;
			bool m_status;
			bool m_select;
			public bool m_loading;
			public Texture2D GetIcon() { return icon; }
			public string GetText()
			{ 
				// Without a base slot, the label is an empty string.
				if(baseSlot != null)
				{
					return baseSlot.GetName();
				}
				return string.Empty;
			}
			public bool IsEnable { get { return m_status; } }
			public bool IsSelected { get{ return m_select; } }
			public int ColorIndex { get; set; }
			public bool LoadRequestFlag
			{
				get;
				set;
			}

			public void GetImage()
			{
				// m_loading stops a second call from starting another download until the callback
				// stores the texture and clears the flag.
				if(m_loading == false)
				{
					m_loading = true;
					IconDownloader.Instance.CacheOrDownload(baseSlot.GetUrl(), (texture)=>
					{
						icon = texture;
						m_loading = false;
					});
				}
			}

			public string GetInfo()
			{
				return null;
			}
		}
	}
}
