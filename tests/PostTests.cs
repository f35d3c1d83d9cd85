/*
 * Drives the player process through its post box and checks what it printed. Each test builds a
 * PlayerRun on a copy of the registered phone save and may override server answers with Answer. It
 * then appends its commands to one of two fixed routes with Then, runs the process, and slices the
 * output with From so an assertion sees only lines printed from a given command on. Each PlayerRun
 * gets new temporary folders, so tests share nothing, while two Run calls on one PlayerRun share
 * the phone storage and whatever the game saved there.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The post: notices, presents and trades, each job run from the player's start through MyPage's post box, on the
	/// server stand-in's post: two notices, five presents, two trades on page 1 (ハナコ's to answer, タロウ's answer to approve)
	/// and one on page 2 (ours to ハナコ, waiting).
	/// </summary>
	public class PostTests
	{
		/// <summary>
		/// Route from a cold start to the player's own post box; tests on it expect the MyTabs tab
		/// set.
		/// </summary>
		static readonly string[] ToPost = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap RoomView/Post", "wait 30" };
		/// <summary>
		/// Route to another user's post box: a random visit through Kouryu comes before the post is
		/// opened, so the OtherTabs set shows instead.
		/// </summary>
		static readonly string[] ToOthersPost = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap Kouryu/Open", "tap Kouryu/Buttons/Random", "wait 90",
			"tap RoomView/Post", "wait 30" };
		/// <summary>
		/// Both answers carry outer status 0 and differ only in the inner status, 0 for Done and -1
		/// for Refused; tests register them under the API paths whose outcome they expect.
		/// </summary>
		const string Done = "{\"status\":0,\"data\":{\"status\":0}}";
		const string Refused = "{\"status\":0,\"data\":{\"status\":-1}}";

		/// <summary>
		/// Concat builds a new array, so a test never changes the shared static routes.
		/// </summary>
		static string[] Then(string[] way, params string[] commands) { return way.Concat(commands).ToArray(); }

		/// <summary>What the run printed from the command on.</summary>
		static string From(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		[Fact]
		public void ANoticeOpensItsPageAndStaysReadInTheSave()
		{
			// One PlayerRun serves both runs, so the second process starts on the storage the
			// first one left behind.
			var run = new PlayerRun().Registered();
			var output = run.Run(Then(ToPost, "tap Item(Clone)[2]", "tap WebView/Close"));
			var again = run.Run(ToPost);

			Assert.Contains("+ PostRoot/MyTabs/PostNotice  [toggle on]", output);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)/Title  \"メンテナンスのおしらせ\"", output);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[2]/Category  [image post_notice_2]", output);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[2]/New/Label  \"NEW\"", output);
			// From cuts at the first "> " plus the command; if the command never printed, IndexOf
			// gives -1 and Substring throws, failing the test.
			Assert.Contains("+ GameManager(Clone)/WebView/Url  \"http://api-alpha.example/news/21.html\"", From(output, "tap Item(Clone)[2]"));
			Assert.Contains("- PostRoot/List/Scroll/Content/Item(Clone)[2]/New/Label  \"NEW\"", From(output, "tap WebView/Close"));
			// In the second run the first notice is still new while nothing names the second
			// item's marker, so its read state came from the save.
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)/New/Label  \"NEW\"", again);
			Assert.DoesNotContain("Item(Clone)[2]/New", again);
		}

		[Fact]
		public void PresentsShowTheirTermAndReceivingOneOrAllAddsLevelCoinsAndItems()
		{
			var run = new PlayerRun().Registered();
			// Tomorrow at 12:00 by the local clock, in the list's timestamp format, so the term
			// label that depends on the current day is tied to the day the test runs.
			var tomorrow = DateTime.Now.Date.AddDays(1).AddHours(12).ToString("yyyy-MM-dd HH:mm:ss");
			// Reads the list the constructor already copied into ServerData, swaps one timestamp
			// and writes it back; receiving the present with id 62 is answered Refused, and the
			// refusal dialog is expected after tapping the second item.
			run.Answer("presentbox/list.json", File.ReadAllText(Path.Combine(run.ServerData, "presentbox", "list.json")).Replace("2099-04-30 23:59:59", tomorrow))
				.Answer("presentbox/receive.id=62.json", Refused);
			// Receives the second present (refused), the fourth, then all the rest, then opens a
			// trade reply's picker on the Room tab and holds its first item to show its detail.
			var output = run.Run(Then(ToPost, "tap MyTabs/PostPresent", "tap Item(Clone)[2]", "tap PostPresentDetail/Yes", "tap DialogBox/OK",
				"tap Item(Clone)[4]", "tap PostPresentDetail/Yes", "tap DialogBox/OK", "tap PostRoot/Bottom", "tap DialogBox/OK",
				"tap MyTabs/PostTrade", "tap Reciver(Clone)", "tap PostTradeDetail/Trade", "wait 60", "tap Types/Room", "hold Grid/Item(Clone) 30"));

			var box = From(output, "tap MyTabs/PostPresent");
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)/Name  \"アポロコイン x 100\\nログインボーナス\"", box);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)/Time  \"無期限\"", box);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[2]/Time  \"きょうまで\"", box);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[3]/Time  \"期限なし\"", box);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[4]/Time  \"2099/12/31まで\"", box);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[5]/Time  \"期限切れ\"", box);
			Assert.Contains("+ PostRoot/Bottom/Label  \"一括受取り\"", box);
			Assert.Contains("/DialogBox/Message  \"受け取りに失敗しました。\\nまたあとで試してください。\"", From(output, "tap Item(Clone)[2]"));
			Assert.Contains("+ PostPresentDetail/Message  \"けいけんち\\n50個\\n\\n受け取りますか？\"", From(output, "tap Item(Clone)[4]"));
			// Once the fourth present is received its row goes, so the row after it moves up to
			// index 4.
			var one = From(output, "tap Item(Clone)[4]");
			Assert.Contains("+ Main/Canvas/INFO0::PostRoot/Level/Next  \"あと\\n70\"", one);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Item(Clone)[4]/Name  \"アポロコイン x 10\\nおわびのコイン\"", one);
			var all = From(output, "tap PostRoot/Bottom");
			Assert.Contains("/DialogBox/Message  \"アポロコイン x 100\\nロングヘア x 1\\nまるいベッド x 1\\nアポロコイン x 10\\n\\n受取りました。\"", all);
			Assert.Contains("+ Main/Canvas/INFO0::PostRoot/Coin/Value  \"1310\"", all);
			Assert.Contains("+ PostRoot/List/Nothing  \"とどいているものはありません\"", all);
			// The held furniture's detail reads 3 after the presents were taken.
			Assert.Contains("+ ItemDetail/Num  \"3\"", From(output, "hold Grid/Item(Clone)"));
			// Run joins stdout and stderr, so an exception printed on either fails the test.
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void TradesLoadPageByPageAndAreApprovedAnsweredWithTheItemsPickedAndWithdrawn()
		{
			// The plain response path answers Refused and the one with item_list=2-205-1002
			// answers Done; the reply is expected to succeed after picking the first Room item.
			// Each drag by 0,300 scrolls the trade list to load its next page.
			var output = new PlayerRun().Registered().Answer("simpleexchange/response.json", Refused).Answer("simpleexchange/response.item_list=2-205-1002.json", Done)
				.Run(Then(ToPost, "tap MyTabs/PostTrade", "drag PostRoot/List/Scroll 0,300", "tap Sender(Clone)", "tap PostTradeDetail/Trade", "tap DialogBox/OK",
				"tap Reciver(Clone)", "tap PostTradeDetail/Trade", "wait 60", "tap Types/Room", "tap Grid/Item(Clone)", "tap TradeSelect/Next", "tap TradeConfirm/Send",
				"tap DialogBox/OK", "drag PostRoot/List/Scroll 0,300", "tap Sender(Clone)[2]", "tap PostTradeDetail/Cancel", "tap DialogBox/Yes"));

			var list = From(output, "tap MyTabs/PostTrade");
			Assert.Contains("+ PostRoot/List/Scroll/Content/Reciver(Clone)/Name  \"ハナコさんから\"", list);
			Assert.Contains("+ PostRoot/List/Scroll/Content/Sender(Clone)/Name  \"タロウさんに\"", list);
			// The second Sender row is looked for after the first drag, which loads page 2.
			Assert.Contains("+ PostRoot/List/Scroll/Content/Sender(Clone)[2]/Message  \"まるいベッドはいかがですか？\"", From(output, "drag PostRoot/List/Scroll"));
			var approval = From(output, "tap Sender(Clone)");
			Assert.Contains("+ PostTradeDetail/Give/Item0  [image top_0103_m]", approval);
			Assert.Contains("+ PostTradeDetail/Get/Item0  [image light_0000001003_m]", approval);
			Assert.Contains("+ PostTradeDetail/Trade/Label  \"承認\"", approval);
			Assert.Contains("/DialogBox/Message  \"トレードを承認しました。\"", approval);
			var reply = From(output, "tap Reciver(Clone)");
			Assert.Contains("+ PostTradeDetail/Get/Item0  [image cheek_0107_m]", reply);
			Assert.Contains("+ PostTradeDetail/Trade/Label  \"返信\"", reply);
			Assert.Contains("+ TradeConfirm/List/Item(Clone)/Name  \"まるいベッド\"", reply);
			Assert.Contains("+ TradeConfirm/Send/Label  \"返信\"", reply);
			Assert.Contains("/DialogBox/Message  \"返信しました。\"", reply);
			// From picks the first DialogBox/OK, the one closing the approval, so the list with
			// the received trade must follow it.
			Assert.Contains("+ PostRoot/List/Scroll/Content/Reciver(Clone)/Name  \"ハナコさんから\"", From(output, "tap DialogBox/OK"));
			// The page-2 trade still awaits an answer: its button shows the waiting label, and
			// Cancel asks before withdrawing.
			var withdrawn = From(output, "tap Sender(Clone)[2]");
			Assert.Contains("+ PostTradeDetail/Trade/Label  \"返信待ち\"", withdrawn);
			Assert.Contains("/DialogBox/Message  \"トレードを取り下げしますか？\"", withdrawn);
			Assert.Contains("/DialogBox/Message  \"取り下げしました\"", From(output, "tap DialogBox/Yes"));
		}

		[Fact]
		public void ARequestToAnotherUserTakesAnItemAndAMessageOfAtMost120Characters()
		{
			// The phrase is 15 characters, so nine copies make 135, more than the 120 the input
			// keeps.
			var message = string.Concat(Enumerable.Repeat("しましまシャツはいかがですか？", 9));
			// Next with nothing picked and Send with no message must each raise a dialog before
			// the request with item_list=1-7-103 is answered Done.
			var output = new PlayerRun().Registered().Answer("simpleexchange/request.json", Refused).Answer("simpleexchange/request.item_list=1-7-103.json", Done)
				.Run(Then(ToOthersPost, "tap PostRoot/Bottom", "wait 60", "tap TradeSelect/Next", "tap DialogBox/OK", "tap Grid/Item(Clone)", "tap TradeSelect/Next",
				"tap TradeConfirm/Send", "tap DialogBox/OK", "type TradeConfirm/Message " + message, "tap TradeConfirm/Send", "tap DialogBox/OK"));

			Assert.Contains("+ PostRoot/OtherTabs/PostTrade  [toggle on]", output);
			Assert.Contains("+ PostRoot/Bottom/Label  \"申請\"", output);
			Assert.Contains("/DialogBox/Message  \"アイテムは選択されていません。\"", From(output, "tap TradeSelect/Next"));
			Assert.Contains("+ TradeConfirm/Send/Label  \"申請\"", output);
			// The first Send comes before any message is typed.
			Assert.Contains("/DialogBox/Message  \"メッセージが入力されていません。\"", From(output, "tap TradeConfirm/Send"));
			// Of the 135 typed characters only the first 120 show in the input.
			Assert.Contains("+ TradeConfirm/Message  [input \"" + message.Substring(0, 120) + "\"]", output);
			Assert.Contains("/DialogBox/Message  \"トレードを申請しました。\"", From(output, "type TradeConfirm/Message"));
			Assert.Contains("+ PostRoot/Bottom/Label  \"申請\"", From(output, "type TradeConfirm/Message"));
		}

		[Fact]
		public void ATradeTakesAtMostFiveItemsAndALongTapShowsTheFurnitureItself()
		{
			// Six inventory entries with ids 7 to 12 from Range(7, 6), all the same avatar, so a
			// sixth can be picked past the limit of five.
			var avatars = string.Join(",", Enumerable.Range(7, 6).Select(i => "{\"id\":" + i + ",\"user_id\":10001,\"avatar_id\":103,\"use_flag\":false,\"inventory_id\":" + i + "}"));
			var output = new PlayerRun().Registered().Answer("avatarbag/doublelist.json", "{\"status\":0,\"data\":{\"avatar_inventory\":[" + avatars + "]}}")
				.Run(Then(ToOthersPost, "tap PostRoot/Bottom", "wait 60", "tap Grid/Item(Clone)", "tap Grid/Item(Clone)[2]", "tap Grid/Item(Clone)[3]",
				"tap Grid/Item(Clone)[4]", "tap Grid/Item(Clone)[5]", "tap Grid/Item(Clone)[6]", "tap TradeSelect/Next", "tap DialogBox/OK",
				"tap Types/Room", "hold Grid/Item(Clone) 30"));

			Assert.Contains("/DialogBox/Message  \"5個以上は交換できません。\"", From(output, "tap TradeSelect/Next"));
			// The confirm screen never opens anywhere in the run.
			Assert.DoesNotContain("TradeConfirm", output);
			var detail = From(output, "hold Grid/Item(Clone)");
			Assert.Contains("+ ItemDetail/Name  \"まるいベッド\"", detail);
			Assert.Contains("+ ItemDetail/Info  \"ふかふかのまるいベッド。\"", detail);
		}
	}
}
