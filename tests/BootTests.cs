/*
 * Runs the player from a fresh or registered start through consent, the title and login, and
 * checks the screen log, the files left in the player's storage, and the dialogs shown when single
 * server answers are replaced with Answer. Each test builds its own PlayerRun and replays a
 * command script. The output lists each screen line gained with "+ " or lost with "- " under the
 * "> " line of the command that caused it. Cutting the output at a command with IndexOf limits an
 * assertion to what happened from that step on.
 */
using System.IO;
using Xunit;

namespace Tests
{
	/// <summary>The way from the title to the main screen, each job run from the player's start.</summary>
	public class BootTests
	{
		static readonly string[] ToTitle = { "tap Agree", "wait 150" };
		/// <summary>
		/// Used whole, or step by step, where a test changes only the final wait, as the status
		/// test does with 140.
		/// </summary>
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };

		[Fact]
		public void TitleTakesConsentThenOpensItsButtonsAndGoesToTheTutorialOnAFirstRun()
		{
			// Without Registered() the run has no user yet, so TapToStart ends in TutorialStart
			// rather than Main.
			var run = new PlayerRun();

			var output = run.Run("tap Agree", "wait 150", "tap Title/Help", "tap Title/Support", "tap TapToStart", "wait 100");

			// Consent is checked in the saved PlayerPrefs.json, not on screen: the Agree tap must
			// store Doui as 1.
			Assert.Contains("\"Doui\": 1", File.ReadAllText(Path.Combine(run.Storage, "PlayerPrefs.json")));
			Assert.Contains("+ Title/TapToStart  \"タップしてスタート\"", output);
			Assert.Contains("/WebView/Url  \"http://api-alpha.example/ikepara_static/help.html\"", output);
			Assert.Contains("+ Option/ModelChange/Label  \"機種変更\"", output);
			Assert.Contains("+ TutorialStart/Prologue/Text", output);
		}

		[Fact]
		public void StartupLogsInLoadsTheUserAndTheMastersThenOpensMainOrTheNavigatorForANewAlien()
		{
			var run = new PlayerRun().Registered();
			var output = run.Run(ToMain);
			// The same body list with init_flag switched off makes the alien new. Startup then
			// shows TutorialNavi3 and never Main's bottom menu. If the file's spacing differs from
			// the pattern, Replace changes nothing and newAlien fails.
			var bodies = File.ReadAllText(Path.Combine(run.ServerData, "user", "getbodylist.json")).Replace("\"init_flag\": true", "\"init_flag\": false");
			var newAlien = new PlayerRun().Registered().Answer("user/getbodylist.json", bodies).Run(ToMain);

			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage  [button]", output);
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("+ TutorialNavi3/LeftBalloon/Text  \"あたらしい宇宙人がとどいたよ！", newAlien);
			Assert.DoesNotContain("+ Main/Canvas/BottomMenu/MyPage", newAlien);
		}

		[Fact]
		public void StartupShowsTheRestartDialogWhenTheLoginIsRefused()
		{
			var output = new PlayerRun().Registered().Answer("login/login.json", "@errors/login-restart.json").Run(ToMain);

			Assert.Contains("/DialogBox/Title  \"ログインエラー\"", output);
			Assert.DoesNotContain("+ Main/Canvas/BottomMenu/MyPage", output);
		}

