/*
 * Runs the screen where the player teaches the avatar a word and hears it spoken back. Awake
 * fetches an existing line (GetTalk), or in the early tutorial goes straight to the input step.
 * From there SetMode moves through TalkMode: the typed word, then a main category and maybe a sub
 * category listed by TalkTeachCategoryList, then a confirm dialog and a registration request.
 * RegistTalkEnd spends a word ticket and requests the avatar's line for the new word. BalloonEnd
 * then shows the OK button, and OK leads to Complete and back to input. m_Mode is shared by
 * SetMode, BalloonEnd and the Yes/No handlers, which step relative to it.
 */
using System.Collections;
using System.Linq;
using GameSystem;
using GameSystem.Pattern;
using UnityEngine;
using UnityEngine.UI;
using GameSystem.UI;
using Game.Avatar;
using Game.Avatar.Coorde;
using Game.Network;
using HedgehogTeam.EasyTouch;
using Master.Talk;
using static Master.Talk.Main;

namespace Game
{
	public class TalkTeach : MonoBehaviour
	{
		/// <summary>
		/// DisplayUI uses the LARGE pair when isLarge is true and the SMALL pair otherwise. The
		/// small form shifts the avatar 15 units left and halves its scale, which happens while the
		/// category list is open.
		/// </summary>
		private readonly Vector2 LARGE_POS = new Vector2(0, -100);
		private readonly Vector2 LARGE_SCALE = new Vector2(1, 1);

		private readonly Vector2 SMALL_POS = new Vector2(-15, -100);
		private readonly Vector2 SMALL_SCALE = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// OnWordChange cuts the input text to at most this many characters.
		/// </summary>
		private readonly int WORD_LENGTH = 12;

		[SerializeField] private Common.UI.Balloon	m_Balloon;
		[SerializeField] private InputField			m_InputUI;
		[SerializeField] private Button				m_TeachButton;
		[SerializeField] private Button				m_OKButton;
		[SerializeField] private TalkTeachCategoryList	m_CategoryList;
		[SerializeField] private Text					m_CategoryText;

		/// <summary>
		/// The current step. BalloonEnd branches on it, and OnClickedYes and OnClickedNo add or
		/// subtract one from it, so the enum order matters.
		/// </summary>
		private TalkMode	m_Mode;

		/// <summary>
		/// These fields fill in across steps: the word in OnClickedTeach, the category and sub
		/// category in OnSelectedCategory. Send posts the word and sub category id, and the names
		/// appear in dialog texts.
		/// </summary>
		private string	m_Word;
		private int		m_CategoryId;
		private string	m_CategoryName;
		private int		m_SubCategoryId;
		private string	m_SubCategoryName;

		private Talk	m_Talk;
		private Avatar.Avatar	m_Avatar;

		/// <summary>
		/// Handle of the tap-polling coroutine started by BalloonStart; BalloonEnd stops it.
		/// </summary>
		private Coroutine	m_BalloonTap;
		/// <summary>
		/// Only the GetTalk request is kept here, so OnDestroy can cancel it. The callback clears
		/// it when the request finishes.
		/// </summary>
		private Coroutine	m_Web;

		private void Awake()
		{
			m_Word = string.Empty;
			m_CategoryId = 0;
			m_CategoryName = string.Empty;
			m_SubCategoryId = 0;
			m_SubCategoryName = string.Empty;

			m_Talk = this.ParamTable<Talk>("TALK");
			m_Avatar = this.ParamTable<Avatar.Avatar>("AVATAR");

			var navi = this.ParamTable<Game.UI.NavigationBar>("NAVIBAR");
			navi.NewSetTitle(Texts.get(Texts.Category.SceneTitle, Texts.Family.Scene, 12), 12);

			m_Balloon.SetAvatar( m_Avatar );
			// While the tutorial flag is below TalkStart, it is raised and the GetTalk fetch is
			// skipped, so the player starts at word input.
			if (TutorialNavi2.isInstance && TutorialNaviManager.Instance.Flag < TutorialFlag.TalkStart)
			{
				TutorialNaviManager.Instance.Flag = TutorialFlag.TalkStart;
				this.SetMode(TalkMode.Teach);
			}
			else
			{
				this.SetMode(TalkMode.GetTalk);
			}
		}

		private void OnDestroy()
		{
			Apis.CancelRequest(m_Web);
		}

