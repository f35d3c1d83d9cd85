/*
 * Email registration step in the tutorial that passes the avatar and furniture code strings from
 * the previous scene on to the next and fills its labels from localized texts. Skipping moves on
 * at once. A successful post stores the email in the user data and moves on after the OK dialog,
 * while an empty field or a failed post shows an error dialog and stays.
 */
using UnityEngine;

using UnityEngine.UI;
using GameSystem;
using GameSystem.UI;
using Game.Avatar;

namespace Game
{
	public class TutorialEntryMail : SceneBehaviour
	{
		[SerializeField]
		Text m_Comment;

		[SerializeField]
		InputField m_Field;

		[SerializeField]
		Text m_Regist;

		[SerializeField]
		Text m_Cancel;

		string m_AvatarServerCode;
		string m_FurnitureServerCode;

		void Awake()
		{
			base.Awake();

			// Data disk save
			if (DontDestroyClass.ParamTable(this).ContainsKey("AVATAR_CODE_DATA"))
			{
				// Read only when present; otherwise the field stays null and NextScene writes null
				// back under this key.
				m_AvatarServerCode = DontDestroyClass.ParamTable<string>(this, "AVATAR_CODE_DATA");
			}
			if (DontDestroyClass.ParamTable(this).ContainsKey("FUNITURE_CODE_DATA"))
			{
				m_FurnitureServerCode = DontDestroyClass.ParamTable<string>(this, "FUNITURE_CODE_DATA");
			}
		}

		void Start()
		{
			m_Comment.text = Texts.get(Texts.Category.Title, Texts.Family.Etc, (int)Texts.Etc.TutorialEntryMail_Comment);
			m_Regist.text = Texts.get(Texts.Category.Title, Texts.Family.Etc, (int)Texts.Etc.TutorialEntryMail_Regist_Title);
			m_Cancel.text = Texts.get(Texts.Category.Title, Texts.Family.Etc, (int)Texts.Etc.TutorialEntryMail_Regist_Cancel);


		}

		public void OnRegistSkip()
		{
			// Next scene change
			NextScene();
		}

		private void NextScene()
		{
			// Stores both codes again so the next scene reads them under the same keys.
			DontDestroyClass.ParamTable(this, "AVATAR_CODE_DATA", m_AvatarServerCode);
			DontDestroyClass.ParamTable(this, "FUNITURE_CODE_DATA", m_FurnitureServerCode);
			GotoNext((int)TutorialEntryMailTransitionType.GoNext);
		}

		public void OnRegistClicked()
		{
			if (!string.IsNullOrEmpty(m_Field.text))
			{
				WWWForm wwwform = new WWWForm();
				wwwform.AddField("email", m_Field.text);

				// m_Field.text is read again in the callback, so the stored email is whatever the
				// field holds when the reply arrives.
				Network.Apis.WebRequest<ErrorCode>("user/setemail.json", wwwform,  (result) =>
				   {
					   if (result != null && result.status == 0)
					   {
						   UserData userData = GameManager.Instance.userData;
						   userData.userbase.email = m_Field.text;

						   // NextScene runs only after the player dismisses this dialog.
						   PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Title, Texts.Family.Etc, (int)Texts.Etc.TutorialEntryMail_Error0), () => {
										NextScene();
						   });

					   }
					   else
					   {
						   PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Title, Texts.Family.Etc, (int)Texts.Etc.TutorialEntryMail_Error1), null);
					   }
				   }, true);
			}
			else
			{
				PopupManager.Instance.OpenOKDialogBox(Texts.get(Texts.Category.Title, Texts.Family.Etc, (int)Texts.Etc.TutorialEntryMail_Error2), null);
			}
		}
	}
}
