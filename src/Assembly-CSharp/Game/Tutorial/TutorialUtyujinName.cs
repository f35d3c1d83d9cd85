/*
 * Runs the naming step of the tutorial: it reads the avatar code array and furniture code left in
 * the shared parameter table, builds the avatar from them, shows a prompt balloon and then the
 * name field. Submitting sends the name with the current body ID; on success it shows a second
 * balloon, writes the avatar code string and furniture code back to the table and moves to the
 * next scene.
 */
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;
using GameSystem.IO;
using GameSystem.Text;
using Game.Common.UI;
using Game.Avatar;
using Game.Avatar.Coorde;
using Game.App;
using Game.Network;

namespace Game
{
	/// <summary>
	/// チュートリアルのネーミング処理
	/// </summary>
	public class TutorialUtyujinName : SceneBehaviour
	{
#region UnityEditor
		/// <summary>
		/// 吹き出し処理のメソッドを使用。
		/// ユーザに対して「名前を入力して下さい」が出る表示ボード
		/// </summary>
		[SerializeField]
		private Balloon m_Balloon = null;

		/// <summary>
		/// ユーザが名前入力デキルフィールド
		/// </summary>
		[SerializeField]
		private InputField m_NameField = null;
		[SerializeField]
		private Text m_StartButton = null;

		/// <summary>
		/// m_NameFieldに文字入れたらAvatarを作るクラス
		/// </summary>
		[SerializeField]
		private AvatarCoordinator m_Coordinator = null;
#endregion
		/// <summary>
		/// CreateSaveLoad.SerializeそのままObj内容がコレ群
		/// Coordをしてサーバーに送る内容と同じObj
		/// </summary>
		private Proto.User.AvatarCode[] m_AvatarCode;
		/// <summary>
		/// ServerCodeを保存しておくデータ
		/// </summary>
		private string m_AvatarServerCode;
		private string m_FurnitureServerCode;

		/// <summary>
		/// AvatarCode取得
		/// </summary>
		public const string AVATAR_CODE	= "AVATAR_CODE";

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			base.Awake();

			if(DontDestroyClass.ParamTable(this).ContainsKey(AVATAR_CODE))
			{
				m_AvatarCode = DontDestroyClass.ParamTable<Proto.User.AvatarCode[]>(this, AVATAR_CODE);
			}
			// 家具コードを取得
			if( DontDestroyClass.ParamTable( this ).ContainsKey( "FUNITURE_CODE_DATA" ) )
			{
				m_FurnitureServerCode = DontDestroyClass.ParamTable<string>( this, "FUNITURE_CODE_DATA" );
			}

			m_StartButton.text = Texts.get(Texts.Category.Tutorial, Texts.Family.UI, 4);
			m_NameField.gameObject.SetActive(false);
			m_Balloon.gameObject.SetActive(false);
		}

		IEnumerator Start()
		{
			// Avatar改修で作る側
			bool block = false;
			var model = CoordeModel.Instance;
			var coordeData = CoordeData.Create(m_AvatarCode);
			// Start waits until the coordinator reports the avatar attached before converting
			// codes or showing the prompt.
			m_Coordinator.AttachCoorde(coordeData, ()=>{ block = true; });
			
			yield return new WaitUntil( () => block );

			m_AvatarServerCode = ToAvatarCode(m_AvatarCode);
			// 送信をして完了したら進む
			block = false;
			m_Balloon.gameObject.SetActive(true);
			m_Balloon.Execute(new string[]{Texts.format(Texts.Category.Tutorial, Texts.Family.Character, 3, 8)}, 0.1f, ()=>{
				m_NameField.gameObject.SetActive(true);
				block = true;
			});

			yield return new WaitUntil( () => block );
		}

		/// <summary>
		/// Avaterの情報をサーバー送信形式に変換する処理
		/// </summary>
		public string ToAvatarCode(Proto.User.AvatarCode[] avatartcodelist)
		{
			// Uses the shared TextManager builder, cleared first; ToString copies the result, so
			// later reuse of the builder does not change the returned string.
			StringBuilder builder = TextManager.builder;
			builder.Length = 0;

			Dictionary<int, int> idMapping = new Dictionary<int, int>();
			foreach(var avatarData in avatartcodelist)
			{
				// Only the first entry for each id is written and later ones are skipped: (5, 12,
				// color 0), (7, 3, color 2), (5, 9, color 1) gives "5-12,7-3-2".
				if(!idMapping.ContainsKey(avatarData.id))
				{
					builder.AppendFormat("{0}-{1}", avatarData.id, avatarData.avatar_id);
					if(avatarData.color != 0)
					{
						builder.AppendFormat("-{0}", avatarData.color);
					}
					builder.Append(",");
					idMapping.Add(avatarData.id, avatarData.avatar_id);
				}
			}

			if(builder.Length > 0)
			{
				// Drops the trailing comma; an empty input appends nothing and returns an empty
				// string.
				--builder.Length;
				return builder.ToString();
			}

			return string.Empty;
		}

		/// <summary>
		/// 先に進むボタン
		/// </summary>
		public void OnNameClicked()
		{
			// Empty text and text the IsNullorSpace check flags are ignored, leaving the field
			// shown.
			if( string.IsNullOrEmpty( m_NameField.text ) || m_NameField.text.IsNullorSpace() )
			{
				return;
			}
			var coordemgr = CoordeModel.Instance;
			WWWForm wwwform = new WWWForm();
			wwwform.AddField( "name", m_NameField.text );
			wwwform.AddField( "body_id", coordemgr.BodyId );

			Apis.WebRequest<ErrorCode>( "body/setname.json" , wwwform ,
									( ErrorCode result ) => {
										GameSystem.GameManager gmgr = GameSystem.GameManager.Instance;
										// The alien name is set locally for any response,
										// including null; only a status of 0 continues to the
										// closing balloon and the scene change.
										gmgr.SetAlienName(m_NameField.text);
										if( result != null )
										{
											if( result.status == 0 )
											{
												m_Balloon.Execute(new string[]{Texts.get(Texts.Category.Tutorial, Texts.Family.Character, 5)}, 0.1f, ()=>{
													// アバターコードをセット
													DontDestroyClass.ParamTable( this, "AVATAR_CODE_DATA", m_AvatarServerCode );
													// 家具コードをセット
													DontDestroyClass.ParamTable( this, "FUNITURE_CODE_DATA", m_FurnitureServerCode );
													GotoNext(0, false);
												});
											}
										}
									} , true , true );
			// Hidden as soon as the request is sent, before any answer arrives.
			m_NameField.gameObject.SetActive(false);
		}

		/// <summary>
		/// NameEditting 入力された文字数が指定通りになるようにコントロールする処理
		/// </summary>
		public void OnNameChange()
		{
			// Removes every carriage return and line feed, then keeps at most 8 characters:
			// "abc\ndefghij" becomes "abcdefgh".
			m_NameField.text = Regex.Replace(m_NameField.text, @"[\r\n]*", string.Empty);
			if( m_NameField.text.Length > 8 )
			{
				m_NameField.text = m_NameField.text.Substring( 0, 8 );
			}
		}
	}
}
