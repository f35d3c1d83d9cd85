/*
 * Room list response. Each Room parses its slots after deserialization, and the codeList,
 * codeBaseList and petData accessors read only the first slot.
 */
using System;
using UnityEngine;

namespace Proto.Room
{
	[Serializable]
	public class RoomListData : ErrorCode
	{
		public Data data;

		[Serializable]
		public class Room : ISerializationCallbackReceiver
		{
			public int id;
			public int user_id;
			public int no;
			public int slot_id;
			public Slot[] slot;
			public string modify_date;

			public FurnitureCodeItem[] codeList
			{
				get
				{
					// An empty slot array gives null, and so does a first slot whose furniture
					// data is missing.
					if (slot.Length == 0)
					{	
						return null;
					}
					var s = slot[0];
					if (s.furniture_code_data == null)
					{
						return null;
					}
					return s.furniture_code_data.furniture_code;
				}
			}

			public FurnitureCode codeBaseList
			{
				get
				{
					if (slot.Length == 0)
					{
						return null;
					}
					var s = slot[0];
					return s.furniture_code_data;
				}
			}

			public FurnitureCodeItem petData
			{
				get
				{
					if (slot.Length == 0)
					{
						return null;
					}
					var s = slot[0];
					if (s.furniture_code_data == null)
					{
						return null;
					}
					return s.furniture_code_data.petData;
				}
			}

			/// <summary>
			/// Calls Init on every slot, so each furniture_code string becomes furniture_code_data
			/// before any accessor reads it.
			/// </summary>
			public void OnAfterDeserialize()
			{
				foreach(var s in slot)
				{
					s.Init();
				}
			}

			public void OnBeforeSerialize() { }
		}

		[Serializable]
		public struct Data
		{
			public Room[] list;
		}
	}
}
