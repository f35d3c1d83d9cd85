/*
 * Extension methods on any Component: one collects every descendant GameObject below it, the other
 * casts its transform to RectTransform.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Componentの拡張メソッド
/// </summary>
public static class ComponentsExtensions
{
	/// <summary>
	/// 子を再帰的にすべて取得する。
	/// </summary>
	public static GameObject[] GetChildren(this Component self, bool includeInactive = false)
	{
		return
			self.GetComponentsInChildren<Transform>(includeInactive)
				.Where(c => c != self.transform)
				.Select(c => c.gameObject)
				.ToArray();
	}

	/// <summary>
	/// RectTransformを取得する。
	/// </summary>
	public static RectTransform rectTransform(this Component self)
	{
		// Gives null when the transform is a plain Transform rather than a RectTransform.
		return self.transform as RectTransform;
	}
}
