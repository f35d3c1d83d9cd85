/*
 * Drives the alien's talk page, its cheer tab and the timeline from launch, and checks the printed
 * screen lines. Each test joins a start path (ToTalk or ToTimeline) with its own commands through
 * Then. Some tests first replace server replies with Answer to reach refusals, failures, an empty
 * list or missing tickets. From cuts the output at a command's first echo, so an assertion sees
 * only what came after it.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Talk, its cheer page and the timeline, each job run from the player's start.</summary>
	public class TalkTests
	{
		/// <summary>
		/// Start path for a registered player to the talk page; the last wait lets the page load
		/// before the next command.
		/// </summary>
		static readonly string[] ToTalk = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap BottomMenu/talk", "wait 100" };
		/// <summary>
		/// Same start, ending on the Timeline tab without a wait.
		/// </summary>
		static readonly string[] ToTimeline = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap BottomMenu/Timeline" };

		/// <summary>
		/// Appends the test's commands to a start path and returns a new array, so the shared start
		/// arrays are never changed.
		/// </summary>
		static string[] Then(string[] way, params string[] commands) { return way.Concat(commands).ToArray(); }

		/// <summary>What the run printed from the command on.</summary>
		static string From(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		/// <summary>
		/// Taps the balloon and the avatar, types a long word, picks a category, confirms the
		/// teaching and checks the new balloon text and the ticket count.
		/// </summary>
		[Fact]
		public void TheAlienSaysWhatItWasTaughtMovesWhenTappedAndLearnsAWordInTheCategoryPicked()
		{
			// CategoryButton_1 and then CategoryButton_2 are tapped; only the Yes after them
			// teaches the word.
			var output = new PlayerRun().Registered().Run(Then(ToTalk, "tap Balloon", "wait 60", "tap Talk/Avatar",
				"type Word こんにちはこんにちはこんにちは", "tap Teach", "tap CategoryButton_1", "tap CategoryButton_2", "tap DialogBox/Yes", "wait 100"));

			Assert.Contains("+ TalkTeach/Balloon/Text  \"テスト、おかえり！きょうは「ありがとう」をおぼえたよ。\"", output);
			// From matches the echo without its newline, so it could also stop at a longer command
			// that starts with the same text. The avatar animation is expected to be happy,
			// surprise or shy.
			Assert.Matches(@"\+ Talk/Avatar  \[spine (happy|surprise|shy)", From(output, "tap Talk/Avatar"));
			// The word field keeps twelve characters: こんにちは typed three times (15 characters)
			// shows as こんにちはこんにちはこん.
			Assert.Contains("+ TalkTeach/Word  [input \"こんにちはこんにちはこん\"]", output);
			Assert.Contains("+ TalkTeach/CategoryList/Content/CategoryButton_2  \"すきなもの\"", output);
			Assert.Contains("+ TalkTeach/CategoryList/Content/CategoryButton_3  \"おやすみ\"", output);
			// The confirm dialog names the word as こんにちは.
			Assert.Contains("/DialogBox/Message  \"「こんにちは」でおしえますか？\"", output);
			// The ticket count is expected to read 2 after a successful teaching.
			Assert.Contains("+ Main/Canvas/INFO0::Talk/Ticket/Value  \"2\"", output);
			Assert.Contains("+ TalkTeach/Balloon/Text  \"こんにちは！あたらしいことば、おぼえたよ。\"", output);
			// No line of the run may contain the text Exception.
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void TheAlienAnswersTheCheerPickedInItsBalloon()
		{
			// Opens the cheer tab, picks category 7, confirms it, then taps the balloon and OK.
			var output = new PlayerRun().Registered().Run(Then(ToTalk, "tap Tabs/TalkCheer", "tap CategoryButton_7", "tap Confirm/Yes", "wait 100", "tap Balloon", "tap OK"));

			Assert.Contains("+ Main/Canvas/INFO0::Talk/Title  \"おうえん\"", output);
			Assert.Contains("+ TalkCheer/Confirm/Category  \"ほめて\"", output);
			Assert.Contains("+ TalkCheer/Balloon/Text  \"がんばれ、テスト！ピコがついてるよ。\"", output);
			// After OK the category list is shown again.
			Assert.Contains("+ TalkCheer/CategoryList/Content/CategoryButton_7  \"ほめて\"", From(output, "tap OK"));
		}

		[Fact]
		public void TheTimelineListsEveryonesTalksLikesAndUnlikesReportsAndShowsTheLikedOnes()
		{
			// The first item is liked and the third, already liked, is unliked before a report and
			// the switch to the liked tab.
			var output = new PlayerRun().Registered().Run(Then(ToTimeline,
				"tap Item(Clone)/Fine", "tap Item(Clone)[3]/Fine", "tap Report", "tap DialogBox/Yes", "tap Tabs/Fine"));

			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)/Talk  \"ピコ「ありがとう」っていうとうれしくなるね。\"", output);
			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)/Time  \"2024-04-02 09:30\"", output);
			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)/New  \"NEW\"", output);
			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)[2]/Report  [button]", output);
			// A tap on the first item's Fine turns its image to fine_on.
			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)/Fine  [image fine_on]", From(output, "tap Item(Clone)/Fine"));
			// A tap on the third item's Fine turns its image to fine_off.
			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)[3]/Fine  [image fine_off]", From(output, "tap Item(Clone)[3]/Fine"));
			Assert.Contains("/DialogBox/Message  \"通報しました。\"", output);
			var liked = From(output, "tap Tabs/Fine");
			Assert.Contains("+ Timeline/List/Scroll/Content/Item(Clone)/Talk  \"ピコ「おやすみ」またあしたね。\"", liked);
			// The liked tab drops the second item from the list.
			Assert.Contains("- Timeline/List/Scroll/Content/Item(Clone)[2]/Talk", liked);
		}

		[Fact]
		public void TeachingRefusesAnEmptyWordAndSendsAUserWithoutWordTicketsToTheShop()
		{
			var run = new PlayerRun().Registered();
			// Sets the ticket count to 0 in the item list reply; the Replace needs the file's
			// exact text "\"count\": 3".
			run.Answer("item/list.json", File.ReadAllText(Path.Combine(run.ServerData, "item", "list.json")).Replace("\"count\": 3", "\"count\": 0"));
			// The first Teach has no word typed; then the word is typed, Teach is tapped, and the
			// shop prompt is answered Yes.
			var output = run.Run(Then(ToTalk, "tap Balloon", "tap Teach", "type Word ありがとう", "tap Teach", "tap DialogBox/Yes"));

			// An empty word must not open the category list.
			Assert.DoesNotContain("CategoryList/Message", output);
			// The message holds a literal backslash-n, written in C# as a double backslash.
			Assert.Contains("/DialogBox/Message  \"ことばチケットがありません。\\nショップで買いますか？\"", output);
			// Yes on the prompt goes to the shop list with its Coin button.
			Assert.Contains("+ ShopList/Coin  [button]", From(output, "tap DialogBox/Yes"));
		}

		/// <summary>
		/// All three runs teach the same word with gettalk failing; they differ in the registtalk
		/// or gettalkid reply.
		/// </summary>
		[Fact]
		public void TheAlienSaysWhyAWordWasRefusedAndFallsBackToTheWordWhenItCannotSayIt()
		{
			// CategoryButton_1 is tapped twice before the teaching is confirmed.
			string[] teach = Then(ToTalk, "type Word こんにちは", "tap Teach", "tap CategoryButton_1", "tap CategoryButton_1", "tap DialogBox/Yes", "wait 100");
			// A -401 reply from registtalk shows the refusal balloon, and the ticket count must
			// not drop to 2.
			var refused = new PlayerRun().Registered().Answer("talk/gettalk.json", "{\"status\":-1}").Answer("talk/registtalk.json", "{\"status\":-401}").Run(teach);
			// A -1 reply from registtalk shows the failure balloon instead.
			var failed = new PlayerRun().Registered().Answer("talk/gettalk.json", "{\"status\":-1}").Answer("talk/registtalk.json", "{\"status\":-1}").Run(teach);
			// When only gettalkid fails, the teaching still counts: the balloon repeats the word
			// and the ticket count drops to 2.
			var unsaid = new PlayerRun().Registered().Answer("talk/gettalk.json", "{\"status\":-1}").Answer("talk/gettalkid.json", "{\"status\":-1}").Run(teach);

			Assert.Contains("+ TalkTeach/Balloon/Text  \"そのことばはおしえられないよ。\"", refused);
			Assert.DoesNotContain("INFO0::Talk/Ticket/Value  \"2\"", refused);
			Assert.Contains("+ TalkTeach/Balloon/Text  \"ことばをおぼえられなかったよ…\"", failed);
			Assert.Contains("+ TalkTeach/Balloon/Text  \"「こんにちは」、おぼえたよ！\"", unsaid);
			Assert.Contains("+ Main/Canvas/INFO0::Talk/Ticket/Value  \"2\"", unsaid);
		}

		[Fact]
		public void TheTimelineSaysWhenItIsEmptyAndWhenAReportFails()
		{
			// An empty timeline array shows the list's Nothing text.
			var empty = new PlayerRun().Registered().Answer("talk/gettimeline.json", "{\"status\":0,\"data\":{\"timeline\":[],\"next_page\":0}}").Run(ToTimeline);
			// A report with a -1 reply shows the failure dialog.
			var refused = new PlayerRun().Registered().Answer("violationreport/report.json", "{\"status\":-1}").Run(Then(ToTimeline, "tap Report", "tap DialogBox/Yes"));

			Assert.Contains("+ Timeline/List/Nothing  \"まだ ことばがありません\"", empty);
			Assert.Contains("/DialogBox/Message  \"通報できませんでした。\"", refused);
		}
	}
}
