/*
 * Fills the title and body texts of an error screen from the "WebError" value saved in
 * PlayerPrefs: -101 shows a saved title and body, with texts 501 and 500 as fallbacks, and any
 * other value shows the number itself with text 500 as the body.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSystem.Asset;
using GameSystem.Text;

namespace Game
{
		/// <summary>wwwエラー時にタイトル画面#2回線切り替えしない場合にでるやつ</summary>
	public class LockError : MonoBehaviour
	{
		/// <summary>タイトルメッセージ</summary>
		[SerializeField]
		private Text m_Title;

		/// <summary>本文メッセージ</summary>
		[SerializeField]
		private Text m_Body;

		/// <summary>エラーデータ設定パラメータクラス</summary>
		[System.Serializable]
		public class ErrorDataParam
		{
			/// <summary>HTTPステータスコード</summary>
			[SerializeField]
			public int	m_ErrorCode;
			/// <summary>エラータイトルメッセージID疑惑</summary>
			[SerializeField]
			public int	m_ErrorTitleNo;
			/// <summary>エラー本文メッセージID</summary>
			[SerializeField]
			public int	m_ErrorBodyNo;
		}		
		
		private void Start ()
		{
			// Reads 0 when nothing was saved, which takes the else branch and puts 0 in the title.
			int		_webError			= UnityEngine.PlayerPrefs.GetInt("WebError", 0);

			// 500エラー
			if (_webError == -101)
			{
				string _text00500 	= Texts.get (Texts.Category.Error, Texts.Family.UI, 500);
				string _text00501 	= Texts.get (Texts.Category.Error, Texts.Family.UI, 501);

				m_Title.text		= UnityEngine.PlayerPrefs.GetString ("WebErrorTitle", _text00501);
				m_Body.text			= UnityEngine.PlayerPrefs.GetString ("WebError", _text00500);
			}
			else
			{
				m_Title.text = "呼ばれたエラー番号" + _webError.ToString();
				m_Body.text = Texts.get (Texts.Category.Error, Texts.Family.UI, 500);
			}
		}
	}
}
