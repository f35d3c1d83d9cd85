/*
 * Drives the player through the social screens (friends, user search, visitors, other users'
 * profiles, the own profile, the block list, settings, options, the board and favorites) and
 * checks the screen changes the run prints. Each test builds a PlayerRun, sometimes replacing
 * server replies with Answer first, and gives it a command list built from ToMain or ToProfile. It
 * gets back one output string. After and Step cut that string at a command's echoed "> command"
 * line, so an assertion sees only what followed that command. A few tests also read the run's
 * SaveData file or the server data files the run answers from.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Friends, profiles, settings and the board, each job run from the player's start through the profile page.</summary>
	public class SocialTests
	{
		/// <summary>
		/// Agree, the title tap and the two waits take a registered player from launch to MyPage;
		/// both FromMain and ToProfile put these four commands first.
		/// </summary>
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };

		/// <summary>
		/// The two taps after ToMain open the profile page from the level badge on the item top
		/// bar.
		/// </summary>
		static readonly string[] ToProfile = ToMain.Concat(new[] { "tap BottomMenu/ItemTop", "tap INFO0::ItemTop/Level" }).ToArray();

		/// <summary>Commands from MyPage, the page Main opens first.</summary>
		static string[] FromMain(params string[] commands) { return ToMain.Concat(commands).ToArray(); }

		/// <summary>
		/// Same as FromMain, but the given commands start on the profile page that ToProfile opens.
		/// </summary>
		static string[] FromProfile(params string[] commands) { return ToProfile.Concat(commands).ToArray(); }

		/// <summary>The output from the command on.</summary>
		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command + "\n")); }

		/// <summary>What the command alone printed (its first run), without its own line.</summary>
		static string Step(string output, string command)
		{
			// After matches the echo with its trailing newline, so "tap Board(Clone)" does not
			// stop at "tap Board(Clone)/Delete". It finds only the command's first run, and it
			// throws ArgumentOutOfRangeException if the command was never echoed, because IndexOf
			// then gives -1.
			var after = After(output, command);
			// Drops the echo line itself but keeps its closing newline, so the result starts with
			// '\n'.
			after = after.Substring(after.IndexOf('\n'));
			// Every later command's echo starts a line with "> ", so the first such line ends this
			// command's output.
			var next = after.IndexOf("\n> ");
			// After the last command there is no further echo, and the whole rest of the output is
			// returned.
			return next < 0 ? after : after.Substring(0, next);
		}

		/// <summary>
		/// Reply for the friend list's second page: one friend, and next_page 0, which marks it as
		/// the last page.
		/// </summary>
		const string Page2 = "{\"status\":0,\"data\":{\"friendlist\":[{\"user_id\":10009,\"to_user_id\":10009,\"name\":\"サクラ\"}],\"next_page\":0}}";

		/// <summary>
		/// One run walks the Friend, Request, Accept and Follow tabs; Delete is tapped twice so
		/// that the No answer can be checked before the Yes answer.
		/// </summary>
		[Fact]
		public void FriendsListsEachKindAndRemovesOneOnlyAfterAYes()
		{
			// The first Delete is answered No and the second Yes; the cancel on the Request tab
			// and the accept on the Accept tab are both confirmed with Yes.
			var output = new PlayerRun().Registered().Run(FromProfile(
				"tap MyProfile/Friend", "tap Friend(Clone)/Delete", "tap DialogBox/No", "tap Friend(Clone)/Delete", "tap DialogBox/Yes",
				"tap Tabs/FriendRequest", "tap Request(Clone)/Cancel", "tap DialogBox/Yes",
				"tap Tabs/FriendAccept", "tap Accept(Clone)/Accept", "tap DialogBox/Yes", "tap Tabs/FriendFollow"));

			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)/Name  \"ハナコ\"", output);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"フレンドを解除しますか？\"", output);
			// A No must not rebuild the list, so the friend's name must not be printed again in
			// that step.
			Assert.DoesNotContain("ハナコ", Step(output, "tap DialogBox/No"));
			// After the Yes, the test expects the list to show タロウ as the remaining friend.
			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)/Name  \"タロウ\"", After(output, "tap DialogBox/Yes"));
			// Both the cancelled request and the accepted one are expected to print as removed "-"
			// rows.
			Assert.Contains("- Friend/List/Scroll/Content/Request(Clone)/Name  \"ミカ\"", output);
			Assert.Contains("- Friend/List/Scroll/Content/Accept(Clone)/Name  \"ケン\"", output);
			Assert.Contains("+ Friend/List/Scroll/Content/Follow(Clone)/Name  \"ユウ\"", After(output, "tap Tabs/FriendFollow"));
		}

		/// <summary>
		/// The delete reply is made to fail, and the first list page is made to claim a second
		/// page.
		/// </summary>
		[Fact]
		public void FriendListKeepsARefusedRemovalAndLoadsItsNextPageWhenScrolledToTheEnd()
		{
			// The request for page 2 carries a page=2 parameter in its name, so it gets its own
			// Answer, separate from the first page.
			var run = new PlayerRun().Registered().Answer("friend/delete.json", "{\"status\":-1}").Answer("friend/getfriendlist.page=2.json", Page2);
			// Reads the first page from the server data and turns next_page from 0 to 1. The
			// Replace needs the file's exact spacing "\"next_page\": 0"; if that spacing differs,
			// nothing is replaced and the page-2 assertion fails.
			run.Answer("friend/getfriendlist.json", File.ReadAllText(Path.Combine(run.ServerData, "friend", "getfriendlist.json")).Replace("\"next_page\": 0", "\"next_page\": 1"));

			var output = run.Run(FromProfile("tap MyProfile/Friend", "tap Friend(Clone)/Delete", "tap DialogBox/Yes", "drag Friend/List/Scroll 0,300"));

			// The second page must not load before the drag, so サクラ must be absent from everything
			// printed before the "> drag" echo.
			Assert.DoesNotContain("サクラ", output.Substring(0, output.IndexOf("> drag")));
			// A failed delete reply must leave the row in place, so no friend name row is ever
			// printed as removed.
			Assert.DoesNotContain("- Friend/List/Scroll/Content/Friend(Clone)/Name", output);
			// The loaded friend is appended after the first page's rows and gets the clone index
			// [3].
			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)[3]/Name  \"サクラ\"", After(output, "drag Friend/List/Scroll 0,300"));
		}

		/// <summary>
		/// The same search commands run twice, once with the default replies and once with an ID
		/// search that finds nobody.
		/// </summary>
		[Fact]
		public void UserSearchOpensTheProfileOfAnIdListsNameMatchesAndSaysWhenAnIdIsUnknown()
		{
			// Name search, back to the search form with List/Again, then ID search, all in one
			// list that both runs share.
			var search = FromProfile("tap MyProfile/Friend", "tap Friend/Search", "type Search/Name タロウ", "tap Search/SearchName", "tap List/Again", "type Search/ID 10002", "tap Search/SearchID");
			var output = new PlayerRun().Registered().Run(search);
			// An ID search reply whose userinfo has user_id 0 is expected to show the not-found
			// dialog and never open OtherProfile.
			var unknown = new PlayerRun().Registered().Answer("user/idsearch.json", "{\"status\":0,\"userinfo\":{\"user_id\":0}}").Run(search);

			var names = After(output, "tap Search/SearchName");
			Assert.Contains("+ UserSearch/List/Scroll/Content/User(Clone)[2]/Name  \"タロウ\"", names);
			// The name search lists only matching users, so other names from the data must not
			// appear after it.
			Assert.DoesNotContain("ラビー", names);
			Assert.DoesNotContain("\"テスト\"", names);
			Assert.Contains("+ OtherProfile/Name  \"ハナコ\"", After(output, "tap Search/SearchID"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ID:10002 のユーザーは見つかりませんでした。\"", unknown);
			Assert.DoesNotContain("OtherProfile", unknown);
		}

		/// <summary>
		/// Opens the visitor list from the profile and checks the friend mark, the return-like
		/// stamp and the visit time.
		/// </summary>
		[Fact]
		public void VisitersListShowsTheFootprintsWithTheirStamps()
		{
			var output = new PlayerRun().Registered().Run(FromProfile("tap MyProfile/Visiters"));

			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/Name  \"ハナコ\"", output);
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/IsFriend  \"フレンド\"", output);
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/ResponseLike  \"日記のおかえし\"", output);
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)[2]/Time  \"2024-04-01 21:10:00\"", output);
			// The second visitor is not a friend, so that row has no IsFriend label.
			Assert.DoesNotContain("Visiter(Clone)[2]/IsFriend", output);
		}

		/// <summary>
		/// Reaches the carers list from the town's rocket port; the waits let the town and the
		/// rocket screen load before the taps.
		/// </summary>
		[Fact]
		public void VisitListListsTheCarersOpensAProfileAndATapVisitsThatUser()
		{
			var output = new PlayerRun().Registered().Run(FromMain("tap BottomMenu/Town", "wait 60", "tap Town/Street/RocketPort", "wait 30", "tap Rocket/Cared", "tap User(Clone)/Profile", "tap OtherProfile/Close", "tap User(Clone)[2]/Name"));

			// Step limits the check to the Cared tap, so the title and rows are proved to come
			// from that tap alone.
			var carers = Step(output, "tap Rocket/Cared");
			Assert.Contains("+ Main/Canvas/INFO2::VisitList/Title  \"お気に入り\"", carers);
			Assert.Contains("+ VisitList/List/Scroll/Content/User(Clone)[2]/Name  \"サクラ\"", carers);
			Assert.Contains("+ OtherProfile/Name  \"ハナコ\"", Step(output, "tap User(Clone)/Profile"));
			// Closing the profile returns to the list, which is printed again with its first row.
			Assert.Contains("+ VisitList/List/Scroll/Content/User(Clone)/Name  \"ハナコ\"", Step(output, "tap OtherProfile/Close"));
			// Tapping the second row's name visits that user's room and shows its title on MyPage.
			Assert.Contains("+ MyPage/AlienName  \"モモ のへや\"", Step(output, "tap User(Clone)[2]/Name"));
		}

		[Fact]
		public void MyPageKouryuMarksANewFriendMailAndOpensTheFriendsTheSearchAndTheFootprints()
		{
			// One unread mailbox entry (read_flag 0) is what is expected to make the NEW badges
			// appear.
			var mail = "{\"status\":0,\"data\":{\"list\":[{\"id\":3,\"user_id\":10005,\"to_user_id\":10001,\"title\":\"フレンド申請\",\"name\":\"ケン\",\"read_flag\":0,\"type\":5}],\"next_page\":0}}";
			var output = new PlayerRun().Registered().Answer("mailbox/list.json", mail).Run(FromMain("tap Kouryu/Open", "tap Kouryu/Buttons/Friend",
				"tap INFO2::Friend/Back", "tap Kouryu/Buttons/Search", "tap INFO2::UserSearch/Back", "tap Kouryu/Buttons/Visiters"));

			// The badge on the closed Kouryu button must already show before the menu is opened.
			Assert.Contains("+ MyPage/Kouryu/New  \"NEW\"", output.Substring(0, output.IndexOf("> tap Kouryu/Open")));
			Assert.Contains("+ MyPage/Kouryu/Buttons/New  \"NEW\"", Step(output, "tap Kouryu/Open"));
			var friends = Step(output, "tap Kouryu/Buttons/Friend");
			Assert.Contains("+ Friend/List/Scroll/Content/Friend(Clone)/Name  \"ハナコ\"", friends);
			// Opening the friends page is expected to clear the NEW badge inside the Kouryu menu.
			Assert.Contains("- MyPage/Kouryu/Buttons/New  \"NEW\"", friends);
			// Coming back must show the buttons again without putting either badge back.
			var back = Step(output, "tap INFO2::Friend/Back");
			Assert.Contains("+ MyPage/Kouryu/Buttons/Friend  [button]", back);
			Assert.DoesNotContain("Kouryu/New", back);
			Assert.DoesNotContain("Kouryu/Buttons/New", back);
			Assert.Contains("+ UserSearch/Search/SearchID  [button]", Step(output, "tap Kouryu/Buttons/Search"));
			Assert.Contains("+ VisitersList/List/Scroll/Content/Visiter(Clone)/Name  \"ハナコ\"", Step(output, "tap Kouryu/Buttons/Visiters"));
		}

		/// <summary>
		/// One run opens a friend's profile, answers each confirm dialog, and follows the links to
		/// the board, the mail and the item list.
		/// </summary>
		[Fact]
		public void OtherProfileShowsTheUserAsksBeforeEachRequestAndLinksToTheirBoardMailAndItems()
		{
			// No cancels the friend removal, Yes confirms the follow, No cancels the block, and
			// the report is confirmed and its result dialog dismissed with OK.
			var output = new PlayerRun().Registered().Run(FromProfile("tap MyProfile/Friend", "tap Friend(Clone)/Name",
				"tap OtherProfile/Friend", "tap DialogBox/No", "tap OtherProfile/Follow", "tap DialogBox/Yes", "tap OtherProfile/Block", "tap DialogBox/No",
				"tap OtherProfile/Report", "tap DialogBox/Yes", "tap DialogBox/OK", "tap OtherProfile/BBS", "tap INFO2::BBS/Back", "tap OtherProfile/Mail", "tap PostRoot/Close", "tap OtherProfile/ItemList", "tap Filters/WishList"));

			var shown = Step(output, "tap Friend(Clone)/Name");
			Assert.Contains("+ OtherProfile/AlienName  \"モモ\"", shown);
			Assert.Contains("+ OtherProfile/ID  \"ID:10002\"", shown);
			Assert.Contains("+ OtherProfile/Lv  \"Lv.8\"", shown);
			Assert.Contains("+ OtherProfile/Comment  \"おへやづくりが好きです。\"", shown);
			Assert.Contains("+ OtherProfile/Avatar/Body  [spine", shown);
			Assert.Contains("+ OtherProfile/Friend/Label  \"フレンド解除\"", shown);
			// The friend button of an existing friend asks to remove the friendship.
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"フレンドを解除しますか？\"", Step(output, "tap OtherProfile/Friend"));
			// After the follow is confirmed, the button label switches to the unfollow text.
			Assert.Contains("+ OtherProfile/Follow/Label  \"フォロー解除\"", After(output, "tap OtherProfile/Follow"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ハナコさんをブロックしますか？\"", Step(output, "tap OtherProfile/Block"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"通報しました。\"", After(output, "tap OtherProfile/Report"));
			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)/Name  \"ハナコ\"", Step(output, "tap OtherProfile/BBS"));
			Assert.Contains("+ OtherProfile/Name  \"ハナコ\"", Step(output, "tap INFO2::BBS/Back"));
			Assert.Contains("+ PostRoot/List/Scroll/Content/Reciver(Clone)/Name  \"ハナコさんから\"", Step(output, "tap OtherProfile/Mail"));
			// The WishList filter is expected to show the item icon top_0105_m.
			Assert.Contains("+ ItemList/Grid/Item(Clone)/Icon  [image top_0105_m]", Step(output, "tap Filters/WishList"));
		}

		/// <summary>
		/// Three runs: one with a changed friend value and a cleared user flag, one with another
		/// friend value, opened from the block list, and one with user 20 in the friend list.
		/// </summary>
		[Fact]
		public void OtherProfileButtonsFollowTheFriendStatusAndTheOfficialUserRuleAndAPrivateProfileIsHidden()
		{
			var run = new PlayerRun().Registered();
			// The default profile reply is read once and edited twice. Each Replace needs the
			// exact text "\"friend\": 2" in the file.
			var other = File.ReadAllText(Path.Combine(run.ServerData, "user", "getotherdata.json"));
			// With this friend value the button reads 承認する and asks whether to approve. The user
			// flag 0 makes the comment show that the profile is private.
			var received = run.Answer("user/getotherdata.json", other.Replace("\"friend\": 2", "\"friend\": 6")).Answer("userflag/get.json", "{\"status\":0,\"data\":{\"flag\":0}}")
				.Run(FromProfile("tap MyProfile/Friend", "tap Tabs/FriendAccept", "tap Accept(Clone)/Name", "tap OtherProfile/Friend"));
			// With this friend value the friend button reads ブロック中 and opens no dialog, and the
			// block button offers to unblock.
			var blocked = new PlayerRun().Registered().Answer("user/getotherdata.json", other.Replace("\"friend\": 2", "\"friend\": 7"))
				.Run(FromProfile("tap MyProfile/BlockList", "tap User(Clone)/Name", "tap OtherProfile/Friend", "tap OtherProfile/Block"));
			// For user 20, Report and BBS are expected to do nothing, while Follow still asks
			// first and Visit still opens the room.
			var official = new PlayerRun().Registered().Answer("friend/getfriendlist.json", "{\"status\":0,\"data\":{\"friendlist\":[{\"user_id\":20,\"to_user_id\":20,\"name\":\"うんえい\"}],\"next_page\":0}}")
				.Run(FromProfile("tap MyProfile/Friend", "tap Friend(Clone)/Name", "tap OtherProfile/Report", "tap OtherProfile/BBS", "tap OtherProfile/Follow", "tap DialogBox/No", "tap OtherProfile/Visit"));

			Assert.Contains("+ OtherProfile/Friend/Label  \"承認する\"", received);
			Assert.Contains("+ OtherProfile/Comment  \"プロフィールは非公開です。\"", received);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"フレンド申請を承認しますか？\"", After(received, "tap OtherProfile/Friend"));
			Assert.Contains("+ OtherProfile/Friend/Label  \"ブロック中\"", blocked);
			// The friend button of a blocked user must print no dialog at all.
			Assert.DoesNotContain("DialogBox", Step(blocked, "tap OtherProfile/Friend"));
			Assert.Contains("+ OtherProfile/Block/Label  \"ブロック解除\"", blocked);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ブロックを解除しますか？\"", After(blocked, "tap OtherProfile/Block"));
			Assert.DoesNotContain("DialogBox", Step(official, "tap OtherProfile/Report"));
			Assert.DoesNotContain("BBS", Step(official, "tap OtherProfile/BBS"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ハナコさんをフォローしますか？\"", After(official, "tap OtherProfile/Follow"));
			Assert.Contains("+ MyPage/AlienName  \"モモ のへや\"", Step(official, "tap OtherProfile/Visit"));
		}

		/// <summary>
		/// Name, alien name and comment are typed on the profile page; closing and reopening the
		/// page shows what was kept.
		/// </summary>
		[Fact]
		public void MyProfileEditsTheNamesAndTheProfileCuttingANameToEightAndRefusingAnEmptyOne()
		{
			// Ten characters go into Name; the empty alien name comes before ポコ, so the refused
			// empty value can be checked before a valid one.
			var output = new PlayerRun().Registered().Run(FromProfile(
				"type MyProfile/Name ハナマルタロウジロウ", "type MyProfile/AlienName ", "type MyProfile/AlienName ポコ", "type MyProfile/Comment あたらしいプロフィール",
				"tap MyProfile/Close", "tap INFO0::ItemTop/Level", "tap MyProfile/Mail"));
			// A failing setname reply must keep the typed alien name from being printed as
			// changed.
			var refused = new PlayerRun().Registered().Answer("body/setname.json", "{\"status\":-1}").Run(FromProfile("type MyProfile/AlienName ポコ"));

			// The input keeps eight characters: ハナマルタロウジロウ has ten and shows as ハナマルタロウジ.
			Assert.Contains("+ MyProfile/Name  [input \"ハナマルタロウジ\"]", output);
			Assert.DoesNotContain("AlienName", Step(output, "type MyProfile/AlienName"));
			var reopened = After(output, "tap INFO0::ItemTop/Level");
			Assert.Contains("+ MyProfile/Name  [input \"ハナマルタロウジ\"]", reopened);
			Assert.Contains("+ MyProfile/AlienName  [input \"ポコ\"]", reopened);
			Assert.Contains("+ MyProfile/Comment  [input \"あたらしいプロフィール\"]", reopened);
			// The Mail button opens the mail screen with the PostNotice tab turned on.
			Assert.Contains("+ PostRoot/MyTabs/PostNotice  [toggle on]", Step(output, "tap MyProfile/Mail"));
			Assert.DoesNotContain("AlienName", Step(refused, "type MyProfile/AlienName ポコ"));
		}

		/// <summary>
		/// Unblocks a user and blocks the same user again from the block list, confirming each
		/// change with Yes.
		/// </summary>
		[Fact]
		public void BlockListUnblocksAndBlocksAgain()
		{
			var output = new PlayerRun().Registered().Run(FromProfile("tap MyProfile/BlockList", "tap User(Clone)/Block", "tap DialogBox/Yes", "tap User(Clone)/Block", "tap DialogBox/Yes"));

			Assert.Contains("+ BlockList/List/User(Clone)/Name  \"ジロウ\"", output);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ブロックを解除しますか？\"", output);
			// Step takes only the first Yes, which confirms the unblock, so the label now offers
			// to block.
			Assert.Contains("+ BlockList/List/User(Clone)/Block/Label  \"ブロック\"", Step(output, "tap DialogBox/Yes"));
			// After from the first Yes onward finds the second Block tap, which asks to block
			// again.
			var again = After(After(output, "tap DialogBox/Yes"), "tap User(Clone)/Block");
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ジロウさんをブロックしますか？\"", again);
			Assert.Contains("+ BlockList/List/User(Clone)/Block/Label  \"ブロック解除\"", After(again, "tap DialogBox/Yes"));
		}

		/// <summary>
		/// The sliders are written to the save as whole percentages: 0.4 becomes 40 and 0.25
		/// becomes 25.
		/// </summary>
		[Fact]
		public void SettingsKeepTheVolumesInTheSaveAndShowTheUsersFlags()
		{
			// With flag 0 the settings page shows Profile off, and tapping Talk turns it on.
			var run = new PlayerRun().Registered().Answer("userflag/get.json", "{\"status\":0,\"data\":{\"flag\":0}}");
			var output = run.Run(FromProfile("tap MyProfile/Setup", "slide Settings/BGM 0.4", "slide Settings/SE 0.25", "tap Settings/Talk", "tap Settings/Close"));

			Assert.Contains("+ Settings/Profile  [toggle off]", output);
			Assert.Contains("+ Settings/Talk  [toggle on]", After(output, "tap Settings/Talk"));
			// The save is read after Run returns, from the run's own storage folder.
			var save = File.ReadAllText(Path.Combine(run.Storage, "SaveData"));
			Assert.Contains("\"bgm_volume\":40", save);
			Assert.Contains("\"se_volume\":25", save);
			// Closing the settings page returns to the profile page, which shows its Setup button
			// again.
			Assert.Contains("+ MyProfile/Setup  [button]", After(output, "tap Settings/Close"));
		}

		/// <summary>
		/// The same two flags are reached from the Option menu; this reply with flag 0 answers only
		/// the request carrying key=6.
		/// </summary>
		[Fact]
		public void MyProFileSettingShowsTheProfileAndTalkFlagsAndTogglesThem()
		{
			// Under these replies the test expects Profile on and Talk off, and a tap on Talk
			// turns it on.
			var output = new PlayerRun().Registered().Answer("userflag/get.key=6.json", "{\"status\":0,\"data\":{\"flag\":0}}")
				.Run(FromMain("tap Icons/Option", "tap Option/MyProFileSetting", "tap MyProFileSetting/Talk", "tap MyProFileSetting/Close"));

			var shown = Step(output, "tap Option/MyProFileSetting");
			Assert.Contains("+ MyProFileSetting/Profile  [toggle on]", shown);
			Assert.Contains("+ MyProFileSetting/Talk  [toggle off]", shown);
			Assert.Contains("+ MyProFileSetting/Talk  [toggle on]", Step(output, "tap MyProFileSetting/Talk"));
			Assert.Contains("+ Option/MyProFileSetting  [button]", Step(output, "tap MyProFileSetting/Close"));
		}

		/// <summary>
		/// One run covers help, a mismatched e-mail, a correct e-mail and the date page; a second
		/// run gets a -501 reply from setemail.
		/// </summary>
		[Fact]
		public void OptionOpensTheHelpAndItsPagesAndEmailRegistRegistersTheMailRefusingAMismatchOrATakenOne()
		{
			// The first Regist has two different addresses; Confirm is then typed again to match
			// Mail, and the second Regist succeeds.
			var output = new PlayerRun().Registered().Run(FromMain("tap Icons/Option", "tap Option/Help", "tap WebView/Close", "tap Option/EmailRegist",
				"type EmailRegist/Mail pico@example.com", "type EmailRegist/Confirm pico@example.jp", "tap EmailRegist/Regist", "tap DialogBox/OK",
				"type EmailRegist/Confirm pico@example.com", "tap EmailRegist/Regist", "tap DialogBox/OK", "tap EmailRegist/Close", "tap Option/GamedateProcedure"));
			// With the -501 reply the expected dialog says the address is already in use, and no
			// success message follows.
			var taken = new PlayerRun().Registered().Answer("user/setemail.json", "{\"status\":-501}").Run(FromMain("tap Icons/Option", "tap Option/EmailRegist",
				"type EmailRegist/Mail pico@example.com", "type EmailRegist/Confirm pico@example.com", "tap EmailRegist/Regist"));

			Assert.Contains("+ GameManager(Clone)/WebView/Url  \"http://api-alpha.example/ikepara_static/help.html\"", Step(output, "tap Option/Help"));
			// Before registering, the comment says that no address is registered yet.
			Assert.Contains("+ EmailRegist/Comment  \"メールアドレスはまだ登録されていません。\"", Step(output, "tap Option/EmailRegist"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"メールアドレスが一致しません。\"", Step(output, "tap EmailRegist/Regist"));
			// The inner After skips to the corrected Confirm, so the outer After lands on the
			// second Regist and not the mismatched first one.
			var registered = After(After(output, "type EmailRegist/Confirm pico@example.com"), "tap EmailRegist/Regist");
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"メールアドレスを登録しました。\"", registered);
			// After OK the comment shows the registered address itself.
			Assert.Contains("+ EmailRegist/Comment  \"pico@example.com\"", After(registered, "tap DialogBox/OK"));
			Assert.Contains("+ GamedateProcedure/SubNavi/Title  \"ゲーム起動日時申告\"", Step(output, "tap Option/GamedateProcedure"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"このメールアドレスはすでに使われています。\"", taken);
			Assert.DoesNotContain("登録しました", taken);
		}

		/// <summary>
		/// Runs without Registered and goes from the title's Support button straight to the date
		/// page.
		/// </summary>
		[Fact]
		public void SupportOpensTheGameStartDatePageAndComesBack()
		{
			// No TapToStart here: the run stays on the title screen and uses its Support menu.
			var output = new PlayerRun().Run("tap Agree", "wait 150", "tap Title/Support", "tap Option/GamedateProcedure", "tap GamedateProcedure/Close");

			Assert.Contains("+ GamedateProcedure/SubNavi/Title  \"ゲーム起動日時申告\"", output);
			// Close removes the date page.
			Assert.Contains("- GamedateProcedure/Close  [button]", After(output, "tap GamedateProcedure/Close"));
			// No Option row is removed anywhere in this run.
			Assert.DoesNotContain("- Option/", output);
		}

		/// <summary>
		/// One run writes a thread, tries to delete it from the list, opens it, replies, deletes a
		/// reply and reports a post.
		/// </summary>
		[Fact]
		public void BoardWritesAThreadOpensItWithItsRepliesRepliesDeletesOwnPostsAndReportsOthers()
		{
			var output = new PlayerRun().Registered().Run(FromProfile(
				"tap MyProfile/BBS", "tap Board/Write", "type BoardWrite/Text あたらしい書きこみ", "tap BoardWrite/Write",
				"tap Board(Clone)/Delete", "tap Board(Clone)", "tap Comment/Reply", "type CommentWrite/Text へんしん", "tap CommentWrite/Write",
				"tap Reply(Clone)/Delete", "tap DialogBox/Yes", "tap Thread(Clone)/Report", "tap DialogBox/Yes"));

			// The board list shows the thread's reply count before anything is written.
			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)/CommentNum  \"コメント1件\"", output);
			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)/Name  \"ハナコ\"", After(output, "tap BoardWrite/Write"));
			// In the list the Delete button of the run's own post is printed as taking no touch.
			Assert.Contains("? Board(Clone)/Delete takes no touch", output);
			Assert.Contains("+ BBS/Comment/Scroll/Content/Reply(Clone)/Text  \"ありがとう！\"", After(output, "tap Board(Clone)"));
			Assert.Contains("+ BBS/Comment/Scroll/Content/Thread(Clone)/Text  \"おへや、かわいいね！\"", After(output, "tap CommentWrite/Write"));
			// Deleting the reply, after Yes, removes its text from the comment list.
			Assert.Contains("- BBS/Comment/Scroll/Content/Reply(Clone)/Text  \"ありがとう！\"", After(output, "tap Reply(Clone)/Delete"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"通報しました。\"", After(output, "tap Thread(Clone)/Report"));
		}

		/// <summary>
		/// Makes the first board page claim a next page and builds that page from the same file.
		/// </summary>
		[Fact]
		public void BoardLoadsItsNextPageOnScroll()
		{
			var run = new PlayerRun().Registered();
			var list = File.ReadAllText(Path.Combine(run.ServerData, "userbbs", "list.json"));
			// Both Replace calls need the file's exact spacing and text; otherwise the page-2
			// content equals page 1 and the assertions fail.
			run.Answer("userbbs/list.json", list.Replace("\"next_page\": 0", "\"next_page\": 1"));
			// Page 2 is page 1 with the id 300 changed to 299 and its text changed, so the
			// appended row can be told apart.
			run.Answer("userbbs/list.page=2.json", list.Replace("\"id\": 300", "\"id\": 299").Replace("はじめまして。よろしくね！", "まえの書きこみ"));

			var output = run.Run(FromProfile("tap MyProfile/BBS", "drag Board/Scroll 0,300"));

			// Nothing from page 2 may show before the drag.
			Assert.DoesNotContain("まえの書きこみ", output.Substring(0, output.IndexOf("> drag")));
			// The loaded post is appended after page 1's rows as Board(Clone)[3].
			Assert.Contains("+ BBS/Board/Scroll/Content/Board(Clone)[3]/Text  \"まえの書きこみ\"", After(output, "drag Board/Scroll 0,300"));
		}

		/// <summary>
		/// The favorite list opens from a friend's profile. Its first page claims a next page, and
		/// the drag loads it.
		/// </summary>
		[Fact]
		public void FavoriteListsTheAliensLikedTalksAndLoadsTheNextPageWhenScrolled()
		{
			// Each talk page holds one entry; the second says next_page 0, so it is the last.
			var output = new PlayerRun().Registered()
				.Answer("talk/finelist.json", "{\"status\":0,\"data\":{\"timeline\":[{\"id\":9102,\"user_id\":10002,\"body_id\":2,\"talk_date\":\"2024-04-02 08:00:00\",\"talk\":\"モモ「おはよう」いいてんきだね。\"}],\"next_page\":1}}")
				.Answer("talk/finelist.page=2.json", "{\"status\":0,\"data\":{\"timeline\":[{\"id\":9101,\"user_id\":10002,\"body_id\":2,\"talk_date\":\"2024-04-01 19:00:00\",\"talk\":\"モモ「ごはん」おいしかった。\"}],\"next_page\":0}}")
				.Run(FromProfile("tap MyProfile/Friend", "tap Friend(Clone)/Name", "tap OtherProfile/Favorite", "drag Favorite/List/Scroll 0,300"));

			var opened = Step(output, "tap OtherProfile/Favorite");
			Assert.Contains("+ Favorite/AlienName  \"モモ\"", opened);
			Assert.Contains("+ Favorite/List/Scroll/Content/Talk(Clone)/Talk  \"モモ「おはよう」いいてんきだね。\"", opened);
			// The second page's talk must not be shown until the drag.
			Assert.DoesNotContain("ごはん", opened);
			Assert.Contains("+ Favorite/List/Scroll/Content/Talk(Clone)[2]/Talk  \"モモ「ごはん」おいしかった。\"", After(output, "drag Favorite/List/Scroll 0,300"));
		}
	}
}