		private void SetMode(TalkMode mode)
		{
			TalkCategoryMasterData	categoryData = Singleton<TalkCategoryMasterData>.Instance;

			m_Mode = mode;
			switch (m_Mode)
			{
			// 喋る
			case TalkMode.GetTalk:
				// Asks the server for a line for the avatar's current body id.
				var coordeModel = Singleton<CoordeModel>.Instance;
				WWWForm	form = new WWWForm();
				form.AddField( "body_id", coordeModel.GetNowBodyList.body_id );
				m_Web = Apis.WebRequest<GetTalkData>( "talk/gettalk.json", form,
				result => {
					m_Web = null;
					// The line is shown only when the result is non-null, status is 0 and data is
					// present. Any other outcome falls through to the Teach step.
					if( result != null && result.status == 0 && result.data != null )
					{
						this.BalloonStart( result.data.talk );
						return;
					}

					this.SetMode(TalkMode.Teach);
				},
				true, false );
				this.DisplayUI(false, false, false, false, true);
				// Touch stays locked while the request is pending. Teach unlocks it.
				m_Talk.touchLock = true;
				break;

			// 教える
			case TalkMode.Teach:
				m_InputUI.text = string.Empty;
				this.DisplayUI(false, true, false, false, true);
				m_Talk.touchLock = false;
				break;

			// カテゴリ(親)
			case TalkMode.MainCat:
				// Only Normal-type main categories are listed, ordered by sort_num and keyed by
				// category_id.
				var	mainCategories = from c in categoryData.main where c.talk_type == Master.Talk.Type.Normal orderby c.sort_num select c;
				var	mainDic = new System.Collections.Generic.Dictionary<int, string>();
				foreach( var category in mainCategories )
				{
					// Dictionary.Add throws on a repeated key, so category ids must be unique in
					// the master data.
					mainDic.Add(category.category_id, category.name);
				}
				m_CategoryList.Initialize( this, mainDic );
				// Dialog text 0 is formatted with the word; the SubCat step's text 1 also gets the
				// main category name.
				m_CategoryText.text = string.Format( Texts.get( Texts.Category.Talk, Texts.Family.Dialog, 0 ), m_Word );
				this.DisplayUI(false, false, false, true, false);
				break;

			// カテゴリ(子)
			case TalkMode.SubCat:
				// Sub categories are filtered to the main category chosen in OnSelectedCategory.
				var	subCategories = from c in categoryData.sub where c.category_id == m_CategoryId orderby c.sort_num select c;
				var	subDic = new System.Collections.Generic.Dictionary<int, string>();
				foreach( var category in subCategories )
				{
					subDic.Add(category.sub_category_id, category.name);
				}
				m_CategoryList.Initialize( this, subDic );
				m_CategoryText.text = string.Format( Texts.get( Texts.Category.Talk, Texts.Family.Dialog, 1 ), m_Word, m_CategoryName );
				this.DisplayUI(false, false, false, true, false);
				break;

			// 送信
			case TalkMode.Send:
				// Registers the word for the current body under the chosen sub category.
				// RegistTalkEnd handles the reply, and m_Mode stays Send so BalloonEnd can show
				// the OK button afterwards.
				var	model = Singleton<CoordeModel>.Instance;
				WWWForm	registForm = new WWWForm();
				registForm.AddField( "sub_category_id", m_SubCategoryId );
				registForm.AddField( "body_id", model.GetNowBodyList.body_id );
				registForm.AddField( "word", m_Word );
				// Before the tutorial reaches the Talk flag, the tutorial endpoint is used instead
				// of the normal one.
				if (TutorialNavi2.isInstance && TutorialNaviManager.Instance.Flag < TutorialFlag.Talk)
				{
					Apis.WebRequest<RegistTalkData>( "talk/tutorialregisttalk.json", registForm, this.RegistTalkEnd, true, true );
				}
				else
				{
					Apis.WebRequest<RegistTalkData>( "talk/registtalk.json", registForm, this.RegistTalkEnd, true, true );
				}
				this.DisplayUI(false, false, false, false, true);
				m_Talk.touchLock = true;
				break;

			// 教え終了
			case TalkMode.Complete:
				// Completion switches straight back to Teach, so the input is cleared for the next
				// word. In the tutorial it also saves the Talk flag.
				this.SetMode(TalkMode.Teach);
				if (TutorialNavi2.isInstance && TutorialNaviManager.Instance.Flag < TutorialFlag.Talk)
				{
					TutorialNaviManager.Instance.SaveFlag(TutorialFlag.Talk, () => {});
				}
				break;
			}
		}

