using UnityEngine;

/// <summary>
/// ListScrollRectにアイテムを渡す.
/// </summary>
public interface IContentFiller
{
	/// <summary>
	/// indexのアイテムのオブジェクト (objは再利用するもの、なければnull).
	/// </summary>
	/// <param name="index">番号</param>
	/// <param name="itemType">種類</param>
	/// <param name="obj">再利用するオブジェクト、またはnull</param>
	GameObject GetListItem(int index, int itemType, GameObject obj);

	/// <summary>アイテム数</summary>
	int GetItemCount();

	/// <summary>アイテムの種類</summary>
	int GetItemType(int index);
}
