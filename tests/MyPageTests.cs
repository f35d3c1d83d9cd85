/*
 * Drives a registered player to MyPage and checks what the room screen gains and loses as the user
 * does things there. The user feeds the pet, switches aliens, visits another user, and opens the
 * diary, menus and Town's RabbieHouse; the user also takes a photo and uses the debug buttons.
 * Each test replays ToMain and its own commands through Run. Server paths are overridden with
 * Answer bodies written inline, read from tests/data/mypage through Data, or taken from the server
 * data files through Server with one Replace. After and Between cut the output at the first "> "
 * line of a command. Several tests run two or three separate players and compare their outputs.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// MyPage, the page Main opens first, each job run from the player's start on the server stand-in's home: the room
	/// 101 (house, diary, bed, pet at 3/10), the alien ピコ and one unread news mail; a visit goes to ハナコ's alien モモ.
	/// </summary>
	public class MyPageTests
	{
		/// <summary>
		/// This ends with wait 140, so After(output, "wait 140") lands here, the first such step in
		/// every script, and shows MyPage's first build.
		/// </summary>
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 140" };

		/// <summary>
		/// ToMain always runs first, so every command list starts on MyPage.
		/// </summary>
		static string Run(PlayerRun run, params string[] commands) { return run.Run(ToMain.Concat(commands).ToArray()); }

		/// <summary>What the screen gained and lost from that command on.</summary>
		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		/// <summary>What the screen gained and lost from that command to the next one named.</summary>
		static string Between(string output, string command, string next)
		{
			var after = After(output, command);
			// IndexOf takes the first match. If next does not follow command, it returns -1 and
			// Substring throws, which fails the test rather than returning the rest.
			return after.Substring(0, after.IndexOf("> " + next));
		}

		/// <summary>
		/// Fixtures that replace whole server answers, such as bodies.json, rooms.json and
		/// levelup.json.
		/// </summary>
		static string Data(string name) { return File.ReadAllText(Path.Combine(PlayerRun.Root, "tests", "data", "mypage", name)); }

		/// <summary>The server stand-in's own answer of that path.</summary>
		static string Server(string path) { return File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", path)); }

		[Fact]
		public void MainOpensTheHomeRoomWithTheAlienThePetTheBubbleTheStatusBarAndTheNewsBadge()
		{
			// wait 900 lets the alien's bubble change to the later line checked last. The read
			// player's mailbox answers an empty list with next_page 0, so NEW appears nowhere in
			// its output.
			var output = Run(new PlayerRun().Registered(), "wait 900");
			var read = Run(new PlayerRun().Registered().Answer("mailbox/list.json", "{\"status\":0,\"data\":{\"list\":[],\"next_page\":0}}"));

			var home = After(output, "wait 140");
			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", home);
			Assert.Contains("+ RoomView/House/house_0000001001  [skeleton house_0000001001 at 0, 0]", home);
			Assert.Contains("+ RoomView/House/diary_0000001008  [spine stop]", home);
			Assert.Contains("+ RoomView/Items/bed_0000001002(Clone)  [skeleton bed_0000001002 at -40, -100]", home);
			Assert.Contains("+ RoomView/Swipe/MyAlien/Avatar  [spine stay]", home);
			Assert.Contains("+ RoomView/Swipe/MyPet  [spine idle2]", home);
			Assert.Contains("+ RoomView/Swipe/MyPet/Meter/Value  \"3/10\"", home);
			Assert.Contains("+ RoomView/Swipe/MyAlien/Bubble/Text  \"よろしくね！\"", home);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Title  \"マイページ\"", home);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Coin/Value  \"1200\"", home);
			// As the page Main opens first, MyPage has no Back. With the default body list it
			// shows no Arrows, and with the default bonus status no LoginBonus.
			Assert.DoesNotContain("INFO0::MyPage/Back", home);
			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage/New  \"NEW\"", home);
			Assert.Contains("+ MyPage/NewMail  \"NEW\"", home);
			Assert.DoesNotContain("MyPage/Arrows", home);
			Assert.DoesNotContain("LoginBonus", home);
			Assert.Contains("+ RoomView/Swipe/MyAlien/Bubble/Text  \"ピコ「おやすみ」またあしたね。\"", After(output, "wait 900"));
			Assert.DoesNotContain("\n! ", output);
			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", read);
			Assert.DoesNotContain("NEW", read);
		}

		[Fact]
		public void TheDaysFirstVisitStampsTheLoginBonusThenOpensTheNewsAndThePost()
		{
			// Two unread news entries with priorities 1 and 2: only entry 31's page opens in the
			// WebView, and 32's never appears.
			var news = "{\"status\":0,\"data\":{\"info\":["
				+ "{\"id\":31,\"title\":\"春のイベント\",\"status\":1,\"gacha_id\":0,\"priority\":1,\"url\":\"http://api-alpha.example/news/31.html\",\"category_id\":3,\"readflag\":0},"
				+ "{\"id\":32,\"title\":\"メンテナンス\",\"status\":1,\"gacha_id\":0,\"priority\":2,\"url\":\"http://api-alpha.example/news/32.html\",\"category_id\":1,\"readflag\":0}]}}";
			// dist_status switched from 1 to 0 makes the day's bonus stamp and dialog appear; the
			// unmodified answer shows no LoginBonus, as the first test checks.
			var bonus = Server("loginbonus/status.json").Replace("\"dist_status\": {\"status\": 1}", "\"dist_status\": {\"status\": 0}");
			var output = Run(new PlayerRun().Registered().Answer("loginbonus/status.json", bonus).Answer("info/list.category_id=1.json", news),
				"wait 100", "tap DialogBox/OK", "tap LoginBonus/Panel/Close", "wait 60", "tap WebView/Close");
			// A failing mailbox (status -1) does not stop the bonus dialog.
			var noMail = Run(new PlayerRun().Registered().Answer("loginbonus/status.json", bonus).Answer("mailbox/list.json", "{\"status\":-1}"), "wait 100");

			// In the bonus panel the first Day is stamped; the second shows its item icon without
			// a stamp.
			var stamped = After(output, "wait 140");
			Assert.Contains("+ LoginBonus/Panel/Days/Day(Clone)/Stamp  [image loginbonus_stamp]", stamped);
			Assert.DoesNotContain("Day(Clone)[2]/Stamp", stamped);
			Assert.Contains("+ LoginBonus/Panel/Days/Day(Clone)[2]/Icon  [image item_0000000031_m]", stamped);
			Assert.Contains("+ LoginBonus/Panel/Stamp  [image loginbonus_stamp]", stamped);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"2日目のログインボーナスをうけとったよ！\"", After(output, "wait 100"));
			Assert.Contains("- LoginBonus/Panel/Close  [button]", After(output, "tap LoginBonus/Panel/Close"));
			Assert.Contains("+ GameManager(Clone)/WebView/Url  \"http://api-alpha.example/news/31.html\"", After(output, "wait 60"));
			Assert.DoesNotContain("news/32.html", output);
			Assert.Contains("+ PostRoot/StartNotice/Label  \"あたらしいおしらせ\"", After(output, "tap WebView/Close"));
			Assert.DoesNotContain("Exception", output);
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"2日目のログインボーナスをうけとったよ！\"", noMail);
		}

		[Fact]
		public void TheArrowsAndASwipeSwitchTheActiveAlienAndItsRoom()
		{
			// The fixtures add a second alien whose room holds a light. Arrows/Right switches to
			// it and removes the bed, and a swipe right returns to the first alien.
			var output = Run(new PlayerRun().Registered().Answer("user/getbodylist.json", Data("bodies.json")).Answer("room/getroomlist.json", Data("rooms.json")),
				"tap Arrows/Right", "swipe right");

			var next = After(output, "tap Arrows/Right");
			Assert.Contains("+ MyPage/AlienName  \"ルナ のへや\"", next);
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at -160, -120]", next);
			Assert.Contains("- RoomView/Items/bed_0000001002(Clone)  [skeleton bed_0000001002 at -40, -100]", next);
			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", After(output, "swipe right"));
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void FeedingThePetFillsItsMeterAndPaysOrGivesTheDaysBonus()
		{
			var output = Run(new PlayerRun().Registered(), "tap RoomView/Swipe/MyPet");
			var bonus = Run(new PlayerRun().Registered().Answer("pet/add.json", Server("pet/tutorialpetbonus.json")), "tap RoomView/Swipe/MyPet", "tap PetBuffResult(Clone)/Close");

			// "tap RoomView" matches the first command starting with it, here the pet tap.
			var fed = After(output, "tap RoomView");
			Assert.Contains("+ RoomView/Swipe/MyPet  [spine joy]", fed);
			// One feeding: meter 3/10 to 4/10, coins 1200 to 1210, stamina 30 to 29.
			Assert.Contains("+ RoomView/Swipe/MyPet/Meter/Value  \"4/10\"", fed);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Coin/Value  \"1210\"", fed);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Stamina/Value  \"29 / 50\"", fed);
			Assert.Contains("+ PetBuffResult(Clone)/Title  \"ペットからおまもりをもらったよ！\"", bonus);
			Assert.Contains("+ PetBuffResult(Clone)/Items/Item(Clone)/Name  \"ハムスターのおまもり\"", bonus);
			// With the tutorial pet bonus answer, the meter stays unchanged while the result popup
			// is open and reads 10/10 only after Close.
			Assert.DoesNotContain("Meter/Value", Between(bonus, "tap RoomView", "tap PetBuffResult"));
			Assert.Contains("+ RoomView/Swipe/MyPet/Meter/Value  \"10/10\"", After(bonus, "tap PetBuffResult"));
		}

		[Fact]
		public void FeedingRefusedForStaminaOffersTheItemsAndForACaredPetSaysSo()
		{
			// Status -13 asks to recover stamina, and Yes opens ConsumptionItemList; -1001 only
			// shows the already-cared message. Neither run shows the meter at 4/10.
			var stamina = Run(new PlayerRun().Registered().Answer("pet/add.json", "{\"status\":-13}"), "tap RoomView/Swipe/MyPet", "tap DialogBox/Yes");
			var cared = Run(new PlayerRun().Registered().Answer("pet/add.json", "{\"status\":-1001}"), "tap RoomView/Swipe/MyPet");

			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"スタミナがたりません。\\nアイテムでスタミナを回復しますか？\"", stamina);
			Assert.Contains("+ Main/Canvas/INFO0::ConsumptionItemList/Title  \"所持アイテム\"", After(stamina, "tap DialogBox/Yes"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"このペットはきょう、もうおせわしてもらったよ。\"", cared);
			Assert.DoesNotContain("Meter/Value  \"4/10\"", stamina + cared);
			Assert.DoesNotContain("Exception", stamina + cared);
		}

		[Fact]
		public void TheDiaryOpensTheLikedTalksAndTheMenuAndTheAlienReachTheirPages()
		{
			// Each page is opened and then left by its Back or Close before the next, so every
			// assertion cut at an opening command sees that page. Option and MyProfile sit on
			// INFO2, the rest on INFO0.
			var output = Run(new PlayerRun().Registered(), "tap RoomView/Diary", "tap Favorite/Close", "tap Icons/Option", "tap INFO2::Option/Back",
				"tap Icons/PetBuff", "tap INFO0::PetBuff/Back", "tap RoomView/Swipe/MyAlien/Avatar", "tap INFO2::MyProfile/Back", "tap Icons/Quest");

			Assert.Contains("+ Favorite/AlienName  \"ピコ\"", After(output, "tap RoomView/Diary"));
			Assert.Contains("+ Main/Canvas/INFO2::Option/Title  \"オプション\"", After(output, "tap Icons/Option"));
			Assert.Contains("+ Main/Canvas/INFO0::PetBuff/Title  \"ペットのおまもり\"", After(output, "tap Icons/PetBuff"));
			Assert.Contains("+ MyProfile/ID  \"ID:10001\"", After(output, "tap RoomView/Swipe/MyAlien/Avatar"));
			Assert.Contains("+ Main/Canvas/INFO0::QuestList/Title  \"クエスト\"", After(output, "tap Icons/Quest"));
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void AVisitShowsTheOtherUsersRoomAndAlienItsDiaryAndPostAndTheReturnButtonComesHome()
		{
			// The diary tap during a visit shows its message, and OK turns the diary to open.
			// Return then brings the home room back, hides Return and shows Kouryu/Open again.
			var output = Run(new PlayerRun().Registered(), "tap Kouryu/Open", "tap Kouryu/Buttons/Random", "wait 90", "tap RoomView/Diary", "tap DialogBox/OK",
				"tap MyPage/Return", "wait 60");
			var post = Run(new PlayerRun().Registered(), "tap Kouryu/Open", "tap Kouryu/Buttons/Random", "wait 90", "tap RoomView/Post");
			// With visit_fine_stamp set to 1, the script taps the avatar right after Diary with no
			// OK, and the other user's profile opens.
			var read = Run(new PlayerRun().Registered().Answer("userfine/getfine.json", Server("userfine/getfine.json").Replace("\"visit_fine_stamp\": 0", "\"visit_fine_stamp\": 1")),
				"tap Kouryu/Open", "tap Kouryu/Buttons/Random", "wait 90", "tap RoomView/Diary", "tap RoomView/Swipe/OtherAlien/Avatar", "wait 30");

			var visit = After(output, "tap Kouryu/Buttons/Random");
			Assert.Contains("+ MyPage/AlienName  \"モモ のへや\"", visit);
			Assert.Contains("+ RoomView/Swipe/OtherAlien/Avatar  [object]", visit);
			Assert.Contains("+ RoomView/Swipe/OtherPet/Meter/Value  \"3/10\"", visit);
			Assert.Contains("+ MyPage/Return  [button]", visit);
			Assert.Contains("- MyPage/Kouryu/Open  [button]", visit);
			Assert.Contains("+ RoomView/Swipe/OtherAlien/Bubble/Text  \"おへやづくりが好きです。\"", After(output, "wait 90"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"にっきをよみました。\"", After(output, "tap RoomView/Diary"));
			Assert.Contains("+ RoomView/House/diary_0000001008  [spine open]", After(output, "tap DialogBox/OK"));
			var home = After(output, "tap MyPage/Return");
			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", home);
			Assert.Contains("- MyPage/Return  [button]", home);
			Assert.Contains("+ MyPage/Kouryu/Open  [button]", home);
			Assert.Contains("+ PostRoot/OtherTabs/PostTrade  [toggle on]", After(post, "tap RoomView/Post"));
			Assert.Contains("+ OtherProfile/Name  \"ハナコ\"", After(read, "tap RoomView/Swipe/OtherAlien/Avatar"));
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void PetBuffListsTheActiveBuffsWithTheirCountOrTime()
		{
			// The second buff has bonus_limit_count -1 and bonus_limit_time 3725, which is 1 h 2
			// min 5 s, so it shows as 01:02:05. The pattern also accepts 00 to 04 seconds, to
			// allow for the time that passes before the line is logged.
			var buffs = "{\"status\":0,\"bonus_info\":["
				+ "{\"user_id\":10001,\"bonus_id\":1,\"item_id\":1005,\"name\":\"ハムスターのおまもり\",\"bonus_limit_count\":3,\"bonus_limit_time\":0},"
				+ "{\"user_id\":10001,\"bonus_id\":2,\"item_id\":1009,\"name\":\"ウサギのおまもり\",\"bonus_limit_count\":-1,\"bonus_limit_time\":3725}]}";
			var output = Run(new PlayerRun().Registered().Answer("user/getbonusdata.json", buffs), "tap Icons/PetBuff");

			var list = After(output, "tap Icons/PetBuff");
			Assert.Contains("+ PetBuff/List/Item(Clone)/Icon  [image petbuff_1]", list);
			Assert.Contains("+ PetBuff/List/Item(Clone)/Name  \"ハムスターのおまもり\"", list);
			Assert.Contains("+ PetBuff/List/Item(Clone)/Info  \"残りは3回です\"", list);
			Assert.Contains("+ PetBuff/List/Item(Clone)[2]/Name  \"ウサギのおまもり\"", list);
			Assert.Matches("\\+ PetBuff/List/Item\\(Clone\\)\\[2\\]/Info  \"効果残り時間01:02:0[0-5]\"", list);
		}

		[Fact]
		public void ALevelUpShowsItsBonusAndALevelUpWithANewAlienGoesToTheNavigator()
		{
			// levelup.json raises the level to 6. After Close, coins read 1310 and stamina 50/50.
			// With body_dist true the same close leads to TutorialNavi3.
			var output = Run(new PlayerRun().Registered().Answer("pet/add.json", Data("levelup.json")), "tap RoomView/Swipe/MyPet", "wait 60", "tap LevelUpResult(Clone)/Close");
			var alien = Run(new PlayerRun().Registered().Answer("pet/add.json", Data("levelup.json").Replace("\"body_dist\": false", "\"body_dist\": true")),
				"tap RoomView/Swipe/MyPet", "wait 60", "tap LevelUpResult(Clone)/Close", "wait 100");

			Assert.Contains("+ LevelUp(Clone)/Label  \"レベルアップ！\"", After(output, "tap RoomView"));
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Level/Value  \"6\"", After(output, "tap RoomView"));
			Assert.Contains("+ LevelUpResult(Clone)/Items/Item(Clone)/m_Name  \"アポロコイン\"", After(output, "wait 60"));
			var closed = After(output, "tap LevelUpResult");
			Assert.Contains("- LevelUp(Clone)/Label  \"レベルアップ！\"", closed);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Coin/Value  \"1310\"", closed);
			Assert.Contains("+ Main/Canvas/INFO0::MyPage/Stamina/Value  \"50 / 50\"", closed);
			Assert.DoesNotContain("TutorialNavi3", output);
			Assert.Contains("+ TutorialNavi3/LeftBalloon/Text  \"あたらしい宇宙人がとどいたよ！", After(alien, "tap LevelUpResult"));
		}

		[Fact]
		public void RabbieHousesClerkTalksAndItsFortuneButtonOpensTheFortune()
		{
			// Before the balloon is tapped there is no Fortune button; the tap reveals it. With
			// userflag key 101 answering flag 5095, the shop greets instead, shows the button at
			// once and shows no TutorialNavi.
			var toHouse = new[] { "tap BottomMenu/Town", "wait 60", "tap Town/Street/RabbieHouse", "wait 60" };
			var first = Run(new PlayerRun().Registered(), toHouse.Concat(new[] { "tap RabbieHouse/Balloon", "tap Buttons/Fortune" }).ToArray());
			var again = Run(new PlayerRun().Registered().Answer("userflag/get.key=101.json", "{\"status\":0,\"data\":{\"flag\":5095}}"), toHouse);

			Assert.Contains("+ RabbieHouse/Balloon/Text  \"ここはラビーハウス。\\nカードでうらないができるよ！\"", first);
			Assert.DoesNotContain("RabbieHouse/Buttons/Fortune", Between(first, "tap Town/Street/RabbieHouse", "tap RabbieHouse/Balloon"));
			Assert.Contains("+ RabbieHouse/Buttons/Fortune  [button]", After(first, "tap RabbieHouse/Balloon"));
			Assert.Contains("+ Fortune/Confirm/Message  \"カードでうらなってみる？\"", After(first, "tap Buttons/Fortune"));
			Assert.Contains("+ RabbieHouse/Balloon/Text  \"いらっしゃい！ラビーハウスへようこそ。\"", again);
			Assert.Contains("+ RabbieHouse/Buttons/Fortune  [button]", again);
			Assert.DoesNotContain("RabbieHouse/TutorialNavi", again);
		}

		[Fact]
		public void PhotoModeHidesTheMenusAndSavesThePhotoAndTheDebugButtonsSendTheirCommands()
		{
			// The run is kept so that photo.png can be looked for in its storage after Shoot.
			var run = new PlayerRun().Registered();
			var photo = Run(run, "tap Icons/Photo", "tap PhotoMode/Shoot", "wait 60", "tap PhotoMode/Close");
			// DebugTitle/Start leads into the normal ToMain steps with the debug window loaded.
			// The swipes show the window, and the Update after the Filter lists the three
			// debug/command requests.
			var debug = new PlayerRun().Registered().RunScene("DebugTitle,DebugWindow", new[] { "tap DebugTitle/Start", "wait 60" }.Concat(ToMain).Concat(new[] {
				"tap Icons/Debug", "tap Debugs/ItemAll", "tap Debugs/PetMax", "tap Debugs/LoginBonusReset", "wait 30",
				"swipe down", "swipe up", "swipe right", "swipe left", "tap DebugButton", "type Filter debug/command", "tap Update" }).ToArray());

			// Photo mode hides MyPage's icons and the title bar; Close brings the icons back.
			Assert.Contains("- MyPage/Icons/Quest  [button]", After(photo, "tap Icons/Photo"));
			Assert.Contains("- Main/Canvas/INFO0::MyPage/Title  \"マイページ\"", After(photo, "tap Icons/Photo"));
			Assert.True(File.Exists(Path.Combine(run.Storage, "photo.png")));
			Assert.Contains("+ MyPage/Icons/Quest  [button]", After(photo, "tap PhotoMode/Close"));
			Assert.Contains("+ MyPage/Debugs/ItemAll  [button]", After(debug, "tap Icons/Debug"));
			var log = After(debug, "tap Update");
			Assert.Contains("debug/command.json command=allitem&session_key=", log);
			Assert.Contains("debug/command.json command=pet_bonus_count&user_id=10001&count=10&inventory_id=204&session_key=", log);
			Assert.Contains("debug/command.json command=login_bonus_reset&user_id=10001&day=1&session_key=", log);
		}

		[Fact]
		public void APushOnMyPageRereadsTheMailboxAndTheResumeClearsTheNotification()
		{
			var run = new PlayerRun().Registered();
			var save = Path.Combine(run.Storage, "SaveData");
			// Entry 2 is added to the saved mInfoCache before the run starts. Up to the push, no
			// NEW shows anywhere.
			File.WriteAllText(save, File.ReadAllText(save).Replace("\"mInfoCache\":[]", "\"mInfoCache\":[2]"));
			var output = Run(run, "tap Debug", "tap InfoReset", "tap Debugs/Close", "push ops", "pause", "resume");

			Assert.DoesNotContain("NEW", output.Substring(0, output.IndexOf("> push ops")));
			var pushed = Between(output, "push ops", "pause");
			Assert.Contains("+ MyPage/NewMail  \"NEW\"", pushed);
			Assert.Contains("+ [notification ops]", pushed);
			// The push shows NEW mail and the ops notification; resuming removes the notification.
			Assert.Contains("- [notification ops]", After(output, "resume"));
		}
	}
}