		[Fact]
		public void StartupLogsInWithThePushTokenAtOnce()
		{
			var run = new PlayerRun().Registered();
			// This first run only lets the player write its push token to storage; its output is
			// discarded.
			run.Run("tap Agree", "wait 150", "tap TapToStart", "wait 30");
			var token = File.ReadAllText(Path.Combine(run.Storage, "PushToken"));
			// The plain login path is refused, but the path carrying fcm_token gets the normal
			// login body, so Main is reached only if the login request carries the stored token.
			var output = run.Answer("login/login.json", "@errors/login-restart.json")
				.Answer("login/login.fcm_token=" + token + ".json", File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "login", "login.json")))
				.Run("tap Agree", "wait 150", "tap TapToStart", "wait 150");

			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage  [button]", output);
		}

		[Fact]
		public void MainShowsTheUsersStatusSwitchesThePageAndMarksTheTownWhenItsPresentsAreBack()
		{
			var run = new PlayerRun().Registered();
			// The checktowngacha entry is rewritten from i 5, s 0 to i 0, s 1; with that answer
			// the Town tab shows NEW by the end of the 3s wait.
			run.Answer("gacha/checktowngacha.json", File.ReadAllText(Path.Combine(run.ServerData, "gacha", "checktowngacha.json")).Replace("\"i\": 5, \"s\": 0", "\"i\": 0, \"s\": 1"));
			// wait 140 stands in for ToMain's last wait, so first holds MyPage's status lines
			// before ItemTop is tapped.
			var output = run.Run(ToMain[0], ToMain[1], ToMain[2], "wait 140", "tap BottomMenu/ItemTop", "wait 3s");
			var first = output.Substring(0, output.IndexOf("> tap BottomMenu/ItemTop"));
			var top = new PlayerRun().Registered();
			// A second player whose user data has lv 4 instead of 6 still shows level 5, and no "!
			// " line.
			var topLevel = top.Answer("user/data.json", File.ReadAllText(Path.Combine(top.ServerData, "user", "data.json")).Replace("\"lv\": 6", "\"lv\": 4"))
				.Run(ToMain[0], ToMain[1], ToMain[2], "wait 140");

			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Coin/Value  \"1200\"", first);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Ticket/Value  \"3\"", first);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Stamina/Value  \"30 / 50\"", first);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Level/Value  \"5\"", first);
			Assert.Contains("+ Main/Canvas/INFO0::ItemTop/Title  \"アイテム\"", output);
			Assert.Contains("- Main/Canvas/INFO0::MyPage/Title", output.Substring(output.IndexOf("> tap BottomMenu/ItemTop")));
			Assert.Contains("+ Main/Canvas/BottomMenu/Town/New  \"NEW\"", output.Substring(output.IndexOf("> wait 3s")));
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Level/Value  \"5\"", topLevel);
			Assert.DoesNotContain("\n! ", topLevel);
		}

		[Fact]
		public void ServerErrorsShowTheirDialogsAndARestartGoesBackToTheTitle()
		{
			var maintenance = new PlayerRun().Registered().Answer("login/login.json", "@errors/maintenance.json").Run(ToMain);
			var version = new PlayerRun().Registered().Answer("login/login.json", "@errors/version.json").Run(ToMain);
			// The session error appears only after pause and resume; its button removes Main's
			// menu and brings back Caution/Agree.
			var session = new PlayerRun().Registered().Answer("user/sessioncheck.json", "{\"status\":-2}")
				.Run(ToMain[0], ToMain[1], ToMain[2], ToMain[3], "pause", "resume", "tap DialogBox/Button", "wait 60");

			Assert.Contains("/DialogBox/Message  \"ただいまメンテナンス中です。\\n終了まで今しばらくお待ちください。\"", maintenance);
			Assert.Contains("/DialogBox/Title  \"バージョンアップ\"", version);
			Assert.Contains("/DialogBox/Title  \"セッションエラー\"", session);
			Assert.Contains("- Main/Canvas/BottomMenu/MyPage  [button]", session);
			Assert.Contains("+ Caution/Agree  [button]", session.Substring(session.IndexOf("> tap DialogBox/Button")));
		}

		[Fact]
		public void DebugTitleLogsInByUserIdWritesANewSaveAndRefusesABadId()
		{
			var run = new PlayerRun();
			// RunScene starts in the named scene instead of the player's start.
			var output = run.RunScene("DebugTitle", "type UserId 10001", "tap Login/Login");
			var bad = new PlayerRun().Answer("login/debuglogin.json", "{\"status\":-1}");
			// With debuglogin refused (status -1), no SaveData is written, and the final show
			// still lists the Login button, indented by two spaces.
			var refused = bad.RunScene("DebugTitle", "type UserId 1", "tap Login/Login", "show");

			Assert.Contains("\"user_id\":10001", File.ReadAllText(Path.Combine(run.Storage, "SaveData")));
			Assert.Contains("+ Caution/Agree  [button]", output);
			Assert.False(File.Exists(Path.Combine(bad.Storage, "SaveData")));
			Assert.Contains("  DebugTitle/Login/Login  [button]", refused.Substring(refused.IndexOf("> show")));
		}
	}
}
