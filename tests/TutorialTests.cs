/*
 * Runs the tutorial from a fresh start with scripted PlayerRun runs and checks both the printed
 * output and the saved data. The step arrays build on each other: Intro and NameUser reach the
 * outfit choice, and ToRoom adds the first outfit and the alien's name. Later tests append the
 * room, mail and registration steps, and Steps flattens them in order. Per-path failing answers
 * check that a refused step stops the flow or is skipped, and Save reads the run's SaveData file
 * to show what was stored.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The first-run tutorial, each job run from the player's start on a phone without the game's save: the intro, the
	/// user's name, the starter outfit (sample users 100-105), the alien's name, the starter room (sample users 10336, 10338,
	/// 10339), the e-mail, the registration; and the navigator of a new alien and of MyPage.
	/// </summary>
	public class TutorialTests
	{
		/// <summary>
		/// Same as ToMain with an added wait of 100 before the last wait, for a run that has no
		/// save yet.
		/// </summary>
		static readonly string[] Intro = { "tap Agree", "wait 150", "tap TapToStart", "wait 100", "wait 400" };
		/// <summary>
		/// Names the user ハナコ through the balloon and moves on to the outfits.
		/// </summary>
		static readonly string[] NameUser = { "tap Balloon", "type Name ハナコ", "tap Start", "wait 60", "tap Balloon", "wait 30" };
		static readonly string[] NameAlien = { "wait 90", "tap Balloon", "type Name ポチ", "tap Start", "wait 90", "tap Balloon", "wait 30" };
		static readonly string[] SkipMail = { "tap Skip", "wait 100", "tap LeftBalloon", "wait 100", "tap RightBalloon", "wait 30" };
		/// <summary>
		/// Name, first outfit by Decide, alien's name. Static fields initialize in declaration
		/// order, so this must stay below Intro, NameUser and NameAlien, which would otherwise
		/// still be null here.
		/// </summary>
		static readonly string[] ToRoom = Steps(Intro, NameUser, new[] { "tap Decide" }, NameAlien);
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };
		/// <summary>
		/// Adds a second alien from the main screen: picks a type, confirms, names it モモ and closes
		/// its room.
		/// </summary>
		static readonly string[] NewAlien = { "wait 100", "tap LeftBalloon", "wait 100", "tap RightBalloon", "tap Type(Clone)", "tap Dialog/OK", "wait 90",
			"type Name モモ", "tap Start", "wait 30", "tap AddAlienRoom/Screen", "wait 100", "tap RightBalloon" };

		/// <summary>
		/// Flattens the step arrays in the order given.
		/// </summary>
		static string[] Steps(params string[][] parts) { return parts.SelectMany(part => part).ToArray(); }

		/// <summary>What the run printed from the command on.</summary>
		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		/// <summary>What the run printed from the command to the next one named.</summary>
		static string Between(string output, string command, string next)
		{
			var after = After(output, command);
			// Looks for next only after command's echo; if next never follows, IndexOf gives -1
			// and Substring throws.
			return after.Substring(0, after.IndexOf("> " + next));
		}

		static string Save(PlayerRun run)
		{
			var file = Path.Combine(run.Storage, "SaveData");
			// A run that never wrote SaveData yields an empty string, which the
			// refused-registration test expects.
			return File.Exists(file) ? File.ReadAllText(file) : "";
		}

		[Fact]
		public void AFirstRunRegistersLogsInAndPlaysTheIntroUnlessTheRegistrationIsRefused()
		{
			var run = new PlayerRun();
			var output = run.Run(Intro);
			// A failing regist reply for a second run; that run must write no save and never reach
			// the prologue.
			var refused = new PlayerRun().Answer("regist/regist.json", "{\"status\":-1}");
			var stopped = refused.Run(Intro);

			// The registered run stores this uuid and user id 10001.
			Assert.Contains("\"uuid\":\"6f9619ff-8b86-d011-b42d-00c04fc964ff\"", Save(run));
			Assert.Contains("\"user_id\":10001", Save(run));
			Assert.Contains("+ TutorialStart/Prologue/Text  \"ある日、あなたの家に小さな宇宙人がやってきました。\"", output);
			Assert.Contains("- TutorialStart/Prologue/Text", output);
			Assert.Contains("+ TutorialName/Balloon/Text  \"はじめまして！\\nあなたの名前をおしえてね。（8文字まで）\"", output);
			Assert.Equal("", Save(refused));
			Assert.DoesNotContain("TutorialStart/Prologue", stopped);
		}

		[Fact]
		public void TheUsersNameIsKeptToEightCharactersAndTheBalloonAnswersWithIt()
		{
			// Start with no name entered does nothing; the nine-character ハナコハナコハナコ is cut to its
			// first eight, ハナコハナコハナ.
			var output = new PlayerRun().Run(Steps(Intro, new[] { "tap Balloon", "tap Start", "type Name ハナコハナコハナコ", "tap Start", "wait 60" }));

			// Between the first Start and the typing, no balloon text may be printed.
			Assert.DoesNotContain("TutorialName/Balloon/Text", Between(output, "tap Start", "type Name"));
			Assert.Contains("+ TutorialName/Name  [input \"ハナコハナコハナ\"]", output);
			Assert.Contains("+ TutorialName/Balloon/Text  \"ハナコハナコハナさん、よろしくね！\"", output);
		}

		[Fact]
		public void TheOutfitPickedByArrowAndSwipeIsRegisteredAndBackKeepsThePlaceInTheOutfits()
		{
			// Every approval fails except the one carrying the outfit code
			// 1-101,2-102,6-105,4-104, so the save gets the regular uuid only if exactly that
			// outfit is sent.
			var run = new PlayerRun().Answer("user/approval.json", "{\"status\":-1}").Answer("user/approval.init_avatar_code=1-101,2-102,6-105,4-104.json", "{\"status\":0}");
			// Right then Return goes back to the naming. After renaming, one left swipe and Decide
			// must send the outfit in that code.
			var output = run.Run(Steps(Intro, NameUser, new[] { "tap Right", "wait 40", "tap Return", "wait 150" }, NameUser,
				new[] { "swipe left", "wait 40", "tap Decide" }, NameAlien, new[] { "tap Buttons/Decide", "wait 30" }, SkipMail));
			// With sample user 101's data failing, Right then Decide still reaches the alien's
			// name with no "! " line.
			var oneRefused = new PlayerRun().Answer("user/getotherdata.user_id=101.json", "{\"status\":-1}").Run(Steps(Intro, NameUser, new[] { "tap Right", "wait 40", "tap Decide", "wait 90" }));

			Assert.Contains("+ TutorialName/Balloon/Text  \"はじめまして！", After(output, "tap Return"));
			Assert.Contains("+ TutorialUtyujinName/Balloon/Text", After(output, "tap Decide"));
			Assert.Contains("+ TutorialUtyujinName/Balloon/Text", After(oneRefused, "tap Decide"));
			Assert.DoesNotContain("\n! ", oneRefused);
			Assert.Contains("\"Regular_uuid\":\"6f9619ff-8b86-d011-b42d-00c04fc964ff\"", Save(run));
		}

		[Fact]
		public void TheAliensNameIsRefusedEmptyAndAnsweredInTheBalloon()
		{
			// Start with an empty alien name is ignored; the typed name gets an answer that uses
			// the user's name.
			var output = new PlayerRun().Run(Steps(Intro, NameUser, new[] { "tap Decide", "wait 90", "tap Balloon", "tap Start", "type Name ポチ", "tap Start", "wait 90" }));

			Assert.DoesNotContain("TutorialUtyujinName", Between(After(output, "tap Decide"), "tap Start", "type Name ポチ"));
			Assert.Contains("+ TutorialUtyujinName/Balloon/Text  \"すてきな名前をありがとう、ハナコさん！\"", After(output, "type Name ポチ"));
		}

		[Fact]
		public void TheRoomsOfTheSampleUsersTurnByArrowAndSwipeAndThePickedOneIsRegistered()
		{
			// Two pieces of furniture in the room that must be sent; only the approval carrying
			// this exact code succeeds.
			var room = "{\"furniture_code\":[{\"decoId\":-1,\"id\":1,\"furniture_id\":1001,\"inverse\":false,\"layer\":0,\"x\":0,\"y\":0,\"scale\":1,\"rotate\":0},"
				+ "{\"decoId\":-1,\"id\":2,\"furniture_id\":1003,\"inverse\":false,\"layer\":0,\"x\":1,\"y\":2,\"scale\":1,\"rotate\":0}]}";
			var run = new PlayerRun().Answer("user/approval.json", "{\"status\":-1}").Answer("user/approval.init_furniture_code=" + room + ".json", "{\"status\":0}");
			// Right goes from 10336 to 10339, and the first left swipe then shows 10338.
			var output = run.Run(Steps(ToRoom, new[] { "tap Buttons/Right", "wait 30", "swipe left", "wait 30", "swipe left", "wait 30", "tap Buttons/Decide", "wait 30" }, SkipMail));
			// With user 10338 failing, its room is left out: two Rights show 10336 then 10339, and
			// Decide still reaches the mail page.
			var twoRooms = new PlayerRun().Answer("user/getotherdata.user_id=10338.json", "{\"status\":-1}").Run(Steps(ToRoom, new[] { "tap Buttons/Right", "wait 30", "tap Buttons/Right", "wait 30", "tap Buttons/Decide", "wait 30" }));

			Assert.Contains("+ TutorialRoomSelect/10336/Items/bed_0000001002(Clone)  [skeleton bed_0000001002 at -40, -100]", output);
			Assert.Contains("+ TutorialRoomSelect/10339/Items/light_0000001003(Clone)  [skeleton light_0000001003 at 80, -80]", After(output, "tap Buttons/Right"));
			Assert.Contains("+ TutorialRoomSelect/10338/Items/light_0000001003(Clone)  [skeleton light_0000001003 at -40, -60]", After(output, "swipe left"));
			Assert.Contains("+ TutorialRoomSelect/10336/Items/bed_0000001002(Clone)  [skeleton bed_0000001002 at -40, -100]", twoRooms);
			Assert.Contains("+ TutorialRoomSelect/10339/Items/light_0000001003(Clone)  [skeleton light_0000001003 at 80, -80]", After(twoRooms, "tap Buttons/Right"));
			Assert.DoesNotContain("TutorialRoomSelect/10338", twoRooms);
			Assert.DoesNotContain("\n! ", twoRooms);
			Assert.Contains("+ TutorialEntryMail/Comment", After(twoRooms, "tap Buttons/Decide"));
			Assert.Contains("\"Regular_uuid\":\"6f9619ff-8b86-d011-b42d-00c04fc964ff\"", Save(run));
		}

		[Fact]
		public void TheEMailIsAskedForRegisteredAndADuplicateShowsItsError()
		{
			var toMail = Steps(ToRoom, new[] { "tap Buttons/Decide", "wait 30" });
			// Regist with no mail asks for one; the typed mail is registered and the navigator
			// follows.
			var output = new PlayerRun().Run(Steps(toMail, new[] { "tap Regist", "tap DialogBox/OK", "type Mail hanako@example.com", "tap Regist", "tap DialogBox/OK", "wait 30" }));
			// Status -501 shows the failure dialog, and the navigator does not start.
			var duplicate = new PlayerRun().Answer("user/setemail.json", "{\"status\":-501}").Run(Steps(toMail, new[] { "type Mail hanako@example.com", "tap Regist", "tap DialogBox/OK", "wait 30" }));

			Assert.Contains("+ TutorialEntryMail/Comment  \"メールアドレスを登録しておくと、機種変更のときにデータを引きつげます。\"", output);
			Assert.Contains("/DialogBox/Message  \"メールアドレスを入力してください。\"", After(output, "tap Regist"));
			Assert.Contains("/DialogBox/Message  \"メールアドレスを登録しました。\"", After(output, "type Mail"));
			Assert.Contains("+ TutorialNavi1/LeftBalloon/Text", After(output, "type Mail"));
			Assert.Contains("/DialogBox/Message  \"メールアドレスを登録できませんでした。\"", duplicate);
			Assert.DoesNotContain("TutorialNavi1", duplicate);
		}

		[Fact]
		public void RegistrationKeepsTheRegularUuidAndGoesOnToMainUnlessTheServerRefusesIt()
		{
			// Skips the mail and waits into main. With approval refused, the save keeps an empty
			// Regular_uuid and no main screen line is printed.
			var way = Steps(ToRoom, new[] { "tap Buttons/Decide", "wait 30" }, SkipMail, new[] { "wait 400" });
			var run = new PlayerRun();
			var output = run.Run(way);
			var refused = new PlayerRun().Answer("user/approval.json", "{\"status\":-1}");
			var stopped = refused.Run(way);

			Assert.Contains("+ TutorialNavi1/RightBalloon/Text  \"ハナコさん、これからよろしくね！\"", output);
			Assert.Contains("\"Regular_uuid\":\"6f9619ff-8b86-d011-b42d-00c04fc964ff\"", Save(run));
			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage  [button]", output);
			Assert.Contains("\"Regular_uuid\":\"\"", Save(refused));
			Assert.DoesNotContain("Main/Canvas", stopped);
		}
		[Fact]
		public void TheNavigatorOfANewAlienBranchesByTheFlagsAndEndsIntoMainWhereMyPagesNavigatorWaitsForThePetAndShowsTheQuestClear()
		{
			var server = Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data");
			// Sets every init_flag in the stub body list to false.
			var bodies = File.ReadAllText(Path.Combine(server, "user", "getbodylist.json")).Replace("\"init_flag\": true", "\"init_flag\": false");
			// One tutorial quest, to pat the pet, which the navigator waits for before the quest
			// clear popup.
			var quests = "{\"status\":0,\"data\":{\"list\":[{\"id\":11,\"title\":\"ペットをなでよう\",\"clerk\":{\"clerk_id\":1,\"name\":\"ミュウ\"},\"status\":1,\"bonus_info\":[],\"tutorial_flag\":1}]}}";
			// Flags 100 and 101 both answer 0 for this run, together with the bodies and the quest
			// above.
			var output = new PlayerRun().Registered().Answer("user/getbodylist.json", bodies).Answer("quest/list.json", quests)
				.Answer("userflag/get.key=100.json", "{\"status\":0,\"data\":{\"flag\":0}}").Answer("userflag/get.key=101.json", "{\"status\":0,\"data\":{\"flag\":0}}")
				.Run(Steps(ToMain, NewAlien, new[] { "wait 100", "tap LeftBalloon", "wait 300", "tap TutorialNavi2/LeftBalloon", "tap RoomView/Swipe/MyPet",
					"tap QuestClear(Clone)/Close", "wait 100", "tap TutorialNavi2/LeftBalloon" }));
			// A level-up reply with body_dist true, given when the pet is patted before the new
			// alien is added.
			var levelUp = File.ReadAllText(Path.Combine(PlayerRun.Root, "tests", "data", "mypage", "levelup.json")).Replace("\"body_dist\": false", "\"body_dist\": true");
			// In this run the navigator gives another line and leaves out the town hint.
			var contact = new PlayerRun().Registered().Answer("pet/add.json", levelUp)
				.Run(Steps(ToMain, new[] { "tap RoomView/Swipe/MyPet", "wait 60", "tap LevelUpResult(Clone)/Close" }, NewAlien, new[] { "wait 100" }));

			Assert.Contains("+ TutorialNavi3/RightBalloon/Text  \"ぼくにもなかまができるの？\\nたのしみだな！\"", output);
			Assert.Contains("+ TutorialNavi3/LeftBalloon/Text  \"タウンにもあそびにいってみてね。\"", After(output, "tap AddAlienRoom/Screen"));
			Assert.Contains("+ Main/Canvas/BottomMenu/MyPage  [button]", After(output, "tap AddAlienRoom/Screen"));
			Assert.Contains("+ TutorialNavi2/LeftBalloon/Text  \"ここがマイページだよ。\\nペットをなでてみよう！\"", output);
			// The quest clear popup must not appear before the pet is patted.
			Assert.DoesNotContain("QuestClear(Clone)", Between(output, "tap TutorialNavi2/LeftBalloon", "tap RoomView"));
			Assert.Contains("+ QuestClear(Clone)/Title  \"ペットをなでよう\"", After(output, "tap RoomView/Swipe/MyPet"));
			Assert.Contains("+ TutorialNavi2/LeftBalloon/Text  \"そのちょうし！", After(output, "tap QuestClear(Clone)/Close"));
			Assert.Contains("- TutorialNavi2/LeftBalloon  [button]", After(After(output, "tap QuestClear(Clone)/Close"), "tap TutorialNavi2/LeftBalloon"));
			Assert.Contains("+ TutorialNavi3/RightBalloon/Text  \"またなかまがふえるんだね！\"", contact);
			Assert.DoesNotContain("タウンにも", contact);
			Assert.Contains("+ MyPage/AlienName  \"モモ のへや\"", After(contact, "tap AddAlienRoom/Screen"));
		}

		[Fact]
		public void TheTownsQuestionMarkShowsOnceTheTutorialIsOverUntilTheTownQuestIsDone()
		{
			// With only flag 101 at 0 the question mark shows; with flags 100 and 101 both at 0 it
			// stays hidden, as it does with the default flags.
			var zero = "{\"status\":0,\"data\":{\"flag\":0}}";
			var shown = new PlayerRun().Registered().Answer("userflag/get.key=101.json", zero).Run(ToMain);
			var tutorial = new PlayerRun().Registered().Answer("userflag/get.key=100.json", zero).Answer("userflag/get.key=101.json", zero).Run(ToMain);
			var done = new PlayerRun().Registered().Run(ToMain);

			Assert.Contains("+ Main/Canvas/BottomMenu/Town/QMark/Image  \"？\"", shown);
			Assert.DoesNotContain("QMark", tutorial);
			Assert.DoesNotContain("QMark", done);
		}

		[Fact]
		public void TheTownsNavigatorWaitsForAPresentBoxWhoseOpeningSavesTheTownFlagAndEndsIt()
		{
			// The server stand-in's flags, 999, without Town and TownBox.
			var output = new PlayerRun().Registered().Answer("userflag/get.key=101.json", "{\"status\":0,\"data\":{\"flag\":996}}")
				.Run(Steps(ToMain, new[] { "tap BottomMenu/Town", "wait 90", "tap TutorialNavi4/LeftBalloon", "tap Square/3", "wait 150", "tap TutorialNavi4/LeftBalloon",
					"tap BottomMenu/MyPage", "wait 60", "tap BottomMenu/Town", "wait 60" }));

			// The mark shows on entering the town and is removed as soon as square 3 is tapped.
			Assert.Contains("+ Main/Canvas/BottomMenu/Town/QMark/Image  \"？\"", output);
			Assert.Contains("+ TutorialNavi4/LeftBalloon/Text  \"ここがタウンだよ。\\nプレゼントボックスをタップしてあけてみよう！\"", Between(output, "tap BottomMenu/Town", "tap Square/3"));
			Assert.Contains("- Main/Canvas/BottomMenu/Town/QMark/Image  \"？\"", Between(output, "tap Square/3", "wait 150"));
			Assert.Contains("+ TutorialNavi4/LeftBalloon/Text  \"プレゼントをゲットしたね！\\nタウンではいろいろなひとにあえるよ。\"", After(output, "wait 150"));
			Assert.Contains("- TutorialNavi4/LeftBalloon  [button]", Between(After(output, "wait 150"), "tap TutorialNavi4/LeftBalloon", "tap BottomMenu/MyPage"));
			// Output from the second town visit, after going through MyPage.
			var again = After(After(output, "tap BottomMenu/MyPage"), "tap BottomMenu/Town");
			// The present is back on square 3, with no navigator and no mark.
			Assert.Contains("+ Town/Street/Square/3  [object]", again);
			Assert.DoesNotContain("TutorialNavi4", again);
			Assert.DoesNotContain("QMark", again);
			Assert.DoesNotContain("\n! ", output);
		}

		[Fact]
		public void TheProfileOfTheTownsUserThirteenHasANavigatorThatStaysForTheVisitsBonusAndEndsWithTheDiary()
		{
			// The server stand-in's flags, 999 (Diary unset), without VisitStart and Visit.
			var output = new PlayerRun().Registered().Answer("userflag/get.key=101.json", "{\"status\":0,\"data\":{\"flag\":615}}")
				.Run(Steps(ToMain, new[] { "tap BottomMenu/Town", "wait 60", "tap Square/13", "wait 90", "tap TutorialNavi6/LeftBalloon", "tap OtherProfile/Visit", "wait 120",
					"tap TutorialNavi6/LeftBalloon", "tap RoomView/Diary", "tap DialogBox/OK", "wait 90", "tap TutorialNavi6/LeftBalloon" }));

			// The profile of user 13 starts the navigator, and it stays through the visit bonus.
			Assert.Contains("+ TutorialNavi6/LeftBalloon/Text  \"ここはプロフィールだよ。\\nおへやにあそびにいってみよう！\"", Between(output, "tap Square/13", "tap OtherProfile/Visit"));
			Assert.Contains("+ MyPage/AlienName  \"モモ のへや\"", After(output, "tap OtherProfile/Visit"));
			Assert.Contains("+ TutorialNavi6/LeftBalloon/Text  \"あそびにきたボーナスをもらったよ！\\nにっきをよんでみよう。\"", Between(output, "tap OtherProfile/Visit", "tap RoomView/Diary"));
			Assert.Contains("+ TutorialNavi6/LeftBalloon/Text  \"そのちょうし！\\nいろいろなひとのおへやにあそびにいってみてね。\"", After(output, "tap DialogBox/OK"));
			// The last balloon tap closes the navigator after the diary.
			Assert.Contains("- TutorialNavi6/LeftBalloon  [button]", After(After(output, "tap DialogBox/OK"), "tap TutorialNavi6/LeftBalloon"));
			Assert.DoesNotContain("\n! ", output);
		}
	}
}
