/*
 * Builds simple dialogs at runtime as children of this singleton. Each dialog is an object with an
 * optional title, a message text and one button for each choice. Clicking any button destroys the
 * whole dialog before running that button's callback, so every choice closes the dialog, and a
 * null callback only closes it.
 */
using System;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.UI;

namespace GameSystem.UI
{
	using Text = UnityEngine.UI.Text;

	/// <summary>
	/// ダイアログの表示.
	/// </summary>
	public class PopupManager : SingletonMonoBehaviour<PopupManager>
	{
		const string DIALOG_NAME = "DialogBox";

		/// <summary>
		/// OKだけのダイアログ.
		/// </summary>
		public void OpenOKDialogBox(string message, Action onOK = null)
		{
			var dialog = CreateDialog(null, message);
			AddButton(dialog, "OK", onOK);
		}

		/// <summary>
		/// はい・いいえのダイアログ.
		/// </summary>
		public void OpenYesNoDialogBox(string message, Action onYes, Action onNo = null)
		{
			var dialog = CreateDialog(null, message);
			AddButton(dialog, "Yes", onYes);
			AddButton(dialog, "No", onNo);
		}

		/// <summary>
		/// タイトルとボタン名のあるダイアログ.
		/// </summary>
		public void OpenDialogBox(string title, string message, string buttonText, Action onClick)
		{
			var dialog = CreateDialog(title, message);
			// The button is first labelled with its object name, "Button", and that label is then
			// replaced with buttonText.
			AddButton(dialog, "Button", onClick).GetComponentInChildren<Text>().text = buttonText;
		}

		GameObject CreateDialog(string title, string message)
		{
			var dialog = new GameObject(DIALOG_NAME, typeof(RectTransform));
			// With false, the dialog keeps its local layout values under the manager.
			dialog.transform.SetParent(transform, false);
			if (title != null)
			{
				AddText(dialog, "Title", title);
			}
			AddText(dialog, "Message", message);
			return dialog;
		}

		static Text AddText(GameObject parent, string name, string text)
		{
			var obj = new GameObject(name, typeof(Text));
			obj.transform.SetParent(parent.transform, false);
			var label = obj.GetComponent<Text>();
			label.text = text;
			return label;
		}

		static Button AddButton(GameObject dialog, string name, Action onClick)
		{
			var obj = new GameObject(name, typeof(Button));
			obj.transform.SetParent(dialog.transform, false);
			// The label text is the object name, so the buttons read OK, Yes or No.
			AddText(obj, "Text", name);
			var button = obj.GetComponent<Button>();
			button.onClick.AddListener(() =>
			{
				// Destroy takes effect at the end of the frame, so the callback below still runs
				// and may open another dialog.
				Destroy(dialog);
				if (onClick != null)
				{
					onClick();
				}
			});
			return button;
		}
	}
}
