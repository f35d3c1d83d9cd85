/*
 * Extension methods on GameObject: one lists all descendants except the object itself, the other
 * finds a descendant by name.
 */
using System.Linq;
using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// 子を再帰的にすべて取得する。
	/// </summary>
	public static GameObject[] GetChildren(this GameObject self, bool includeInactive = false)
	{
		return
			self.GetComponentsInChildren<Transform>(includeInactive)
				.Where(c => c != self.transform)
				.Select(c => c.gameObject)
				.ToArray();
	}

	/// <summary>
	/// 名称で子Objectを取得する.
	/// </summary>
	/// <param name="self">検索対象のオブジェクト</param>
	/// <param name="name">名前</param>
	public static GameObject GetChild(this GameObject self, string name)
	{
		// Only active descendants are searched, because GetChildren runs with its default. Returns
		// the first match in GetComponentsInChildren order, or null.
		var children = self.GetChildren();
		foreach(var c in children)
		{
			if(c.name == name)
			{
				return c;
			}
		}
		return null;
	}
}
