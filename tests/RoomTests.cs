/*
 * Drives the player into the room editor, mostly through ItemTop, and checks the printed screen
 * changes. Each test prefixes its commands with the ToRoom route, runs one process on a registered
 * phone save, and cuts the output with After into the chunk each command printed. An assertion
 * thus sees one command's effects, and a repeated command is picked by its count. Some tests
 * override the save call's answer with Answer to get a refused save or a fixed saved room.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The room editor, each job run from the player's start, on the server stand-in's room: the house, its diary, a bed
	/// at the grid cell (2, 3) and the pet placed; a second bed, a light, a star decoration (two designs) and a background owned.
	/// </summary>
	public class RoomTests
	{
		static readonly string[] ToRoom = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap BottomMenu/ItemTop", "tap ItemTop/Room", "wait 60" };

		static string Run(PlayerRun run, params string[] commands) { return run.Run(ToRoom.Concat(commands).ToArray()); }

		/// <summary>What the screen gained and lost on the nth run of that command.</summary>
		static string After(string output, string command, int nth = 1)
		{
			// Parts are cut at each "\n> ", so a part starts with the command as typed, arguments
			// included. Equality covers a command that printed nothing, and the newline in
			// StartsWith keeps a longer command with the same start from matching. ElementAt
			// throws when the command ran fewer than nth times.
			return output.Split("\n> ").Where(part => part == command || part.StartsWith(command + "\n")).ElementAt(nth - 1);
		}

		[Fact]
		public void OpensFromItemTopWithTheRoomThePlacedItemsAndTheOwnedOnesByTab()
		{
			var output = Run(new PlayerRun().Registered(), "tap FamilyTab/Tab(Clone)[3]", "tap FamilyTab/Tab(Clone)[4]", "tap CategoryTab/Tab(Clone)[3]");

			var room = After(output, "tap ItemTop/Room");
			// The bed drawn at -40, -100 is the one at grid cell (2, 3).
			Assert.Contains("+ RoomView/House/house_0000001001  [skeleton house_0000001001 at 0, 0]", room);
			Assert.Contains("+ RoomView/Items/bed_0000001002(Clone)0  [skeleton bed_0000001002 at -40, -100]", room);
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)[2]/Top/Icon  [image bed_0000001002_m]", room);
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)[2]/Bottom/Icon  [image pet_0000001005_m]", room);
			// One of the two beds is placed, so the count reads 1/2.
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Top/Count  \"1/2\"", After(output, "tap FamilyTab/Tab(Clone)[3]"));
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Top/New  \"NEW\"", After(output, "tap FamilyTab/Tab(Clone)[4]"));
			var decorations = After(output, "tap CategoryTab/Tab(Clone)[3]");
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Top/Icon  [image star_0000001006_m]", decorations);
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Bottom/Icon  [image star_0000001007_m]", decorations);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void PlacesFurnitureOnFreeCellsOnlyTurnsAndRestoresItAndTakesItBack()
		{
			// Drags the light onto the bed's cell, tries to decide, flips, restores, drags it to a
			// free cell and decides, then holds the placed bed and cancels.
			var output = Run(new PlayerRun().Registered(), "tap FamilyTab/Tab(Clone)[4]", "tap Row(Clone)/Top", "drag Editor/ItemMove -40,-100", "tap Base/Room/Decide",
				"tap Base/Room/Inverse", "tap Base/Restore", "drag Editor/ItemMove 40,-100", "tap Base/Room/Decide",
				"hold RoomView/Items/bed_0000001002(Clone)0", "tap Base/Room/Cancel");

			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at 0, 0]", After(output, "tap Row(Clone)/Top"));
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at -40, -100]", After(output, "drag Editor/ItemMove -40,-100"));
			// The Decide button stays because the cell is taken by the bed, so the light is not
			// placed.
			Assert.DoesNotContain("- Room/Editor/Base/Room/Decide", After(output, "tap Base/Room/Decide"));
			Assert.Contains("at -40, -100 flipped]", After(output, "tap Base/Room/Inverse"));
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at 0, 0]", After(output, "tap Base/Restore"));
			// The second Decide, on the free cell, closes the button and uses up the one light
			// (0/1).
			var placed = After(output, "tap Base/Room/Decide", 2);
			Assert.Contains("- Room/Editor/Base/Room/Decide  [button]", placed);
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Top/Count  \"0/1\"", placed);
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at 40, -100]", After(output, "drag Editor/ItemMove 40,-100"));
			Assert.Contains("- RoomView/Items/bed_0000001002(Clone)  [skeleton bed_0000001002 at -40, -100]", After(output, "tap Base/Room/Cancel"));
		}

		[Fact]
		public void PlacesADecorationFreelyScaledTurnedAndFlippedButNotOutsideTheRoom()
		{
			var output = Run(new PlayerRun().Registered(), "tap CategoryTab/Tab(Clone)[3]", "tap Row(Clone)/Bottom", "drag Editor/DecoMove 100,200",
				"tap Side/Scale", "tap Side/RotateLeft", "tap Base/Deco/Inverse", "drag Editor/DecoMove 400,0", "tap Base/Deco/Decide",
				"drag Editor/DecoMove -400,0", "tap Base/Deco/Decide");

			Assert.Contains("+ RoomView/Decos/star_0000001006(Clone)  [skeleton star_0000001006 at 0, 0]", After(output, "tap Row(Clone)/Bottom"));
			Assert.Contains("+ RoomView/Decos/star_0000001006(Clone)  [skeleton star_0000001006 at 100, 200 size 1.41 turn 15 flipped]", After(output, "tap Base/Deco/Inverse"));
			// At 100 + 400 = 500 across, the star is outside the room and the mark is shown.
			Assert.Contains("+ Room/Editor/Base/Deco/Batsu  \"ここにはおけません\"", After(output, "drag Editor/DecoMove 400,0"));
			// Deciding there leaves the Decide button, so nothing is placed.
			Assert.DoesNotContain("- Room/Editor/Base/Deco/Decide", After(output, "tap Base/Deco/Decide"));
			Assert.Contains("- Room/Editor/Base/Deco/Batsu", After(output, "drag Editor/DecoMove -400,0"));
			var placed = After(output, "tap Base/Deco/Decide", 2);
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Bottom/Count  \"0/1\"", placed);
			// The last printed line about Decos must be the placed star with the scale, turn and
			// flip it had before the drag out; TrimEnd drops a trailing carriage return.
			Assert.EndsWith("RoomView/Decos/star_0000001006(Clone)  [skeleton star_0000001006 at 100, 200 size 1.41 turn 15 flipped]",
				output.Split('\n').Last(line => line.Contains("RoomView/Decos/")).TrimEnd());
		}

		[Fact]
		public void KeepsFavouriteLayoutsAppliesThemAndDeletesThem()
		{
			var output = Run(new PlayerRun().Registered(), "tap FamilyTab/Tab(Clone)[2]", "tap FavoAdd", "tap Row(Clone)/Top", "tap Row(Clone)/Bottom", "tap FavoClose");

			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Top/Icon  [image http://api-alpha.example/slotimage/room_101_1.png]", After(output, "tap FamilyTab/Tab(Clone)[2]"));
			Assert.Contains("+ Room/ItemPanel/Items/Content/Row(Clone)/Bottom/Icon  [image http://api-alpha.example/slotimage/room_101_2.png]", After(output, "tap FavoAdd"));
			var applied = After(output, "tap Row(Clone)/Top");
			// Applying a layout places its items anew, with this light given the suffix 1 and the
			// star size 0.65.
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)1  [skeleton light_0000001003 at -160, -120]", applied);
			Assert.Contains("+ RoomView/Decos/star_0000001006(Clone)  [skeleton star_0000001006 at 100, 200 size 0.65]", applied);
			var added = After(output, "tap Row(Clone)/Bottom");
			// Applying the second slot clears the first layout's light and puts the bed back at
			// -40, -100.
			Assert.Contains("- RoomView/Items/light_0000001003(Clone)1", added);
			Assert.Contains("+ RoomView/Items/bed_0000001002(Clone)0  [skeleton bed_0000001002 at -40, -100]", added);
			Assert.Contains("- Room/ItemPanel/Items/Content/Row(Clone)/Bottom  [touch]", After(output, "tap FavoClose"));
		}

		[Fact]
		public void TakesOffResetsAsksBeforeLeavingAndSavesTheRoomThatMyPageThenShows()
		{
			// the server answers the save with its room list as it then keeps it: the bed at (2, 3) and the light after it at (3, 2)
			var bed = "'x':2,'y':3,'scale':1,'rotate':0}".Replace("'", "\\\"");
			// Adds the light right after the bed, at cell (3, 2); as (2, 3) draws at -40, -100,
			// MyPage is expected to draw it at 40, -100.
			var saved = File.ReadAllText(Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "room", "getroomlist.json"))
				.Replace(bed, bed + ",{'decoId':-1,'id':203,'furniture_id':1003,'inverse':false,'layer':0,'x':3,'y':2,'scale':1,'rotate':0}".Replace("'", "\\\""));
			// Takes off and resets, places the light, tries to leave and stays with No, saves with
			// Yes and OK, answers the next dialog with Yes, then goes to MyPage.
			var output = Run(new PlayerRun().Registered().Answer("room/setfurniturecode.json", saved), "tap TakenOffButton", "tap ResetButton",
				"tap FamilyTab/Tab(Clone)[4]", "tap Row(Clone)/Top", "drag Editor/ItemMove 40,-100", "tap Base/Room/Decide", "tap INFO0::Room/Back", "tap DialogBox/No",
				"tap Save", "tap DialogBox/Yes", "tap DialogBox/OK", "tap DialogBox/Yes", "tap BottomMenu/MyPage");

			Assert.Contains("- RoomView/Items/bed_0000001002(Clone)0", After(output, "tap TakenOffButton"));
			Assert.Contains("+ RoomView/Items/bed_0000001002(Clone)0  [skeleton bed_0000001002 at -40, -100]", After(output, "tap ResetButton"));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"おへやのへんしゅうをおわりますか？", After(output, "tap INFO0::Room/Back"));
			// The first DialogBox/Yes is the one confirming the save.
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"おへやをほぞんしました。\"", After(output, "tap DialogBox/Yes"));
			var myPage = After(output, "tap BottomMenu/MyPage");
			// MyPage draws the room from the saved answer, without the editor's numeric suffixes.
			Assert.Contains("+ RoomView/Items/bed_0000001002(Clone)  [skeleton bed_0000001002 at -40, -100]", myPage);
			Assert.Contains("+ RoomView/Items/light_0000001003(Clone)  [skeleton light_0000001003 at 40, -100]", myPage);
			Assert.DoesNotContain("Exception", output);
		}

		[Fact]
		public void ALongTapTheShopAndTheListButtonGoToTheirPages()
		{
			// After matches the hold with its argument 30, as typed.
			var output = Run(new PlayerRun().Registered(), "hold Row(Clone)[2]/Top 30", "tap ItemDetail/Close", "tap ShopButton", "tap INFO0::Shop/Back", "tap ListButton");

			Assert.Contains("+ ItemDetail/Name  \"まるいベッド\"", After(output, "hold Row(Clone)[2]/Top 30"));
			Assert.Contains("+ Main/Canvas/INFO0::Shop/Title  \"かぐショップ\"", After(output, "tap ShopButton"));
			Assert.Contains("+ ItemList/RoomTitle  \"かぐ\"", After(output, "tap ListButton"));
		}

		[Fact]
		public void RefusesToTakeOffTheHouseToPlaceAnItemWithNoneLeftAndSaysWhenTheSaveFails()
		{
			var run = new PlayerRun().Registered().Answer("room/setfurniturecode.json", "{\"status\": 1, \"data\": {\"list\": []}}");
			var output = Run(run, "tap Row(Clone)/Top", "tap DialogBox/OK", "tap FamilyTab/Tab(Clone)[4]", "tap Row(Clone)/Top", "tap Base/Room/Decide",
				"tap Row(Clone)/Top", "tap DialogBox/OK", "tap Save", "tap DialogBox/Yes");

			// The first row tap lands on the house in the opening tab.
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"このアイテムははずせません。\"", After(output, "tap Row(Clone)/Top"));
			// The third row tap comes after the only light was placed.
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"おけるアイテムがのこっていません。\"", After(output, "tap Row(Clone)/Top", 3));
			Assert.Contains("+ GameManager(Clone)/DialogBox/Message  \"ほぞんできませんでした。\"", After(output, "tap DialogBox/Yes"));
		}

		/// <summary>The room editor loaded over another page (GachaInfo) takes its hit area with it when it goes.</summary>
		[Fact]
		public void TheRoomEditorLoadedOverAPageLeavesNoHitAreaBehind()
		{
			// Enters the room editor from a gacha page's interior tab, leaves with Back and Yes,
			// and enters again.
			var output = new PlayerRun().Registered().Run("tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap BottomMenu/ShopList", "tap ShopList/Gacha", "wait 30",
				"tap Content/1", "wait 30", "tap Tabs/Interior", "tap GachaInfo/RoomButton", "wait 60", "tap INFO0::Room/Back", "tap DialogBox/Yes", "wait 30",
				"tap GachaInfo/RoomButton", "wait 60");

			Assert.Contains("+ HitBase(Clone)  [object]", After(output, "tap GachaInfo/RoomButton", 2));
			// No second HitBase appears anywhere, so the first one went with its editor.
			Assert.DoesNotContain("HitBase(Clone)[2]", output);
		}
	}
}
