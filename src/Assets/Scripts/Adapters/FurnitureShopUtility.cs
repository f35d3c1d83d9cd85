/*
 * Declares an empty utility class that has only a parameterless constructor.
 */
using UnityEngine;

using GameSystem.Pattern;
using GameSystem;

using Master.FurnitureShop;


namespace Game.FurnitureShop {
	public class FurnitureShopUtility
	{
		public FurnitureShopUtility ()
		{
		}
	}

}//namespace Game
