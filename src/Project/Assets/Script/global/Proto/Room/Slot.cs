/*
 * Room slot as received from the server. Init parses the furniture_code JSON string into
 * furniture_code_data and drops the string. petData reads the parsed data, so Init must run first.
 */
using System;
using UnityEngine;
using Proto.Interface;

namespace Proto.Room
{
	[Serializable]
	public class Slot : SlotInterface
	{
		public int id;
		public int room_id;
		public int slot_id;
		public string name;
		public string coord_url;
		public string furniture_code;

		public FurnitureCode furniture_code_data;

		public string GetName() { return name; }
		public string GetUrl() { return coord_url; }

		public FurnitureCodeItem petData
		{
			get{ return furniture_code_data.petData;}
		}

		public void Init()
		{
			furniture_code_data = JsonUtility.FromJson<FurnitureCode>(furniture_code);
			furniture_code = null;
		}
	}
}
