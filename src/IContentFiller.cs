using UnityEngine;

/// <summary>
/// Gives a ListScrollRect its items: how many, of which type, and each item's object.
/// </summary>
public interface IContentFiller
{
	/// <summary>
	/// The object of the item at index: obj is the item shown there before (of the same type) to be filled again, or null to make a new one.
	/// </summary>
	/// <param name="index">Item index</param>
	/// <param name="itemType">Item type from GetItemType</param>
	/// <param name="obj">Reused object, or null</param>
	GameObject GetListItem(int index, int itemType, GameObject obj);

	/// <summary>Number of items</summary>
	int GetItemCount();

	/// <summary>Type of the item at index</summary>
	int GetItemType(int index);
}
