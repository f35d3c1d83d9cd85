using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Friends, profiles, settings and the board (#9), each job run from the player's start through the profile page.</summary>
	public class SocialTests
	{
		static readonly string[] ToProfile = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap BottomMenu/ItemTop", "tap INFO0::ItemTop/Level" };

		static string[] FromProfile(params string[] commands) { return ToProfile.Concat(commands).ToArray(); }

		/// <summary>The output from the command on.</summary>
		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command + "\n")); }

		/// <summary>What the command alone printed (its first run), without its own line.</summary>
		static string Step(string output, string command)
		{
			var after = After(output, command);
			after = after.Substring(after.IndexOf('\n'));
			var next = after.IndexOf("\n> ");
			return next < 0 ? after : after.Substring(0, next);
		}

		const string Page2 = "{\"status\":0,\"data\":{\"friendlist\":[{\"user_id\":10009,\"to_user_id\":10009,\"name\":\"サクラ\"}],\"next_page\":0}}";

		[Fact]
		public void FriendsListsEachKindAndRemovesOneOnlyAfterAYes()
		{
			var output = new PlayerRun().Registered().Run(FromProfile(
				"tap MyProfile/Friend", "tap Friend(Clone)/Delete", "tap DialogBox/No", "tap Friend(Clone)/Delete", "tap DialogBox/Yes",
				"tap Tabs/FriendRequest", "tap Request(Clone)/Cancel", "tap DialogBox/Yes",
				"tap Tabs/FriendAccept", "tap Accept(Clone)/Accept", "tap DialogBox/Yes", "tap Tabs/FriendFollow"));

			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)/Name  \"ハナコ\"", output);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"フレンドを解除しますか？\"", output);
			Assert.DoesNotContain("ハナコ", Step(output, "tap DialogBox/No"));
			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)/Name  \"タロウ\"", After(output, "tap DialogBox/Yes"));
			Assert.Contains("- Friend/List/Scroll/Content/Request(Clone)/Name  \"ミカ\"", output);
			Assert.Contains("- Friend/List/Scroll/Content/Accept(Clone)/Name  \"ケン\"", output);
			Assert.Contains("+ Friend/List/Scroll/Content/Follow(Clone)/Name  \"ユウ\"", After(output, "tap Tabs/FriendFollow"));
		}

		[Fact]
		public void FriendListKeepsARefusedRemovalAndLoadsItsNextPageWhenScrolledToTheEnd()
		{
			var run = new PlayerRun().Registered().Answer("friend/delete.json", "{\"status\":-1}").Answer("friend/getfriendlist.page=2.json", Page2);
			run.Answer("friend/getfriendlist.json", File.ReadAllText(Path.Combine(run.ServerData, "friend", "getfriendlist.json")).Replace("\"next_page\": 0", "\"next_page\": 1"));

			var output = run.Run(FromProfile("tap MyProfile/Friend", "tap Friend(Clone)/Delete", "tap DialogBox/Yes", "drag Friend/List/Scroll 0,300"));

			Assert.DoesNotContain("サクラ", output.Substring(0, output.IndexOf("> drag")));
			Assert.DoesNotContain("- Friend/List/Scroll/Content/Friend(Clone)/Name", output);
			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)[3]/Name  \"サクラ\"", After(output, "drag Friend/List/Scroll 0,300"));
		}

		[Fact]
		public void UserSearchOpensTheProfileOfAnIdListsNameMatchesAndSaysWhenAnIdIsUnknown()
		{
			var search = FromProfile("tap MyProfile/Friend", "tap Friend/Search", "type Search/Name タロウ", "tap Search/SearchName", "tap List/Again", "type Search/ID 10002", "tap Search/SearchID");
			var output = new PlayerRun().Registered().Run(search);
			var unknown = new PlayerRun().Registered().Answer("user/idsearch.json", "{\"status\":0,\"userinfo\":{\"user_id\":0}}").Run(search);

			var names = After(output, "tap Search/SearchName");
			Assert.Contains("+ UserSearch/List/Scroll/Content/User(Clone)[2]/Name  \"タロウ\"", names);
			Assert.DoesNotContain("ラビー", names);
			Assert.DoesNotContain("\"テスト\"", names);
			Assert.Contains("Scene 'OtherProfile'", After(output, "tap Search/SearchID"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ID:10002 のユーザーは見つかりませんでした。\"", unknown);
			Assert.DoesNotContain("Scene 'OtherProfile'", unknown);
		}

		[Fact]
		public void VisitersListShowsTheFootprintsWithTheirStamps()
		{
			var output = new PlayerRun().Registered().Run(FromProfile("tap MyProfile/Visiters"));

			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/Name  \"ハナコ\"", output);
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/IsFriend  \"フレンド\"", output);
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/ResponseLike  \"日記のおかえし\"", output);
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)[2]/Time  \"2024-04-01 21:10:00\"", output);
			Assert.DoesNotContain("Visiter(Clone)[2]/IsFriend", output);
		}

		[Fact]
		public void MyProfileEditsTheNamesAndTheProfileCuttingANameToEightAndRefusingAnEmptyOne()
		{
			var output = new PlayerRun().Registered().Run(FromProfile(
				"type MyProfile/Name ハナマルタロウジロウ", "type MyProfile/AlienName ", "type MyProfile/AlienName ポコ", "type MyProfile/Comment あたらしいプロフィール",
				"tap MyProfile/Close", "tap INFO0::ItemTop/Level"));
			var refused = new PlayerRun().Registered().Answer("body/setname.json", "{\"status\":-1}").Run(FromProfile("type MyProfile/AlienName ポコ"));

			Assert.Contains("+ MyProfile/Name  [input \"ハナマルタロウジ\"]", output);
			Assert.DoesNotContain("AlienName", Step(output, "type MyProfile/AlienName"));
			var reopened = After(output, "tap INFO0::ItemTop/Level");
			Assert.Contains("+ MyProfile/Name  [input \"ハナマルタロウジ\"]", reopened);
			Assert.Contains("+ MyProfile/AlienName  [input \"ポコ\"]", reopened);
			Assert.Contains("+ MyProfile/Comment  [input \"あたらしいプロフィール\"]", reopened);
			Assert.DoesNotContain("AlienName", Step(refused, "type MyProfile/AlienName ポコ"));
		}

		[Fact]
		public void BlockListUnblocksAndBlocksAgain()
		{
			var output = new PlayerRun().Registered().Run(FromProfile("tap MyProfile/BlockList", "tap User(Clone)/Block", "tap DialogBox/Yes", "tap User(Clone)/Block", "tap DialogBox/Yes"));

			Assert.Contains("+ BlockList/List/User(Clone)/Name  \"ジロウ\"", output);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ブロックを解除しますか？\"", output);
			Assert.Contains("+ BlockList/List/User(Clone)/Block/Label  \"ブロック\"", Step(output, "tap DialogBox/Yes"));
			var again = After(After(output, "tap DialogBox/Yes"), "tap User(Clone)/Block");
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ジロウさんをブロックしますか？\"", again);
			Assert.Contains("+ BlockList/List/User(Clone)/Block/Label  \"ブロック解除\"", After(again, "tap DialogBox/Yes"));
		}

		[Fact]
		public void SettingsKeepTheVolumesInTheSaveAndShowTheUsersFlags()
		{
			var run = new PlayerRun().Registered().Answer("userflag/get.json", "{\"status\":0,\"data\":{\"flag\":0}}");
			var output = run.Run(FromProfile("tap MyProfile/Setup", "slide Settings/BGM 0.4", "slide Settings/SE 0.25", "tap Settings/Talk", "tap Settings/Close"));

			Assert.Contains("+ Settings/Profile  [toggle off]", output);
			Assert.Contains("+ Settings/Talk  [toggle on]", After(output, "tap Settings/Talk"));
			var save = File.ReadAllText(Path.Combine(run.Storage, "SaveData"));
			Assert.Contains("\"bgm_volume\":40", save);
			Assert.Contains("\"se_volume\":25", save);
			Assert.Contains("+ MyProfile/Setup  [button]", After(output, "tap Settings/Close"));
		}

		[Fact]
		public void SupportOpensTheGameStartDatePageAndComesBack()
		{
			var output = new PlayerRun().Run("tap Agree", "wait 150", "tap Title/Support", "tap Option/GamedateProcedure", "tap GamedateProcedure/Close");

			Assert.Contains("+ GamedateProcedure/SubNavi/Title  \"ゲーム起動日時申告\"", output);
			Assert.Contains("- GamedateProcedure/Close  [button]", After(output, "tap GamedateProcedure/Close"));
			Assert.DoesNotContain("- Option/", output);
		}

		[Fact]
		public void BoardWritesAThreadOpensItWithItsRepliesRepliesDeletesOwnPostsAndReportsOthers()
		{
			var output = new PlayerRun().Registered().Run(FromProfile(
				"tap MyProfile/BBS", "tap Board/Write", "type BoardWrite/Text あたらしい書きこみ", "tap BoardWrite/Write",
				"tap Board(Clone)/Delete", "tap Board(Clone)", "tap Comment/Reply", "type CommentWrite/Text へんしん", "tap CommentWrite/Write",
				"tap Reply(Clone)/Delete", "tap DialogBox/Yes", "tap Thread(Clone)/Report", "tap DialogBox/Yes"));

			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)/CommentNum  \"コメント1件\"", output);
			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)/Name  \"ハナコ\"", After(output, "tap BoardWrite/Write"));
			Assert.Contains("? Board(Clone)/Delete takes no touch", output);
			Assert.Contains("+ BBS/Comment/Scroll/Content/Reply(Clone)/Text  \"ありがとう！\"", After(output, "tap Board(Clone)"));
			Assert.Contains("+ BBS/Comment/Scroll/Content/Thread(Clone)/Text  \"おへや、かわいいね！\"", After(output, "tap CommentWrite/Write"));
			Assert.Contains("- BBS/Comment/Scroll/Content/Reply(Clone)/Text  \"ありがとう！\"", After(output, "tap Reply(Clone)/Delete"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"通報しました。\"", After(output, "tap Thread(Clone)/Report"));
		}

		[Fact]
		public void BoardLoadsItsNextPageOnScrollAndGoesBackFromAThreadThatIsGone()
		{
			var run = new PlayerRun().Registered();
			var list = File.ReadAllText(Path.Combine(run.ServerData, "userbbs", "list.json"));
			run.Answer("userbbs/list.json", list.Replace("\"next_page\": 0", "\"next_page\": 1"));
			run.Answer("userbbs/list.page=2.json", list.Replace("\"id\": 300", "\"id\": 299").Replace("はじめまして。よろしくね！", "まえの書きこみ"));
			run.Answer("userbbs/commentlist.json", "{\"status\":0,\"data\":{\"list\":[]}}");

			var output = run.Run(FromProfile("tap MyProfile/BBS", "drag Board/Scroll 0,300", "tap Board(Clone)"));

			Assert.DoesNotContain("まえの書きこみ", output.Substring(0, output.IndexOf("> drag")));
			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)[3]/Text  \"まえの書きこみ\"", After(output, "drag Board/Scroll 0,300"));
			Assert.DoesNotContain("Exception", output);
			Assert.DoesNotContain("+ BBS/Comment/Reply", After(output, "tap Board(Clone)"));
		}
	}
}