		/// <param name="balloon">バルーン系の表示フラグ</param>
		/// <param name="isLarge">アバターの表示サイズ</param>
		private void DisplayUI(bool balloon, bool teach, bool ok, bool category, bool isLarge)
		{
			m_Balloon.gameObject.SetActive(balloon);
			m_InputUI.gameObject.SetActive(teach);
			m_TeachButton.gameObject.SetActive(teach);
			m_OKButton.gameObject.SetActive(ok);
			m_CategoryList.gameObject.SetActive(category);

			// The avatar is small only while the category list is open; every other call here
			// passes true.
			if( isLarge )
			{
				m_Avatar.transform.localPosition = LARGE_POS;
				m_Avatar.transform.localScale = LARGE_SCALE;
			}
			else
			{
				m_Avatar.transform.localPosition = SMALL_POS;
				m_Avatar.transform.localScale = SMALL_SCALE;
			}
		}

		/// <summary>台詞タップ</summary>
		private IEnumerator BalloonTap()
		{
			// Polls EasyTouch every frame and forwards each simple tap to the balloon. It loops
			// until BalloonEnd stops it.
			while( true )
			{
				Gesture current = EasyTouch.current;
				if( current != null )
				{
					if( current.type == EasyTouch.EvtType.On_SimpleTap )
					{
						m_Balloon.OnTap();
					}
				}
				yield return null;
			}
		}

		/// <summary>
		/// 台詞開始
		/// </summary>
		private void BalloonStart(string sentence)
		{
			this.BalloonStart(new[]{ sentence });
		}

		/// <summary>
		/// 台詞開始
		/// </summary>
		private void BalloonStart(string[] sentences)
		{
			this.DisplayUI(true, false, false, false, true);
			m_Balloon.Execute( sentences, 0.1f, this.BalloonEnd );
			// Each BalloonStart starts a new polling coroutine, which is stopped when the balloon
			// reports its end.
			m_BalloonTap = StartCoroutine( this.BalloonTap() );
		}

		/// <summary>台詞終了</summary>
		private void BalloonEnd()
		{
			// After a fetched line the screen moves to input. After a registration reply the
			// balloon stays up with the OK button, whose OnClickedYes moves Send to Complete.
			switch( m_Mode )
			{
			case TalkMode.GetTalk:
				this.SetMode(TalkMode.Teach);
				break;
			case TalkMode.Send:
				this.DisplayUI(true, false, true, false, true);
				break;
			}
			StopCoroutine( m_BalloonTap );
		}

		public void OnClickedTeach()
		{
			// Empty input, and input for which IsNullorSpace is true, are ignored.
			if( string.IsNullOrEmpty(m_InputUI.text) ) return;
			if( m_InputUI.text.IsNullorSpace() ) return;

			var	manager = GameManager.Instance;
			// With no word tickets left, a yes/no dialog is shown whose yes goes to the ShopItem
			// page. The ticket itself is only taken in RegistTalkEnd after the server accepts the
			// word.
			if( manager.wordTicketCount <= 0 )
			{
				PopupManager.Instance.OpenYesNoDialogBox(
					Texts.get(Texts.Category.Talk, Texts.Family.Dialog, 5),
					() => { m_Talk.GotoNext("ShopItem", false); },
					() => {} );
				return;
			}

			m_Word = m_InputUI.text;
			this.SetMode(TalkMode.MainCat);
		}

		/// <summary>
		/// カテゴリがタップされた
		/// </summary>
		/// <param name="categoryId">Category identifier.</param>
		public void OnSelectedCategory(int categoryId, string categoryName)
		{
			switch( m_Mode )
			{
			case TalkMode.MainCat:
				m_CategoryId = categoryId;
				m_CategoryName = categoryName;

				var						masterData = Singleton<TalkCategoryMasterData>.Instance;
				// First throws if the id is not among the main categories, so it must come from
				// the list built in the MainCat step.
				Master.Talk.Main.Category	category = masterData.main.First( c => c.category_id == m_CategoryId );
				var						subCategories = masterData.sub.Where( c => c.category_id == m_CategoryId );

				// When the main category is marked single, or has at most one sub category, the
				// first sub category is taken and the SubCat step is skipped. The confirm dialog
				// then shows the main category name.
				if( category.single_flag != 0 || subCategories.Count() <= 1 )
				{
					Master.Talk.Sub.Category	sub = subCategories.ToArray()[0];
					m_SubCategoryId = sub.sub_category_id;
					m_SubCategoryName = sub.name;

					this.CategoryConfirm(m_CategoryName);
					return;
				}

				this.SetMode(TalkMode.SubCat);
				break;

			case TalkMode.SubCat:
				m_SubCategoryId = categoryId;
				m_SubCategoryName = categoryName;

				this.CategoryConfirm( m_SubCategoryName );
				break;
			}
		}

