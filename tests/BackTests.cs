using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>The ways back, each run from the player's start on a registered phone: each ends on the page the user came from.</summary>
	public class BackTests
	{
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };

		static string Run(PlayerRun run, params string[] commands) { return run.Run(ToMain.Concat(commands).ToArray()); }

		/// <summary>
		/// IndexOf takes the first echo of the command, so a repeated command needs LastIndexOf, as
		/// below. A command that never ran gives -1, and Substring then throws.
		/// </summary>
		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		/// <summary>ItemList opened over MyProfile goes back to it, and MyProfile's close to ItemTop under it.</summary>
		[Fact]
		public void ItemListGoesBackToTheProfileThatOpenedIt()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap INFO0::ItemTop/Level", "tap MyProfile/ItemList", "wait 30",
				"tap INFO0::ItemList/Back", "tap MyProfile/Close");

			var back = After(output, "tap INFO0::ItemList/Back");
			// "+" marks what the screen gained and "-" what it lost: MyProfile's button is back
			// and ItemList's toggle is gone.
			Assert.Contains("+ MyProfile/ItemList  [button]", back);
			Assert.Contains("- ItemList/Types/Avatar  [toggle on]", back);
			Assert.Contains("+ ItemTop/ItemList  [button]", After(output, "tap MyProfile/Close"));
			// The leading newline keeps this to lines that begin with "! ". The check covers the
			// whole output, so such a line at any step fails the test.
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>ShopList opened through the relay page (MyPage's Ticket) goes back past it, once, to the live MyPage: no relay bar, no error.</summary>
		[Fact]
		public void TheShopOpenedThroughTheRelayPageGoesBackToThePageThatOpenedIt()
		{
			var output = Run(new PlayerRun().Registered(), "tap INFO0::MyPage/Ticket", "wait 30", "tap INFO0::ShopList/Back", "wait 60", "tap BottomMenu/Town", "wait 60");

			var back = After(output, "tap INFO0::ShopList/Back");
			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", back);
			Assert.DoesNotContain("INFO0::RelayShop", back);
			// Tapping the Town after the back takes MyPage's title off, which shows that MyPage is
			// the live page.
			Assert.Contains("- Main/Canvas/INFO0::MyPage/Title", After(output, "tap BottomMenu/Town"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>A page loaded anew on the way back begins as on a first visit: MyPage's back (ReturnMyRoom) is for a MyPage that stayed under another page.
		/// ItemTop's back goes to the page it was opened over.</summary>
		[Fact]
		public void MyPageLoadedAnewOnTheWayBackIsBuiltOnce()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap ItemTop/ItemList", "tap INFO0::ItemList/Back", "tap INFO0::ItemTop/Back", "wait 60");

			Assert.Contains("+ MyPage/AlienName  \"ピコ のへや\"", After(output, "tap INFO0::ItemTop/Back"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>ShopList, opened from MyPage's shop icon, is a screen with a back to MyPage.</summary>
		[Fact]
		public void ShopListGoesBackToMyPage()
		{
			var output = Run(new PlayerRun().Registered(), "tap MyPage/Icons/Shop", "tap INFO0::ShopList/Back", "wait 60");

			Assert.Contains("+ MyPage/Icons/Shop  [button]", After(output, "tap INFO0::ShopList/Back"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>The device-change code page's own bar has a back to the title.</summary>
		[Fact]
		public void DeviceChangeCodeGoesBackToTheTitle()
		{
			// This run stops at the title: TapToStart is never tapped, so ToMain is not used.
			var output = new PlayerRun().Registered().Run("tap Agree", "wait 150", "tap Title/ModelChange", "tap ModelChangeStart/SubNavi/Back", "wait 30");

			Assert.Contains("- ModelChangeStart/Send  [button]", After(output, "tap ModelChangeStart/SubNavi/Back"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>The room editor goes back twice in one frame (HideComplete and GotoBack): Arbor takes one transition, in LateUpdate.</summary>
		[Fact]
		public void LeavingTheRoomEditorGoesBackOnePage()
		{
			// ItemTop/Room coming back is the sign that only one page was left, although two backs
			// came in one frame.
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap ItemTop/Room", "wait 60", "tap INFO0::Room/Back", "tap DialogBox/Yes", "wait 30");

			Assert.Contains("+ ItemTop/Room  [button]", After(output, "tap DialogBox/Yes"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>The bar's Back calls the page's Hide at each press: the room editor asks again after a No, and its Yes goes back one page.</summary>
		[Fact]
		public void TheRoomEditorAsksAgainAfterALeaveDeclined()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap ItemTop/Room", "wait 60", "tap INFO0::Room/Back", "tap DialogBox/No", "wait 10",
				"tap INFO0::Room/Back", "tap DialogBox/Yes", "wait 30");

			// The Back is tapped twice. LastIndexOf keeps the check to the second press, where the
			// dialog must show again after the No.
			Assert.Contains("+ GameManager(Clone)/DialogBox/Yes  [button]", output.Substring(output.LastIndexOf("> tap INFO0::Room/Back")));
			Assert.Contains("+ ItemTop/Room  [button]", After(output, "tap DialogBox/Yes"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>The Town, a tab, shows no Back: not on its first show (not a screen), nor after the page over it goes back (its row's m_EnableBackButton);
		/// the Shop it showed stays (m_EnableShopButton).</summary>
		[Fact]
		public void ATabShowsNoBack()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/Town", "wait 60", "tap INFO0::Town/Ticket", "wait 30", "tap INFO0::ShopList/Back", "wait 60");

			Assert.Contains("+ Main/Canvas/INFO0::Town/Title", output);
			Assert.Contains("- Main/Canvas/INFO0::ShopList/Title", After(output, "tap INFO0::ShopList/Back"));
			Assert.DoesNotContain("INFO0::Town/Back", output);
			// No "- ...Town/Shop" line appears at any step, so the Shop is never taken off.
			Assert.DoesNotContain("- Main/Canvas/INFO0::Town/Shop", output);
		}

		/// <summary>ItemTop's bar has the shop button: it opens ShopList, whose back returns to ItemTop.</summary>
		[Fact]
		public void ItemTopsShopButtonOpensShopListAndComesBack()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap INFO0::ItemTop/Shop", "wait 30", "tap INFO0::ShopList/Back", "wait 30");

			Assert.Contains("+ ShopList/FurnitureShop  [button]", After(output, "tap INFO0::ItemTop/Shop"));
			Assert.Contains("+ ItemTop/Room  [button]", After(output, "tap INFO0::ShopList/Back"));
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>The bar's Shop opens ShopList over the page, opened over another, that shows it: its back returns to that page as it was, with the
		/// pages under it and the bar it had (ItemDetail's row).</summary>
		[Fact]
		public void TheBarsShopOnAPageOpenedOverAnotherComesBackToIt()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap ItemTop/ItemList", "wait 30", "tap ItemList/Grid/Item(Clone)", "wait 30",
				"tap INFO0::ItemDetail/Shop", "wait 30", "tap INFO0::ShopList/Back", "wait 60");

			var back = After(output, "tap INFO0::ShopList/Back");
			Assert.Contains("- ShopList/Gacha  [button]", back);
			Assert.Contains("+ ItemList/Types/Avatar  [toggle on]", back);
			Assert.Contains("+ ItemDetail/Close  [button]", back);
			// Checked over the whole run, so ItemDetail shows no Back either before the shop or
			// after coming back.
			Assert.DoesNotContain("INFO0::ItemDetail/Back", output);
			Assert.DoesNotContain("\n! ", output);
		}

		/// <summary>A tab whose page went back opens it again (its name is no longer taken as the page shown).</summary>
		[Fact]
		public void ATabOpensItsPageAgainAfterItsBack()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ShopList", "tap INFO0::ShopList/Back", "wait 60", "tap BottomMenu/ShopList", "wait 30");

			// The inner After starts at the Back, so the outer one finds the second tap of
			// BottomMenu/ShopList, not the first, which came before the Back.
			Assert.Contains("+ ShopList/Gacha  [button]", After(After(output, "tap INFO0::ShopList/Back"), "tap BottomMenu/ShopList"));
		}

		/// <summary>PetBuff shows the icon of each bonus id (1 to 3).</summary>
		[Fact]
		public void PetBuffShowsTheIconsOfBonusesTwoAndThree()
		{
			var bonus = "{'user_id':10001,'bonus_id':N,'item_id':1005,'category':6,'name':'おまもり','status':1,'prefab_name':'pet_0000001005','point':10,'bonus_count':3,'bonus_limit_count':3}";
			// Every N in the template becomes the bonus id, so the template must hold no other
			// capital N. Single quotes turn into double ones only afterwards, so no value may
			// contain one.
			var answer = ("{'status':0,'bonus_info':[" + bonus.Replace("N", "2") + "," + bonus.Replace("N", "3") + "]}").Replace("'", "\"");
			var output = Run(new PlayerRun().Registered().Answer("user/getbonusdata.json", answer), "tap INFO0::MyPage/PetBuff", "wait 30");

			Assert.Contains("+ PetBuff/List/Item(Clone)/Icon  [image petbuff_2]", output);
			// No bonus 1 is sent, so petbuff_2 on the first row shows that the icon follows the
			// id, not the row. "[2]" names the second clone of the same name.
			Assert.Contains("+ PetBuff/List/Item(Clone)[2]/Icon  [image petbuff_3]", output);
		}
	}
}
