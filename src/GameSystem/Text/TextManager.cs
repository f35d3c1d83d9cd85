/*
 * Loads all UI text at Awake from the JSON resource into a dictionary keyed by category, family
 * and id, and serves lookups from it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GameSystem.Pattern;
using UnityEngine;

namespace GameSystem.Text
{
	/// <summary>
	/// テキストデータの管理.
	/// "Text/TextData" (Resources) から読む.
	/// </summary>
	public class TextManager : SingletonMonoBehaviour<TextManager>
	{
		[Serializable]
		class TextData
		{
			public TextRow[] texts;
		}

		[Serializable]
		class TextRow
		{
			public int category;
			public int family;
			public int id;
			public string text;
		}

		const string TEXT_DATA = "Text/TextData";

		/// <summary>
		/// 文字列の組み立てに使い回すビルダー.
		/// </summary>
		public static readonly StringBuilder builder = new StringBuilder();

		Dictionary<string, string> m_Texts;

		protected override void Awake()
		{
			base.Awake();
			m_Texts = new Dictionary<string, string>();
			var asset = Resources.Load<TextAsset>(TEXT_DATA);
			// Without the resource the dictionary stays empty, so every GetText returns an empty
			// string and logs a warning.
			if (asset == null)
			{
				Debug.LogError("TextManager: no " + TEXT_DATA);
				return;
			}
			foreach (var row in JsonUtility.FromJson<TextData>(asset.text).texts)
			{
				// A later row with the same key overwrites an earlier one.
				m_Texts[Key(row.category, row.family, row.id)] = row.text;
			}
		}

		static string Key(int category, int family, int id)
		{
			// Joined with slashes, so (1, 2, 30) becomes "1/2/30" and cannot collide with (1, 23,
			// 0).
			return category + "/" + family + "/" + id;
		}

		public bool ExistsText(int category, int family, int id)
		{
			return m_Texts.ContainsKey(Key(category, family, id));
		}

		public string GetText(int category, int family, int id)
		{
			string text;
			if (m_Texts.TryGetValue(Key(category, family, id), out text))
			{
				return text;
			}
			Debug.LogWarning("TextManager: no text " + Key(category, family, id));
			return string.Empty;
		}
	}
}