		/// <summary>
		/// カテゴリ選択の確認
		/// </summary>
		private void CategoryConfirm(string categoryName)
		{
			PopupManager.Instance.OpenYesNoDialogBox(
				string.Format( Texts.get( Texts.Category.Talk, Texts.Family.Dialog, 2 ), categoryName ),
				() => { this.SetMode(TalkMode.Send); },
				() => {}
			);
		}

		/// <summary>YES</summary>
		public void OnClickedYes()
		{
			// Moves one step forward in enum order; from Send, for example, it goes to Complete.
			this.SetMode(m_Mode + 1);
		}

		/// <summary>NO</summary>
		public void OnClickedNo()
		{
			// Moves one step back in enum order; from MainCat, for example, it returns to Teach
			// and clears the input.
			this.SetMode(m_Mode - 1);
		}

		/// <summary>入力可能ワード数制限</summary>
		public void OnWordChange()
		{
			// 入力オーバー
			if( m_InputUI.text.Length > WORD_LENGTH )
			{
				// Example: a 15-character entry is cut to its first 12 characters.
				m_InputUI.text = m_InputUI.text.Substring( 0, WORD_LENGTH );
			}
		}

		/// <summary>
		/// 登録した結果がサーバから帰ってきた
		/// </summary>
		/// <param name="getData">Get data.</param>
		private void RegistTalkEnd(RegistTalkData getData)
		{
			var	manager = GameManager.Instance;

			// A null reply ends the handler with no UI change.
			if (getData == null)
			{
				return;
			}

			if( getData.status == 0 )
			{
				// On success one word ticket is removed and the returned level info is applied.
				manager.AddItem( ItemId.WordTicket, -1 );

				//レベル
				GameManager.Instance.AddLevel(getData.data.level_info);

				// Requests the line for the newly registered word_id. If that fails, dialog text 3
				// formatted with the word is shown instead.
				System.Action requestTalk = () => {
					// 喋りを要求する
					var	model = Singleton<CoordeModel>.Instance;
					WWWForm	form = new WWWForm();
					form.AddField( "body_id", model.BodyId );
					form.AddField( "word_id", getData.data.word_id );
					Apis.WebRequest<GetTalkData>( "talk/gettalkid.json", form,
						result =>
						{
							if( result != null && result.status == 0 )
							{
								this.BalloonStart( result.data.talk );
							}
							else
							{
								this.BalloonStart( string.Format( Texts.get( Texts.Category.Talk, Texts.Family.Dialog, 3 ), m_Word ) );
							}
						},
						true, true
					);
				};

				// Before the TalkRegist flag, the returned tutorial quest is saved and the talk is
				// requested only after the flag save completes.
				if (TutorialNavi2.isInstance && TutorialNaviManager.Instance.Flag < TutorialFlag.TalkRegist)
				{
					GameManager.Instance.saveData.tutorial_quest = getData.data.tutorial_quest;
					GameManager.Instance.WriteSaveData(false);
					TutorialNaviManager.Instance.SaveFlag(TutorialFlag.TalkRegist, requestTalk);
				}
				else
				{
					requestTalk();
				}
			}
			else if (getData.status == -401)
			{
				// Status -401 gets its own message (dialog text 6); any other non-zero status
				// shows dialog text 4.
				var Message = string.Format(Texts.get(Texts.Category.Talk, Texts.Family.Dialog, 6));
				this.BalloonStart(Message);
			}
			else
			{
				this.BalloonStart(Texts.get(Texts.Category.Talk, Texts.Family.Dialog, 4));
			}
		}

		////////////////////////////////////////////////////////////////
		/// JSON
		////////////////////////////////////////////////////////////////

		[System.Serializable]
		private class GetTalkData : ErrorCode
		{
			public Data data;
			[System.Serializable]
			public class Data
			{
				public string talk;
			}
		}

		/// <summary>
		/// The value order defines the flow used by OnClickedYes and OnClickedNo.
		/// </summary>
		private enum TalkMode
		{
			GetTalk,
			Teach,
			MainCat,
			SubCat,
			Send,
			Complete,
		}
	}
}
