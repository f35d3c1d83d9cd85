/*
 * Drives the game through PlayerRun with scripted player commands (tap, hold, type, wait) and
 * asserts on the text each run returns. Scripts are built by Then, which appends steps to one of
 * the shared start paths. A test may replace server answers with Answer before Run. The output
 * echoes each command after "> ", so After and Between cut it down to what follows a given step
 * before Contains and DoesNotContain check the lines starting with "+" or "-" there.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Dress-up, items and the alien, each job run from the player's start.</summary>
	public class AvatarTests
	{
		/// <summary>
		/// Static initialisers run in textual order, so ToMain must stay above ToItemTop and
		/// ToFortune. Moved below them, Then would get a null start and throw at start.Length
		/// during type initialisation, failing every test in the class.
		/// </summary>
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };
		static readonly string[] ToItemTop = Then(ToMain, "tap BottomMenu/ItemTop");
		static readonly string[] ToFortune = Then(ToMain, "tap BottomMenu/Town", "wait 60", "tap Town/Street/RabbieHouse", "wait 60", "tap RabbieHouse/Balloon",
			"tap Buttons/Fortune", "tap Confirm/Yes", "wait 200");
		/// <summary>
		/// Stops at the title screen before TapToStart, for the flows reached from the title's own
		/// buttons.
		/// </summary>
		static readonly string[] ToTitle = { "tap Agree", "wait 150" };

		/// <summary>
		/// Returns a new array, start followed by commands, and leaves the shared start arrays
		/// unchanged; ToMain's 4 steps plus 1 give ToItemTop's 5.
		/// </summary>
		static string[] Then(string[] start, params string[] commands)
		{
			var all = new string[start.Length + commands.Length];
			start.CopyTo(all, 0);
			commands.CopyTo(all, start.Length);
			return all;
		}

		/// <summary>
		/// Cuts from the command's first echo to the end of the output, so an assertion on it also
		/// sees every later step, not just this one. A command that is never echoed makes IndexOf
		/// return -1, and Substring then throws ArgumentOutOfRangeException instead of failing an
		/// assertion. Matching is by prefix, so "tap FamilyTab/Tab(Clone)" would also find "tap
		/// FamilyTab/Tab(Clone)[2]".
		/// </summary>
		static string After(string output, string command)
		{
			return output.Substring(output.IndexOf("> " + command));
		}

		/// <summary>
		/// Keeps the text from the command's first echo up to the first echo of next after it. The
		/// search for next starts at the command's own echo, so a next that is a prefix of command
		/// gives an empty slice.
		/// </summary>
		static string Between(string output, string command, string next)
		{
			var after = After(output, command);
			return after.Substring(0, after.IndexOf("> " + next));
		}

		[Fact]
		public void DressUpPutsOnAPartColoursItChangesTheSkinAndSavesThatOutfit()
		{
			var saved = File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "body", "setavatarcode.json"));
			// Adds a bag entry, id 8 for avatar 107, right after the entry with inventory_id 7.
			// Replace returns the text unchanged when that exact spacing is not found, so the
			// extra entry would silently be missing.
			var withCheek = File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "avatarbag", "list.json")).Replace("\"inventory_id\": 7, \"gacha_name\": \"\"}",
				"\"inventory_id\": 7, \"gacha_name\": \"\"}, {\"id\": 8, \"status\": 1, \"user_id\": 10001, \"avatar_id\": 107, \"use_flag\": false, \"inventory_id\": 8}");
			// The bare setavatarcode.json answer holds only status 1, while the stock saved data
			// is given under the name carrying the whole avatar code. The saved message asserted
			// at the end depends on which of these the save receives.
			var output = new PlayerRun().Registered().Answer("body/setavatarcode.json", "{\"status\": 1}").Answer("avatarbag/list.json", withCheek)
				.Answer("body/setavatarcode.avatar_code=1-101-2,5-106-2,6-105,4-104.json", saved)
				.Run(Then(ToItemTop, "tap ItemTop/Coorde", "tap CategoryTab/Tab(Clone)[2]", "tap Row(Clone)/Bottom", "tap Color(Clone)[3]",
					"tap FamilyTab/Tab(Clone)[2]", "tap Row(Clone)/Bottom", "tap CategoryTab/Tab(Clone)[3]", "tap FamilyTab/Tab(Clone)[2]", "tap Row(Clone)/Top", "tap Row(Clone)/Top",
					"tap CategoryTab/Tab(Clone)[4]", "tap Row(Clone)[2]/Top", "tap Save", "tap DialogBox/Yes"));

			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)/Top/Icon  [image hair_0102_m]", After(output, "tap ItemTop/Coorde"));
			// After and Between find the first "tap Row(Clone)/Bottom" in the script, so this
			// slice covers only that first bottom-row tap, which must drop Top/Used and add
			// Bottom/Used.
			var hair = Between(output, "tap Row(Clone)/Bottom", "tap Color(Clone)[3]");
			Assert.Contains("- Coorde/ItemPanel/Items/Content/Row(Clone)/Top/Used  \"きている\"", hair);
			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)/Bottom/Used  \"きている\"", hair);
			Assert.Contains("- Coorde/ItemPanel/Items/Content/Row(Clone)/Top/Used  \"きている\"", Between(output, "tap CategoryTab/Tab(Clone)[3]", "tap CategoryTab/Tab(Clone)[4]"));
			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)[2]/Top/Used  \"きている\"", After(output, "tap Row(Clone)[2]/Top"));
			Assert.Contains("/DialogBox/Message  \"コーデをほぞんしました。\"", After(output, "tap DialogBox/Yes"));
			// Checked over the whole output: no line of any step may contain "! ".
			Assert.DoesNotContain("! ", output);
		}

		[Fact]
		public void AFavouriteOutfitIsPutOnAndDeleted()
		{
			var output = new PlayerRun().Registered().Run(Then(ToItemTop, "tap ItemTop/Coorde", "tap FamilyTab/Tab(Clone)[2]", "tap Row(Clone)/Top",
				"tap FamilyTab/Tab(Clone)", "tap FamilyTab/Tab(Clone)[2]", "tap FavoClose"));

			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)/Top/Icon  [image http://api-alpha.example/slotimage/body_1_1.png]", output);
			// The "\n" makes this match only the bare "tap FamilyTab/Tab(Clone)" step, not the
			// "[2]" steps that share its prefix.
			var worn = After(output, "tap FamilyTab/Tab(Clone)\n");
			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)/Top/Icon  [image hair_0106_m]", worn);
			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)/Bottom/Icon  [image top_0105_m]", worn);
			Assert.Contains("- Coorde/ItemPanel/Items/Content/Row(Clone)/Top/Icon  [image http://api-alpha.example/slotimage/body_1_1.png]", After(output, "tap FavoClose"));
		}

		[Fact]
		public void AnOutfitWithoutTopOrBottomIsNotSavedResetPutsItBackAndLeavingAsks()
		{
			var output = new PlayerRun().Registered().Run(Then(ToItemTop, "tap ItemTop/Coorde", "tap TakenOffButton", "tap Save", "tap DialogBox/OK",
				"tap ResetButton", "tap INFO0::Coorde/Back", "tap DialogBox/Yes"));

			var takenOff = After(output, "tap TakenOffButton");
			Assert.Contains("- Coorde/ItemPanel/Items/Content/Row(Clone)/Bottom/Icon  [image top_0103_m]", takenOff);
			Assert.Contains("- Coorde/ItemPanel/Items/Content/Row(Clone)[2]/Top/Icon  [image bottom_0104_m]", takenOff);
			Assert.Contains("/DialogBox/Message  \"トップスとボトムスをきせてください。\"", After(output, "tap Save"));
			Assert.Contains("+ Coorde/ItemPanel/Items/Content/Row(Clone)/Bottom/Icon  [image top_0103_m]", After(output, "tap ResetButton"));
			// The expected text has no closing quote, so only the start of the message is checked.
			Assert.Contains("/DialogBox/Message  \"きせかえをおわりますか？", After(output, "tap INFO0::Coorde/Back"));
			Assert.Contains("+ ItemTop/Coorde  [button]", After(output, "tap DialogBox/Yes"));
		}

		[Fact]
		public void ItemListFiltersThePartsAndTheFurnitureAndATapOpensTheDetail()
		{
			var output = new PlayerRun().Registered().Run(Then(ToItemTop, "tap ItemTop/ItemList", "tap Filters/WishList", "tap Filters/SameList",
				"tap Types/Room", "tap Grid/Item(Clone)[3]"));

			var wearing = After(output, "tap ItemTop/ItemList");
			Assert.Contains("+ ItemList/Grid/Item(Clone)/Icon  [image hair_0102_m]", wearing);
			Assert.Contains("+ ItemList/Grid/Item(Clone)[4]/Icon  [image skin_0101_m]", wearing);
			Assert.Contains("+ ItemList/Grid/Item(Clone)/Icon  [image cheek_0107_m]", After(output, "tap Filters/WishList"));
			Assert.Contains("+ ItemList/Grid/Item(Clone)/Icon  [image top_0103_m]", After(output, "tap Filters/SameList"));
			var placed = After(output, "tap Types/Room");
			Assert.Contains("+ ItemList/Filters/Wearing/Label  \"設置中\"", placed);
			Assert.Contains("+ ItemList/Grid/Item(Clone)[4]/Icon  [image pet_0000001005_m]", placed);
			Assert.Contains("+ ItemList/Grid/Item(Clone)[4]/Rare2  [image rare_r]", placed);
			var detail = After(output, "tap Grid/Item(Clone)[3]");
			Assert.Contains("+ ItemDetail/Name  \"まるいベッド\"", detail);
			Assert.Contains("+ ItemDetail/Info  \"ふかふかのまるいベッド。\"", detail);
			Assert.Contains("+ ItemDetail/Num  \"2\"", detail);
			Assert.Contains("+ ItemDetailView/Room/bed_0000001002(Clone)  [skeleton bed_0000001002 at 0, -40]", detail);
		}

		[Fact]
		public void ItemDetailShowsAWishedPartTakesItOffTheWishListAndMakesADuplicatePublic()
		{
			var output = new PlayerRun().Registered().Run(Then(ToItemTop, "tap ItemTop/ItemList", "tap Filters/WishList", "tap Grid/Item(Clone)",
				"tap ItemDetail/Wish", "tap ItemDetail/Close", "tap Filters/SameList", "tap Grid/Item(Clone)", "tap ItemDetail/Same"));

			// This finds the first "tap Grid/Item(Clone)", the one made under the wish-list
			// filter, not the later one under SameList.
			var wished = After(output, "tap Grid/Item(Clone)");
			Assert.Contains("+ ItemDetail/Title  \"しんちゃくアイテム\"", wished);
			Assert.Contains("+ ItemDetail/Name  \"ピンクのほっぺ\"", wished);
			Assert.Contains("+ ItemDetail/Num  \"0\"", wished);
			Assert.Contains("+ ItemDetail/Category  [image coorde_family_cheek]", wished);
			Assert.Contains("+ ItemDetail/Wish  [toggle on]", wished);
			Assert.Contains("+ ItemDetail/Wish  [toggle off]", After(output, "tap ItemDetail/Wish"));
			Assert.Contains("+ ItemDetail/Same  [toggle on]", After(output, "tap ItemDetail/Same"));
			Assert.DoesNotContain("DialogBox", output);
		}

		[Fact]
		public void ARefusedWishOrLockChangeIsSaidAndUndone()
		{
			// Both the wish-list removal and the lock change are answered with status 1, and the
			// assertions expect each to be reported as failed and its toggle to be put back.
			var output = new PlayerRun().Registered().Answer("wantlist/delete.json", "{\"status\": 1}").Answer("avatarbag/lockflag.json", "{\"status\": 1}")
				.Run(Then(ToItemTop, "tap ItemTop/ItemList", "tap Filters/WishList", "tap Grid/Item(Clone)", "tap ItemDetail/Wish", "tap DialogBox/OK",
					"tap ItemDetail/Close", "tap INFO0::ItemList/Back", "tap ItemTop/Coorde", "tap CategoryTab/Tab(Clone)[2]", "tap FamilyTab/Tab(Clone)[2]",
					"hold Row(Clone)/Bottom 30", "tap ItemDetail/Lock", "tap DialogBox/OK"));

			Assert.Contains("/DialogBox/Message  \"ほしいものリストからはずせませんでした。\"", After(output, "tap ItemDetail/Wish"));
			Assert.Contains("+ ItemDetail/Wish  [toggle on]", After(output, "tap DialogBox/OK"));
			Assert.Contains("+ ItemDetail/Name  \"エプロン\"", After(output, "hold Row(Clone)/Bottom 30"));
			Assert.Contains("+ ItemDetail/Title  \"おはなばたけ きせかえ\"", After(output, "hold Row(Clone)/Bottom 30"));
			Assert.Contains("/DialogBox/Message  \"ロックできませんでした。\"", After(output, "tap ItemDetail/Lock"));
			// Takes the last output line that mentions the Lock toggle's state, so it checks the
			// state left at the end, after the refusal. TrimEnd drops trailing whitespace such as
			// "\r", and Last throws InvalidOperationException if there is no such line.
			Assert.EndsWith("ItemDetail/Lock  [toggle off]", output.Split('\n').Last(line => line.Contains("ItemDetail/Lock  [")).TrimEnd());
		}

		[Fact]
		public void ItemTopOpensTheConsumablesComesBackAndOpensTheDressUp()
		{
			var output = new PlayerRun().Registered().Run(Then(ToItemTop, "tap ItemTop/Item", "tap INFO0::ConsumptionItemList/Back", "tap ItemTop/Coorde"));

			Assert.Contains("+ ConsumptionItemList/List/m_Content/Item(Clone)/Name  \"スタミナドリンク\"", After(output, "tap ItemTop/Item"));
			Assert.Contains("+ ItemTop/Coorde  [button]", After(output, "tap INFO0::ConsumptionItemList/Back"));
			Assert.Contains("- ItemTop/Coorde  [button]", After(output, "tap ItemTop/Coorde"));
			Assert.DoesNotContain("! ", output);
		}

		[Fact]
		public void AStaminaItemIsUsedAfterTheQuestionAndTheStaminaShowsIt()
		{
			var output = new PlayerRun().Registered().Run(Then(ToItemTop, "tap ItemTop/Item", "tap Item(Clone)", "tap DialogBox/Yes"));

			Assert.Contains("/DialogBox/Message  \"スタミナドリンクを使いますか？\"", output);
			// The "\\n" is a backslash and an n in the output text, not a line break; the numbers
			// show stamina going from 30 to 50.
			Assert.Contains("/DialogBox/Message  \"スタミナが回復しました。\\n30 → 50\"", output);
			Assert.Contains("+ Main/Canvas/INFO0::ConsumptionItemList/Stamina/Value  \"50 / 50\"", output);
			Assert.Contains("+ ConsumptionItemList/List/m_Content/Item(Clone)/Num  \"x 1\"", output);
		}

		[Fact]
		public void ARefusedUseKeepsTheItemAndTheStamina()
		{
			var output = new PlayerRun().Registered().Answer("item/use.json", "{\"status\":-1}")
				.Run(Then(ToItemTop, "tap ItemTop/Item", "tap Item(Clone)", "tap DialogBox/Yes"));

			Assert.Contains("/DialogBox/Message  \"アイテムを使えませんでした。\"", output);
			// These two checks cover the whole output, so neither "x 1" nor "50 / 50" may appear
			// at any step.
			Assert.DoesNotContain("Num  \"x 1\"", output);
			Assert.DoesNotContain("\"50 / 50\"", output);
		}

		[Fact]
		public void DeviceChangeSendsTheMailThenTakesTheCode()
		{
			// The first Send has only one address, the second a mismatching one and the third a
			// matching one. On the title screen the first Send comes before any code is typed and
			// the second comes after 482913, giving the messages below in that order.
			var output = new PlayerRun().Registered().Run(Then(ToTitle,
				"tap Title/Support", "tap Option/ModelChange", "type ModelChange/Email1 pico@example.jp", "tap ModelChange/Send", "tap DialogBox/OK",
				"type ModelChange/Email2 pico@example.com", "tap ModelChange/Send", "tap DialogBox/OK",
				"type ModelChange/Email2 pico@example.jp", "tap ModelChange/Send", "tap DialogBox/OK", "tap Option/Close",
				"tap Title/ModelChange", "tap ModelChangeStart/Send", "tap DialogBox/OK", "type ModelChangeStart/Code 482913", "tap ModelChangeStart/Send", "tap DialogBox/OK"));

			Assert.Contains("/DialogBox/Message  \"確認のため、もう一度メールアドレスを入力してください。\"", output);
			Assert.Contains("/DialogBox/Message  \"メールアドレスが一致しません。\"", output);
			Assert.Contains("/DialogBox/Message  \"機種変更コードをメールで送りました。\\n届いたコードをタイトル画面の「機種変更」で入力してください。\"", output);
			Assert.Contains("/DialogBox/Message  \"正しい番号を入力してください\"", output);
			Assert.Contains("/DialogBox/Message  \"機種変成功しました。\"", output);
			// After reaches the end of the output, so the Send button may be removed at the Send
			// tap or at the OK after it, not necessarily on typing.
			Assert.Contains("- ModelChangeStart/Send  [button]", After(output, "type ModelChangeStart/Code 482913"));
		}

		[Fact]
		public void DeviceChangeShowsTheServersRefusals()
		{
			var output = new PlayerRun().Registered()
				.Answer("changeuuid/sendchangemail.json", "{\"status\":-14}").Answer("option/changeuuid.json", "{\"status\":-1}")
				.Run(Then(ToTitle, "tap Title/Support", "tap Option/ModelChange", "type ModelChange/Email1 pico@example.jp", "type ModelChange/Email2 pico@example.jp",
					"tap ModelChange/Send", "tap DialogBox/OK", "tap ModelChange/Return", "tap Option/Close",
					"tap Title/ModelChange", "type ModelChangeStart/Code 000000", "tap ModelChangeStart/Send", "tap DialogBox/OK"));

			Assert.Contains("/DialogBox/Message  \"このメールアドレスは登録されていません。\"", output);
			Assert.Contains("/DialogBox/Message  \"機種変失敗しました。正しい番号を入力してください\"", output);
			// Unlike the accepted code in DeviceChangeSendsTheMailThenTakesTheCode, the refused
			// code must never remove the Send button.
			Assert.DoesNotContain("- ModelChangeStart/Send  [button]", output);
		}

		[Fact]
		public void ADeviceChangeOnANewInstallLogsInAsTheMovedUserNowAndAtTheNextStart()
		{
			// No Registered() call here. login.json is answered from an error data file, while the
			// login named with the uuid gets the stock login data.
			var run = new PlayerRun().Answer("login/login.json", "@errors/login-restart.json")
				.Answer("login/login.uuid=0b1c2d3e-4f50-6172-8394-a5b6c7d8e9f0.json", File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "login", "login.json")));
			var moved = run.Run(Then(ToTitle, "tap Title/ModelChange", "type ModelChangeStart/Code 482913", "tap ModelChangeStart/Send", "tap DialogBox/OK",
				"tap TapToStart", "wait 400"));
			// The same PlayerRun runs a second time without any device-change steps, so its MyPage
			// assertion rests on what the first run left in this run object.
			var next = run.Run(Then(ToTitle, "tap TapToStart", "wait 400"));

			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage  [button]", After(moved, "tap TapToStart"));
			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage  [button]", next);
		}

		[Fact]
		public void FortuneSendsTheTappedCardShowsTheStarsAndTalksAndKeepsTheDaysResult()
		{
			// The bare getfortune.json answer refuses with -1, and the stock fortune is given only
			// under the name with card=1. The tapped Card2 must therefore reach that answer for
			// the stars below to show, as ARefusedFortuneShowsNoStarsAndIsNotKept shows what the
			// bare answer alone gives.
			var output = new PlayerRun().Registered().Answer("talk/getfortune.json", "{\"status\":-1}")
				.Answer("talk/getfortune.card=1.json", File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "talk", "getfortune.json")))
				.Run(Then(ToFortune, "tap Fortune/Card2", "wait 100", "tap Result/Close", "tap Buttons/FortuneResult"));

			var result = Between(output, "tap Fortune/Card2", "tap Result/Close");
			Assert.Contains("+ Fortune/Result/Title  \"テストさんのうらない結果\"", result);
			Assert.Contains("+ Fortune/Result/Total/Stars/Star4  \"★\"", result);
			// Star4 present and Star5 absent together pin the total at four stars.
			Assert.DoesNotContain("Total/Stars/Star5", result);
			Assert.Contains("+ Fortune/Result/Money/Talk  \"むだづかいに気をつけてね。\"", result);
			var closed = Between(output, "tap Result/Close", "tap Buttons/FortuneResult");
			Assert.Contains("- RabbieHouse/Buttons/Fortune  [button]", closed);
			Assert.Contains("+ RabbieHouse/Buttons/FortuneResult  [button]", closed);
			var kept = After(output, "tap Buttons/FortuneResult");
			Assert.Contains("+ Fortune/Result/Work/Talk  \"がんばりがみとめられる日！\"", kept);
			// Reopening through FortuneResult shows the kept result directly, with no
			// Fortune/Confirm step.
			Assert.DoesNotContain("Fortune/Confirm", kept);
		}

		[Fact]
		public void ARefusedFortuneShowsNoStarsAndIsNotKept()
		{
			var output = new PlayerRun().Registered().Answer("talk/getfortune.json", "{\"status\":-1}")
				.Run(Then(ToFortune, "tap Fortune/Card2", "wait 100", "tap Result/Close"));

			var result = Between(output, "tap Fortune/Card2", "tap Result/Close");
			Assert.Contains("+ Fortune/Result/Total/Talk  \"\"", result);
			Assert.DoesNotContain("Stars/Star", result);
			Assert.DoesNotContain("FortuneResult", After(output, "tap Result/Close"));
		}

		[Fact]
		public void ANewAlienAtStartIsSentThePickedTypeAndNameShowsItsRoomAndIsOnMyPage()
		{
			var bodies = File.ReadAllText(Path.Combine(PlayerRun.Root, "tests", "data", "mypage", "bodies.json"));
			// Blanks the name "ルナ" and turns init_flag off for room 102 in the copied body list.
			// Replace leaves the text unchanged if either pattern is missing.
			var delivered = bodies.Replace("\"name\": \"ルナ\"", "\"name\": \"\"").Replace("\"room_id\": 102, \"init_flag\": true", "\"room_id\": 102, \"init_flag\": false");
			// The bare setchara and setname answers refuse with -2, while those named chara=2 and
			// name=モモ accept. The script taps Dialog/NO on the first type, confirms the second and
			// then types モモ.
			var output = new PlayerRun().Registered().Answer("user/getbodylist.json", delivered).Answer("room/getroomlist.json", "@mypage/rooms.json")
				.Answer("body/setchara.json", "{\"status\":-2}").Answer("body/setchara.chara=2.json", "{\"status\":0}")
				.Answer("body/setname.json", "{\"status\":-2}").Answer("body/setname.name=モモ.json", "{\"status\":0}")
				.Run(Then(ToMain, "wait 100", "tap LeftBalloon", "wait 100", "tap RightBalloon", "tap Type(Clone)", "tap Dialog/NO", "tap Type(Clone)[2]", "tap Dialog/OK",
					"wait 90", "tap Start", "type Name モモ", "tap Start", "wait 30", "tap AddAlienRoom/Screen", "wait 100", "tap RightBalloon", "tap MyPage/Arrows/Right"));

			Assert.Contains("+ AddAlienGetNew/Dialog/Title  \"げんきタイプ\"", After(output, "tap Type(Clone)[2]"));
			Assert.DoesNotContain("AddAlienName/Name", Between(output, "tap Start", "type Name"));
			var room = Between(output, "type Name", "tap AddAlienRoom/Screen");
			Assert.Contains("+ AddAlienRoom/Title  \"モモのおへやができたよ！\"", room);
			Assert.Contains("+ AddAlienRoom/Room/Items/light_0000001003(Clone)  [skeleton light_0000001003 at -160, -120]", room);
			// Before the right arrow MyPage must still show ピコ's room; the new alien appears only
			// after the arrow.
			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", Between(output, "tap AddAlienRoom/Screen", "tap MyPage/Arrows/Right"));
			var next = After(output, "tap MyPage/Arrows/Right");
			Assert.Contains("+ MyPage/AlienName  \"モモ のへや\"", next);
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at -160, -120]", next);
			Assert.DoesNotContain("! ", output);
		}

		[Fact]
		public void DebugAnimationFromMyPagePlaysEachMotionAndSkinColourRoundAndGoesBack()
		{
			var output = new PlayerRun().Registered().Run(Then(ToMain, "tap Icons/Debug", "tap Debugs/Animation", "wait 60",
				"tap DebugAnimation/Previous", "tap DebugAnimation/Next", "tap DebugAnimation/Next", "tap DebugAnimation/PreviousColor", "tap DebugAnimation/NextColor",
				"tap DebugAnimation/Back"));

			// Previous from the opening motion shows "31_mission_comp3_lvUp".
			Assert.Contains("+ DebugAnimation/Motion  \"31_mission_comp3_lvUp\"", After(output, "tap DebugAnimation/Previous"));
			var motions = Between(output, "tap DebugAnimation/Next", "tap DebugAnimation/PreviousColor");
			Assert.Contains("+ DebugAnimation/Motion  \"stop\"", motions);
			Assert.Contains("+ DebugAnimation/Alien/Avatar/Skeleton  [spine stay]", motions);
			// PreviousColor shows 3 and NextColor then shows 0, so the colour index runs from 3
			// round to 0.
			Assert.Contains("+ DebugAnimation/Color  \"3\"", After(output, "tap DebugAnimation/PreviousColor"));
			Assert.Contains("+ DebugAnimation/Color  \"0\"", After(output, "tap DebugAnimation/NextColor"));
			var back = After(output, "tap DebugAnimation/Back");
			Assert.Contains("- DebugAnimation/Back  [button]", back);
			// Back must remove the debug screen and leave MyPage's alien in "stay" with
			// "face_stop".
			Assert.Contains("+ RoomView/Swipe/MyAlien/Avatar  [spine stay, face_stop]", back);
			Assert.DoesNotContain("! ", output);
		}
	}
}
