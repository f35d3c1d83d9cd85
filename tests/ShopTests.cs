/*
 * Drives scripted player runs through the gacha, the coin shop, the furniture and avatar shops,
 * the purchase history, the quests, the town and the rocket, and checks what each run printed.
 * Each test builds a PlayerRun, usually registered and sometimes given its own server answers for
 * named paths. It then runs a step list that FromMain always starts with ToMain. Most assertions
 * cut the output at a command's "> " echo with After, so they only see lines printed from that
 * step on. Shared route arrays and JSON builders keep the same routes and server replies across
 * tests.
 */
using System;
using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>Gacha, shops, coin purchase, quests and the town, each job run from the player's start.</summary>
	public class ShopTests
	{
		/// <summary>
		/// Steps from a fresh start to the main screen; FromMain puts these first, so every other
		/// route array here assumes the main screen is showing.
		/// </summary>
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };
		/// <summary>
		/// Goes through the age page to the coin products; the third age entry is the one whose
		/// range the tests expect to read 20歳以上.
		/// </summary>
		static readonly string[] ToCoinShop = { "tap BottomMenu/ShopList", "tap ShopList/Coin", "wait 30", "tap Age(Clone)[3]/3", "wait 60" };
		static readonly string[] ToTown = { "tap BottomMenu/Town", "wait 60" };
		/// <summary>
		/// Opens the furniture shop from ShopList and picks the fourth category tab, where the
		/// tests find the frame items.
		/// </summary>
		static readonly string[] ToFrames = { "tap BottomMenu/ShopList", "tap ShopList/FurnitureShop", "wait 60", "tap CategoryTab/Tab(Clone)[4]" };
		/// <summary>
		/// Reaches the same tab through the room editor's shop button instead of ShopList.
		/// </summary>
		static readonly string[] ToFramesFromRoom = { "tap BottomMenu/ItemTop", "tap ItemTop/Room", "wait 60", "tap Room/ShopButton", "wait 60", "tap CategoryTab/Tab(Clone)[4]" };
		/// <summary>
		/// Opens GachaInfo from the first banner of the gacha list.
		/// </summary>
		static readonly string[] ToGachaInfo = { "tap BottomMenu/ShopList", "tap ShopList/Gacha", "wait 30", "tap Content/1", "wait 30" };
		/// <summary>
		/// From the town, opens the quest board and the first quest, then presses its reward
		/// button; the claim tests append their own steps after this.
		/// </summary>
		static readonly string[] ToClaim = { "tap Town/Street/QuestBoard", "wait 60", "tap m_Content/Quest(Clone)", "wait 30", "tap QuestInfo/Reward", "wait 30" };

		/// <summary>The avatar bag with only the four parts worn, and the furniture with only the house and the bed.</summary>
		static readonly string WornOnly = "{\"status\":0,\"data\":{\"avatar_inventory\":[" + string.Join(",", new[] { 101, 102, 103, 104 }
			.Select(id => "{\"id\":" + (id - 100) + ",\"status\":1,\"avatar_id\":" + id + ",\"use_flag\":true,\"body_id\":1}")) + "]}}";
		/// <summary>
		/// WornOnly sets each entry id 100 below its avatar id, so 101 becomes
		/// {"id":1,...,"avatar_id":101,...}, and all four are worn. Here two furniture entries,
		/// 1001 and 1002, both in use in room 101, are the whole inventory.
		/// </summary>
		static readonly string HouseAndBedOnly = "{\"status\":0,\"data\":{\"furniture_inventory\":["
			+ "{\"id\":201,\"status\":1,\"furniture_id\":1001,\"use_flag\":true,\"room_id\":101,\"rare\":1,\"deco_use_flag\":[]},"
			+ "{\"id\":202,\"status\":1,\"furniture_id\":1002,\"use_flag\":true,\"room_id\":101,\"rare\":1,\"deco_use_flag\":[]}],\"next_page\":0}}";

		/// <summary>
		/// Joins ToMain and the given arrays in order: FromMain(ToTown, ToClaim) gives the four
		/// start steps, then the two town steps, then the six claim steps.
		/// </summary>
		static string[] FromMain(params string[][] steps) { return ToMain.Concat(steps.SelectMany(s => s)).ToArray(); }

		/// <summary>
		/// Returns the output from the first "&gt; " echo of the command to the end. The match is
		/// by prefix and finds the first occurrence. A command that was never echoed makes IndexOf
		/// return -1, and Substring then throws.
		/// </summary>
		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		/// <summary>
		/// Zero-padded year-month-day and 24-hour time, the form the server JSON uses for end and
		/// limit dates.
		/// </summary>
		static string Date(DateTime date) { return date.ToString("yyyy-MM-dd HH:mm:ss"); }

		[Fact]
		public void GachaListShowsTheThemesAsBannersWithTheirEndDatesAndABannerOpensGachaInfo()
		{
			// One day ahead, so the second theme is expected to carry the ending-soon label, while
			// the first, ending in 9999, is not.
			var soon = DateTime.Now.AddDays(1);
			var themes = "{\"status\":0,\"data\":{\"thema\":["
				+ "{\"id\":1,\"name\":\"おはなばたけ\",\"sort_num\":1,\"avatar_gacha_id\":11,\"furniture_gacha_id\":12,\"banner_url\":\"\",\"status\":1,\"description\":\"\",\"end_date\":\"9999-12-31 23:59:59\"},"
				+ "{\"id\":2,\"name\":\"ほしぞらナイト\",\"sort_num\":2,\"avatar_gacha_id\":21,\"furniture_gacha_id\":22,\"banner_url\":\"\",\"status\":1,\"description\":\"\",\"end_date\":\"" + Date(soon) + "\"}]}}";
			// Only the theme list is replaced; the last tap opens theme 2's banner so its
			// GachaInfo name can be checked.
			var output = new PlayerRun().Registered().Answer("gacha/getthemalist.json", themes)
				.Run(FromMain(new[] { "tap BottomMenu/ShopList", "tap ShopList/Gacha", "wait 30", "tap Content/2" }));

			// Theme 2's title must print before theme 1's, even though theme 1 has the lower
			// sort_num.
			Assert.True(output.IndexOf("+ GachaList/Content/2/Title  \"ほしぞらナイト\"") < output.IndexOf("+ GachaList/Content/1/Title  \"おはなばたけ\""));
			// The far end date prints as an empty end time, while the near one prints as
			// yyyy/MM/dd HH:mm followed by まで.
			Assert.Contains("+ GachaList/Content/1/EndTime  \"\"", output);
			Assert.Contains("+ GachaList/Content/2/EndTime  \"" + soon.ToString("yyyy/MM/dd HH:mm") + "まで\"", output);
			Assert.Contains("+ GachaList/Content/2/Expiring/Label  \"まもなく終了\"", output);
			Assert.DoesNotContain("Content/1/Expiring", output);
			// Only theme 1's banner gets the First label, and only theme 2's gets the Expiring
			// one.
			Assert.Contains("+ GachaList/Content/1/First/Label", output);
			Assert.DoesNotContain("Content/2/First", output);
			Assert.Contains("+ GachaInfo/Name  \"ほしぞらナイト\"", After(output, "tap Content/2"));
		}

		[Fact]
		public void GachaInfoShowsTheLineupInItsTabsWithThePreviewsAndPricesAndConfirmsADrawByCoinOrTicket()
		{
			// Declines a ticket draw for the single and closes the confirm. It then switches to
			// the interior tab, asks for five draws by ticket and accepts the offer to buy
			// tickets.
			var output = new PlayerRun().Registered().Run(FromMain(ToGachaInfo, new[] { "tap GachaInfo/Single", "wait 30", "tap GachaConfirm/Ticket", "tap DialogBox/No",
				"tap GachaConfirm/Close", "wait 30", "tap Tabs/Interior", "tap GachaInfo/Five", "wait 30", "tap GachaConfirm/Ticket", "tap DialogBox/Yes", "wait 30" }));

			Assert.Contains("+ GachaInfo/ItemPanel/Items/Content/Row(Clone)[2]/Top/Icon  [image hair_0102_m]", output);
			Assert.Contains("+ GachaInfo/ItemPanel/Items/Content/Row(Clone)[2]/Top/SR  \"SR\"", output);
			Assert.Contains("+ GachaInfoView/AvatarView/Avatar/Body  [spine", output);
			// The single lists 300 with a first-time price of 150. Five draws show 1250 on the
			// avatar tab.
			Assert.Contains("+ GachaInfo/Single/Price  \"300\"", output);
			Assert.Contains("+ GachaInfo/Single/Discount/Times  \"1回目限定\"", output);
			Assert.Contains("+ GachaInfo/Single/Discount/Price  \"150\"", output);
			Assert.Contains("+ GachaInfo/Five/Discount/Price  \"1250\"", output);
			Assert.Contains("/DialogBox/Message  \"ガチャチケットを1枚使ってガチャをまわしますか？\"", After(output, "tap GachaConfirm/Ticket"));
			// After switching to the interior tab, the single's discount price is removed and five
			// draws show 1000.
			var interior = After(output, "tap Tabs/Interior");
			Assert.Contains("+ GachaInfo/ItemPanel/Items/Content/Row(Clone)/Bottom/Icon  [image star_0000001006_m]", interior);
			Assert.Contains("+ GachaInfoView/RoomView/Items/light_0000001003(Clone)  [skeleton", interior);
			Assert.Contains("- GachaInfo/Single/Discount/Price  \"150\"", interior);
			Assert.Contains("+ GachaInfo/Five/Discount/Price  \"1000\"", interior);
			// Five interior draws cost 1000 coins or 5 tickets; the ticket dialog then offers to
			// buy tickets, and Yes lands on the coin age page.
			var five = After(output, "tap GachaInfo/Five");
			Assert.Contains("+ GachaConfirm/Type  \"インテリア\"", five);
			Assert.Contains("+ GachaConfirm/Coin/Num  \"1000\"", five);
			Assert.Contains("+ GachaConfirm/Ticket/Num  \"5\"", five);
			Assert.Contains("/DialogBox/Message  \"ガチャチケットが足りません。\\nガチャチケットを購入しますか？\"", After(five, "tap GachaConfirm/Ticket"));
			Assert.Contains("+ ShopCoinAge/Layout/Age(Clone)[3]/3/Range  \"20歳以上\"", After(five, "tap DialogBox/Yes"));
		}

		[Fact]
		public void ADrawTakesTheCoinsPlaysTheAnimationOfItsRarityAndShowsTheResultInItsFrameThenInTheInventory()
		{
			// WornOnly leaves the apron unowned, so its Possesse label must be absent until the
			// draw.
			var output = new PlayerRun().Registered().Answer("avatarbag/list.json", WornOnly)
				.Run(FromMain(ToGachaInfo, new[] { "tap GachaInfo/Single", "wait 30", "tap GachaConfirm/Coin", "tap DialogBox/Yes", "wait 120", "tap GachaAnime/Skip", "tap GachaResult/Close", "wait 30" }));

			// Checks only the part printed before the draw is accepted.
			Assert.DoesNotContain("Row(Clone)/Top/Possesse", output.Substring(0, output.IndexOf("> tap DialogBox/Yes")));
			Assert.Contains("/DialogBox/Message  \"150アポロコインを使ってガチャをまわしますか？\"", After(output, "tap GachaConfirm/Coin"));
			var drawn = After(output, "tap DialogBox/Yes");
			Assert.Contains("+ GachaAnime/Tanpatsu  [spine 1-10]", drawn);
			// The first single costs 150, so the starting 1200 coins drop to 1050. The next
			// single's discount moves to the second-time price of 200.
			Assert.Contains("+ Main/Canvas/INFO0::GachaResult/Coin/Value  \"1050\"", After(output, "tap GachaAnime/Skip"));
			Assert.Contains("+ GachaInfo/Single/Discount/Times  \"2回目限定\"", drawn);
			Assert.Contains("+ GachaInfo/Single/Discount/Price  \"200\"", drawn);
			// After the wait of 120, the single animation has switched to its rare clip and shows
			// the drawn item on the mannequin.
			Assert.Contains("+ GachaAnime/Tanpatsu  [spine rare]", After(output, "wait 120"));
			Assert.Contains("+ GachaAnime/Result/Mannequin(Clone)/Body  [spine stay", After(output, "wait 120"));
			var result = After(output, "tap GachaAnime/Skip");
			// The result shows the apron in the R frame, and the lineup row turns owned behind it.
			Assert.Contains("+ GachaResult/Tan/Name  \"エプロン\"", result);
			Assert.Contains("+ GachaResult/Tan/Icon/Frame  [image gacha_frame_r]", result);
			Assert.Contains("+ GachaInfo/ItemPanel/Items/Content/Row(Clone)/Top/Possesse  \"もっている\"", result);
			Assert.Contains("- GachaResult/Tan/Name  \"エプロン\"", After(output, "tap GachaResult/Close"));
		}

		[Fact]
		public void AFiveDrawShowsEachResultInTurnATapSkipsToTheNextAndTheResultsShowTheFiveInTheirFrames()
		{
			// HouseAndBedOnly keeps the lineup's interior items unowned; the five Skip taps step
			// through the five results.
			var output = new PlayerRun().Registered().Answer("room/list.json", HouseAndBedOnly).Run(FromMain(ToGachaInfo, new[] { "tap Tabs/Interior", "tap GachaInfo/Five", "wait 30",
				"tap GachaConfirm/Coin", "tap DialogBox/Yes", "wait 120", "tap GachaAnime/Skip", "tap GachaAnime/Skip", "tap GachaAnime/Skip", "tap GachaAnime/Skip", "tap GachaAnime/Skip" }));

			// Switching to the interior tab clears the owned label that the avatar row had.
			Assert.Contains("- GachaInfo/ItemPanel/Items/Content/Row(Clone)/Bottom/Possesse  \"もっている\"", After(output, "tap Tabs/Interior"));
			var drawn = After(output, "tap DialogBox/Yes");
			Assert.Contains("+ GachaAnime/Renzoku  [spine 1-5]", drawn);
			// Five interior draws cost 1000, so the balance goes from 1200 to 200.
			Assert.Contains("+ Main/Canvas/INFO0::GachaResult/Coin/Value  \"200\"", After(output, "tap GachaAnime/Skip"));
			Assert.Contains("+ GachaAnime/Result/Interior/InteriorScale/star_0000001006(Clone)  [skeleton", After(output, "wait 120"));
			// skipped starts at the first Skip. Searching for the next Skip from index 1 passes
			// over that first echo, so the cut holds only the second result, the light.
			var skipped = After(output, "tap GachaAnime/Skip");
			Assert.Contains("+ GachaAnime/Result/Interior/InteriorScale/light_0000001003(Clone)  [skeleton", skipped.Substring(0, skipped.IndexOf("> tap GachaAnime/Skip", 1)));
			// The last Skip's output holds the result list: the fourth item in the R frame and the
			// fifth in the N frame.
			var results = skipped.Substring(skipped.LastIndexOf("> tap GachaAnime/Skip"));
			Assert.Contains("+ GachaResult/Ren/Content/Item(Clone)[4]/Name  \"ハムスター\"", results);
			Assert.Contains("+ GachaResult/Ren/Content/Item(Clone)[4]/Icon/Frame  [image gacha_frame_r]", results);
			Assert.Contains("+ GachaResult/Ren/Content/Item(Clone)[5]/Icon/Frame  [image gacha_frame_n]", results);
			Assert.Contains("+ GachaInfo/ItemPanel/Items/Content/Row(Clone)/Bottom/Possesse  \"もっている\"", results);
		}

		[Fact]
		public void TooFewCoinsForADrawAskToBuyCoinsAndARefusedDrawKeepsTheCoins()
		{
			// The avatar tab's five draw costs 1250, more than the 1200 coins, so the coin dialog
			// offers to buy coins and Yes opens the age page.
			var few = new PlayerRun().Registered().Run(FromMain(ToGachaInfo, new[] { "tap GachaInfo/Five", "wait 30", "tap GachaConfirm/Coin", "tap DialogBox/Yes", "wait 30" }));
			// A failing execute reply must leave no animation, the coin balance at 1200 and the
			// Coin button still present; the state is checked from the final show.
			var refused = new PlayerRun().Registered().Answer("gacha/gachaexecute.json", "{\"status\":-1}")
				.Run(FromMain(ToGachaInfo, new[] { "tap GachaInfo/Single", "wait 30", "tap GachaConfirm/Coin", "tap DialogBox/Yes", "wait 60", "show" }));

			Assert.Contains("/DialogBox/Message  \"アポロコインが足りません。\\nアポロコインを購入しますか？\"", After(few, "tap GachaConfirm/Coin"));
			Assert.Contains("+ ShopCoinAge/Layout/Age(Clone)[3]/3/Range  \"20歳以上\"", After(few, "tap DialogBox/Yes"));
			Assert.DoesNotContain("GachaAnime", refused);
			Assert.Contains("  Main/Canvas/INFO0::GachaConfirm/Coin/Value  \"1200\"", After(refused, "show"));
			Assert.Contains("  GachaConfirm/Coin  [button]", After(refused, "show"));
		}

		[Fact]
		public void GachaTicketListsTheOwnedTicketsByExpiryWithTheExpiredLast()
		{
			// Tomorrow at noon and ten days ahead at noon. The ticket ending tomorrow is expected
			// to read まもなく期限切れ, while the later one shows its date.
			var today = DateTime.Now.Date.AddDays(1).AddHours(12);
			var later = DateTime.Now.Date.AddDays(10).AddHours(12);
			// Three stacks given out of order: 4 expired, 2 ending later, 1 ending soonest. The
			// list must order them 1, 2, 4, with the expired stack last.
			var items = "{\"status\":0,\"data\":{\"item_inventory\":["
				+ "{\"item_id\":16,\"category\":2,\"name\":\"ガチャチケット\",\"status\":1,\"id\":511,\"count\":4,\"use_limit_datetime\":\"" + Date(DateTime.Now.AddDays(-3)) + "\"},"
				+ "{\"item_id\":15,\"category\":2,\"name\":\"ガチャチケット\",\"status\":1,\"id\":512,\"count\":2,\"use_limit_datetime\":\"" + Date(later) + "\"},"
				+ "{\"item_id\":15,\"category\":2,\"name\":\"ガチャチケット\",\"status\":1,\"id\":513,\"count\":1,\"use_limit_datetime\":\"" + Date(today) + "\"}]}}";
			var output = new PlayerRun().Registered().Answer("item/list.json", items)
				.Run(FromMain(new[] { "tap BottomMenu/ShopList", "tap INFO0::ShopList/GachaTicket", "wait 30" }));

			Assert.Contains("+ GachaTicket/List/m_Content/Ticket(Clone)/Count  \"1枚\"", output);
			Assert.Contains("+ GachaTicket/List/m_Content/Ticket(Clone)/Limit  \"まもなく期限切れ\"", output);
			Assert.Contains("+ GachaTicket/List/m_Content/Ticket(Clone)[2]/Count  \"2枚\"", output);
			// The limit prints one day earlier at the same time, so a limit at noon on the 20th
			// reads 19日 12:00まで.
			Assert.Contains("+ GachaTicket/List/m_Content/Ticket(Clone)[2]/Limit  \"" + later.AddDays(-1).ToString("M月d日 H:mmまで") + "\"", output);
			Assert.Contains("+ GachaTicket/List/m_Content/Ticket(Clone)[3]/Count  \"4枚\"", output);
			Assert.Contains("+ GachaTicket/List/m_Content/Ticket(Clone)[3]/Limit  \"期限切れ\"", output);
		}

		[Fact]
		public void CoinPurchaseAsksTheAgeListsTheProductsAndTheStoreDeclinesWithoutAddingCoins()
		{
			// In this run the store declines the purchase, so no coin value may be printed after
			// the tap.
			var output = new PlayerRun().Registered().Run(FromMain(ToCoinShop, new[] { "tap Content/apollo_coin_100", "wait 60" }));

			Assert.Contains("+ ShopCoinAge/Layout/Age(Clone)[3]/3/Range  \"20歳以上\"", output);
			// The 1100 product shows its bonus split as 1000+100, its price as ￥1,200 and a
			// first-time label. The 3000-coin and gacha ticket products must not appear on this
			// page.
			Assert.Contains("+ ShopCoinBuy/Content/apollo_coin_1100/Bonus  \"（1000+100）\"", output);
			Assert.Contains("+ ShopCoinBuy/Content/apollo_coin_1100/Price  \"￥1,200\"", output);
			Assert.Contains("+ ShopCoinBuy/Content/apollo_coin_1100/FirstTimeLimited/Label", output);
			Assert.DoesNotContain("apollo_coin_100/FirstTimeLimited", output);
			Assert.DoesNotContain("apollo_coin_3000", output);
			Assert.DoesNotContain("gacha_ticket_1", output);
			var bought = After(output, "tap Content/apollo_coin_100");
			Assert.Contains("/DialogBox/Message  \"購入できませんでした。\"", bought);
			Assert.DoesNotContain("Coin/Value", bought);
		}

		[Fact]
		public void CoinPurchaseShowsTheServersRefusalsTheStoresUnreachabilityAndATicketPastItsSale()
		{
			// Shared route for the refusal runs; each run gets its own buystart answer.
			var buy = FromMain(ToCoinShop, new[] { "tap Content/apollo_coin_100", "wait 60" });
			// Reads the stub product list and sets every empty date_id of a type 2 product to
			// three hours ago, putting the gacha ticket product past its sale. The match needs the
			// exact spacing of the file.
			var products = System.IO.File.ReadAllText(System.IO.Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "coinshop", "index.json"));
			var ended = new PlayerRun().Registered().Answer("coinshop/index.json", products.Replace("\"type\": 2, \"date_id\": \"\"", "\"type\": 2, \"date_id\": \"" + Date(DateTime.Now.AddHours(-3)) + "\""))
				.Run(FromMain(new[] { "tap BottomMenu/ShopList", "tap ShopList/GachaTicket", "wait 30", "tap Age(Clone)[3]/3", "wait 60", "tap Content/gacha_ticket_1", "wait 60" }));
			// Status -301 carries this month's total, which the dialog shows as 5000円.
			var limit = new PlayerRun().Registered().Answer("coinshop/buystart.json", "{\"status\":-301,\"data\":{\"month_buycoin\":5000,\"message\":\"\"}}").Run(buy);
			// Status -302 shows the server's message as given.
			var message = new PlayerRun().Registered().Answer("coinshop/buystart.json", "{\"status\":-302,\"data\":{\"month_buycoin\":0,\"message\":\"ただいま購入できません。\"}}").Run(buy);
			// With the product list failing, the store-unreachable dialog appears, and OK closes
			// the coin buy page.
			var closed = new PlayerRun().Registered().Answer("coinshop/index.json", "{\"status\":-1}").Run(FromMain(ToCoinShop, new[] { "tap DialogBox/OK", "wait 30" }));

			Assert.Contains("/DialogBox/Message  \"今月の購入上限に達しています。\\n（今月のご購入：5000円）\"", limit);
			Assert.Contains("/DialogBox/Message  \"ただいま購入できません。\"", message);
			Assert.Contains("/DialogBox/Message  \"ストアに接続できませんでした。\"", closed);
			Assert.Contains("- ShopCoinBuy/Close  [button]", After(closed, "tap DialogBox/OK"));
			// The ended ticket shows 販売期間外です on its row and in the dialog, never the generic
			// purchase failure.
			Assert.Contains("+ ShopCoinBuy/Content/gacha_ticket_1/Message  \"販売期間外です\"", ended);
			Assert.Contains("/DialogBox/Message  \"販売期間外です\"", After(ended, "tap Content/gacha_ticket_1"));
			Assert.DoesNotContain("購入できませんでした", ended);
		}

		/// <summary>The furniture master with these frames (id, price, shop flag, publish window) before the stand-in's items.</summary>
		static string FramesBefore(params string[] frames)
		{
			// Inserts the frames at the start of the stub master's furniture array. The match
			// needs the exact text "furniture": [ with its space, and the added comma joins the
			// frames to the entries already there.
			var master = System.IO.File.ReadAllText(System.IO.Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data", "furnitureshop", "index.json"));
			return master.Replace("\"furniture\": [", "\"furniture\": [" + string.Join(",", frames) + ",");
		}

		/// <summary>
		/// One category 16 entry named はいけい plus its id. The shop flag and publish window default
		/// to listed and open, so Frame(3001, 100) is a listed 100-coin frame named はいけい3001.
		/// </summary>
		static string Frame(int id, int price, int shopFlag = 1, string start = "2024-01-01 00:00:00", string end = "2099-12-31 23:59:59")
		{
			return "{\"id\":" + id + ",\"category_id\":16,\"name\":\"はいけい" + id + "\",\"status\":1,\"publish_start_date\":\"" + start + "\",\"publish_end_date\":\"" + end
				+ "\",\"price\":" + price + ",\"shop_flag\":" + shopFlag + ",\"num\":1,\"prefab_name\":\"back_0000001004\",\"rare\":1,\"decoimage\":[],\"description\":\"\"}";
		}

		[Fact]
		public void FurnitureAndAvatarShopsBuyTheCartThroughThePurchaseListIntoTheirInventories()
		{
			// Buys one frame through the purchase list and closes the shop. It then opens the
			// avatar shop and buys one item from the second family tab the same way.
			var output = new PlayerRun().Registered().Answer("room/list.json", HouseAndBedOnly).Answer("avatarbag/list.json", WornOnly).Run(FromMain(ToFrames, new[] {
				"tap Row(Clone)/Top", "wait 30", "tap ItemPanel/Buy", "tap ShopPurchaseList/Buy", "wait 30", "tap DialogBox/OK", "wait 30", "tap Shop/Close", "wait 30",
				"tap ShopList/AvatarShop", "wait 60", "tap FamilyTab/Tab(Clone)[2]", "tap Row(Clone)/Top", "wait 30",
				"tap ItemPanel/Buy", "tap ShopPurchaseList/Buy", "wait 30", "tap DialogBox/OK", "wait 30" }));
			// Splits at the avatar shop tap so the furniture and avatar assertions do not see each
			// other's lines.
			var furniture = output.Substring(0, output.IndexOf("> tap ShopList/AvatarShop"));
			var avatar = After(output, "tap ShopList/AvatarShop");

			Assert.Contains("+ Shop/ItemPanel/Items/Content/Row(Clone)/Top/Price  \"250\"", furniture);
			Assert.DoesNotContain("Row(Clone)/Top/Possesse", furniture.Substring(0, furniture.IndexOf("> tap DialogBox/OK")));
			// Trying the frame puts it in the cart and in the room view, and the purchase list
			// totals its 250.
			var tried = After(furniture, "tap Row(Clone)/Top");
			Assert.Contains("+ Shop/Cart/Count  \"1\"", tried);
			Assert.Contains("+ ShopView/RoomView/Frames/back_0000001004  [skeleton", tried);
			Assert.Contains("+ ShopPurchaseList/Content/Item(Clone)/Name  \"ほしぞらのはいけい\"", tried);
			Assert.Contains("+ ShopPurchaseList/Total/Value  \"250\"", tried);
			var bought = After(furniture, "tap ShopPurchaseList/Buy");
			Assert.Contains("/DialogBox/Message  \"購入しました。\"", bought);
			// 1200 less the 250 frame leaves 950; the avatar item's 200 then leaves 750.
			Assert.Contains("+ Main/Canvas/INFO0::ShopPurchaseList/Coin/Value  \"950\"", bought);
			// After OK the cart is empty, the tried frame leaves the room view, and the row turns
			// owned.
			var back = After(furniture, "tap DialogBox/OK");
			Assert.Contains("+ Shop/Cart/Count  \"0\"", back);
			Assert.Contains("- ShopView/RoomView/Frames/back_0000001004", back);
			Assert.Contains("+ Shop/ItemPanel/Items/Content/Row(Clone)/Top/Possesse  \"もっている\"", back);
			Assert.Contains("Main/Canvas/INFO0::ShopList/Coin/Value  \"950\"", After(furniture, "tap Shop/Close"));

			Assert.Contains("+ Shop/ItemPanel/Items/Content/Row(Clone)/Top/Price  \"200\"", avatar);
			Assert.Contains("+ ShopPurchaseList/Content/Item(Clone)/Name  \"エプロン\"", avatar);
			Assert.Contains("+ Main/Canvas/INFO0::ShopPurchaseList/Coin/Value  \"750\"", After(avatar, "tap ShopPurchaseList/Buy"));
			Assert.DoesNotContain("Possesse", avatar.Substring(0, avatar.IndexOf("> tap DialogBox/OK")));
			var avatarBack = After(avatar, "tap DialogBox/OK");
			Assert.Contains("+ Shop/ItemPanel/Items/Content/Row(Clone)/Top/Possesse  \"もっている\"", avatarBack);
			Assert.Contains("+ Shop/Cart/Count  \"0\"", avatarBack);
		}

		[Fact]
		public void TheShopListsTheShopItemsInTheirPublishWindowAndTheCartHoldsAtMost21()
		{
			// 21 frames at 10 coins, plus three that must stay hidden: one whose window has ended,
			// one that opens in 2098, and one with shop flag 0.
			var frames = Enumerable.Range(3001, 21).Select(id => Frame(id, 10))
				.Concat(new[] { Frame(3100, 999, 1, "2024-01-01 00:00:00", "2024-12-31 23:59:59"), Frame(3101, 998, 1, "2098-01-01 00:00:00"), Frame(3102, 997, 0) });
			// Taps the top and then the bottom of rows 1 to 11, 22 taps in all; the first row's
			// name has no index, and later rows use [2] to [11].
			var taps = Enumerable.Range(0, 11).SelectMany(row => new[] { "tap Row(Clone)" + (row == 0 ? "" : "[" + (row + 1) + "]") + "/Top", "tap Row(Clone)" + (row == 0 ? "" : "[" + (row + 1) + "]") + "/Bottom" });
			var output = new PlayerRun().Registered().Answer("furnitureshop/index.json", FramesBefore(frames.ToArray())).Run(FromMain(ToFramesFromRoom, taps.ToArray()));

			// The 21 frames fill ten rows and row 11's top; row 11's bottom shows a stub item at
			// 250, and there is no row 12.
			Assert.Contains("+ Shop/ItemPanel/Items/Content/Row(Clone)[11]/Bottom/Price  \"250\"", output);
			Assert.DoesNotContain("Row(Clone)[12]", output);
			Assert.Contains("+ Shop/Cart/Count  \"21\"", output);
			// The 22nd tap finds the cart at its cap of 21: a dialog says so, and the cart count
			// is not printed again.
			var full = After(output, "tap Row(Clone)[11]/Bottom");
			Assert.Contains("/DialogBox/Message  \"カートに入れられるのは21こまでです。\"", full);
			Assert.DoesNotContain("Cart/Count", full);
		}

		[Fact]
		public void ThePurchaseListBuysOnlyTheItemsKeptWhenTheCoinsCoverThemAndStopsAtARefusal()
		{
			// Frames of 100, 2000 and 50 coins. The buy of 3001 is answered with coin 1100 and a
			// new id, and the other buys use the run's own replies.
			var output = new PlayerRun().Registered().Answer("furnitureshop/index.json", FramesBefore(Frame(3001, 100), Frame(3002, 2000), Frame(3003, 50)))
				.Answer("furnitureshop/buy.furniture_id=3001.json", "{\"status\":0,\"data\":{\"coin\":1100,\"idlist\":[{\"item_id\":3001,\"id\":301}]}}")
				.Run(FromMain(ToFrames, new[] { "tap Row(Clone)/Top", "tap Row(Clone)/Bottom", "tap Row(Clone)[2]/Top", "wait 30", "tap ItemPanel/Buy",
					"tap ShopPurchaseList/Buy", "tap DialogBox/No", "tap Item(Clone)[2]/Toggle", "tap ShopPurchaseList/Buy", "wait 30", "tap DialogBox/OK", "tap ShopPurchaseList/Close", "wait 30" }));

			// 100 + 2000 + 50 = 2150, more than the 1200 coins, so the first Buy asks to buy
			// coins.
			Assert.Contains("+ ShopPurchaseList/Total/Value  \"2150\"", output);
			Assert.Contains("/DialogBox/Message  \"アポロコインが足りません。\\nアポロコインを購入しますか？\"", After(output, "tap ShopPurchaseList/Buy"));
			// Unticking the second item, the 2000 frame, drops the total to 150.
			Assert.Contains("+ ShopPurchaseList/Total/Value  \"150\"", After(output, "tap Item(Clone)[2]/Toggle"));
			var bought = After(output, "tap DialogBox/No");
			// Skips ahead to the second Buy, the one after No.
			bought = bought.Substring(bought.IndexOf("> tap ShopPurchaseList/Buy"));
			// 3001 is bought and leaves the list with coins at 1100. 3003's buy is refused, so 50
			// stays as the total and one item stays in the cart.
			Assert.Contains("- ShopPurchaseList/Content/Item(Clone)/Name  \"はいけい3001\"", bought);
			Assert.Contains("+ Main/Canvas/INFO0::ShopPurchaseList/Coin/Value  \"1100\"", bought);
			Assert.Contains("/DialogBox/Message  \"購入できませんでした。\"", bought);
			Assert.Contains("+ ShopPurchaseList/Total/Value  \"50\"", bought);
			Assert.Contains("+ Shop/Cart/Count  \"1\"", After(output, "tap ShopPurchaseList/Close"));
		}

		[Fact]
		public void PurchaseHistoryListsTheCoinsGainedPageByPageThenThoseUsed()
		{
			// Drags the history list to load a further page of gains, then switches to the coins
			// used.
			var output = new PlayerRun().Registered().Run(FromMain(ToCoinShop, new[] { "tap ShopCoinBuy/History", "wait 30", "drag History/List 0,300",
				"tap PurchaseHistory/CoinUse", "wait 30" }));

			Assert.Contains("+ PurchaseHistory/History/List/m_Content/Item(Clone)/Memo  \"クエスト報酬\\nタイムラインを見よう\"", output);
			Assert.Contains("+ PurchaseHistory/History/List/m_Content/Item(Clone)[2]/Value  \"200\"", output);
			// The login bonus entry appears only after the drag, as the third item.
			Assert.DoesNotContain("ログインボーナス", output.Substring(0, output.IndexOf("> drag")));
			Assert.Contains("+ PurchaseHistory/History/List/m_Content/Item(Clone)[3]/Memo  \"ログインボーナス\\n3日目\"", After(output, "drag History/List 0,300"));
			var used = After(output, "tap PurchaseHistory/CoinUse");
			// The used list has a single entry: a 300-coin gacha covering three themes.
			Assert.Contains("+ PurchaseHistory/History/List/m_Content/Item(Clone)/Memo  \"ガチャ\\nおはなばたけほか2件\"", used);
			Assert.Contains("+ PurchaseHistory/History/List/m_Content/Item(Clone)/Value  \"-300\"", used);
			Assert.DoesNotContain("+ PurchaseHistory/History/List/m_Content/Item(Clone)[2]", used);
		}

		[Fact]
		public void QuestListPutsTheClearedFirstLeavesOutTheVideoQuestAndAClaimShowsTheQuestClearPopup()
		{
			// Claims the first quest's reward and closes the popup.
			var output = new PlayerRun().Registered().Run(FromMain(ToTown, ToClaim, new[] { "tap QuestClear(Clone)/Close", "wait 30" }));

			// The cleared quest is listed first, and the video quest is left out.
			Assert.Contains("+ QuestList/List/m_Content/Quest(Clone)/Title  \"タイムラインを3回見よう\"", output);
			Assert.Contains("+ QuestList/List/m_Content/Quest(Clone)/Clear/Label  \"達成\"", output);
			Assert.Contains("+ QuestList/List/m_Content/Quest(Clone)[2]/Title  \"タイムラインを見よう\"", output);
			Assert.DoesNotContain("動画を見よう", output);
			Assert.Contains("+ QuestInfo/Rewards/m_Content/Reward(Clone)[2]/Name  \"ガチャチケット\"", output);
			var claimed = After(output, "tap QuestInfo/Reward");
			Assert.Contains("+ QuestClear(Clone)/Title  \"タイムラインを3回見よう\"", claimed);
			Assert.Contains("+ QuestClear(Clone)/Rewards/Reward(Clone)/Count  \"x 100\"", claimed);
			// The reward of 100 raises 1200 to 1300. After the popup closes, the claimed quest is
			// gone and the next one is first.
			Assert.Contains("+ Main/Canvas/INFO0::QuestInfo/Coin/Value  \"1300\"", claimed);
			Assert.Contains("+ QuestList/List/m_Content/Quest(Clone)/Title  \"タイムラインを見よう\"", After(output, "tap QuestClear(Clone)/Close"));
		}

		[Fact]
		public void QuestClaimRefusedShowsADialogAndKeepsTheQuest()
		{
			// A failing claim reply shows a dialog and leaves the reward button, no popup and the
			// balance at 1200.
			var output = new PlayerRun().Registered().Answer("quest/clear.json", "{\"status\":-1}").Run(FromMain(ToTown, ToClaim, new[] { "tap DialogBox/OK", "wait 30", "show" }));

			Assert.Contains("/DialogBox/Message  \"ほうしゅうをうけとれませんでした。\"", output);
			var shown = After(output, "show");
			Assert.Contains("  QuestInfo/Reward  [button]", shown);
			Assert.DoesNotContain("QuestClear(Clone)", shown);
			Assert.Contains("  Main/Canvas/INFO0::QuestInfo/Coin/Value  \"1200\"", shown);
		}

		[Fact]
		public void TownShowsTheRandomUsersOpensAPresentScrollsAndATapOnAUserOpensTheirProfile()
		{
			// Opens the present at square 3, waits, swipes left and taps user 10003.
			var output = new PlayerRun().Registered().Run(FromMain(ToTown, new[] { "tap Square/3", "wait 10", "wait 60", "swipe left", "tap Square/10003" }));

			Assert.Contains("+ Town/Street/Square/10004  [object]", output);
			// The timer shows 04:59 before the present and 58:59 after it; the present adds 50,
			// taking 1200 to 1250, and floats a +50 plate.
			Assert.Contains("+ Town/Canvas/Timer/Time  \"04:59\"", output);
			var opened = After(output, "tap Square/3");
			Assert.Contains("+ Main/Canvas/INFO0::Town/Coin/Value  \"1250\"", opened);
			Assert.Contains("+ Town/Canvas/Timer/Time  \"58:59\"", opened);
			Assert.Contains("+ Town/Canvas/NumPlate(Clone)/Count  \"+50\"", opened);
			Assert.Contains("- Town/Street/Square/3  [object]", opened);
			// The swipe removes square 1 from the street.
			Assert.Contains("- Town/Street/Square/1  [object]", After(output, "swipe left"));
			Assert.Contains("+ OtherProfile/Name  \"ハナコ\"", After(output, "tap Square/10003"));
		}

		[Fact]
		public void TownPresentRefusedShowsTheDialogAndKeepsTheCoins()
		{
			// Both taps on square 3 get the refusal dialog; no coin value and no number plate may
			// follow.
			var output = new PlayerRun().Registered().Answer("gacha/towngachaexecute.json", "{\"status\":-1}")
				.Run(FromMain(ToTown, new[] { "tap Square/3", "wait 30", "tap DialogBox/OK", "tap Square/3", "wait 30" }));

			var opened = After(output, "tap Square/3");
			Assert.Contains("/DialogBox/Message  \"プレゼントをあけられませんでした。\\nしばらくしてからもう一度おためしください。\"", opened);
			// Cuts after OK first, so this After finds the second tap on square 3.
			Assert.Contains("/DialogBox/Message  \"プレゼントをあけられませんでした。", After(After(output, "tap DialogBox/OK"), "tap Square/3"));
			Assert.DoesNotContain("Coin/Value", opened);
			Assert.DoesNotContain("NumPlate", opened);
		}

		[Fact]
		public void RocketVisitsARandomUsersRoomOrOpensTheFriendsList()
		{
			// A random visit hides the button on success; when getotherdata fails the button
			// stays, and the friend button then opens the VisitList titled フレンド.
			var toRocket = new[] { "tap Town/Street/RocketPort", "wait 30" };
			var random = new PlayerRun().Registered().Run(FromMain(ToTown, toRocket, new[] { "tap Rocket/Random", "wait 60" }));
			var refused = new PlayerRun().Registered().Answer("user/getotherdata.json", "{\"status\":-1}")
				.Run(FromMain(ToTown, toRocket, new[] { "tap Rocket/Random", "wait 60", "show", "tap Rocket/Friend" }));

			Assert.Contains("+ Rocket/Random/Label  \"だれかのおへや\"", random);
			Assert.Contains("- Rocket/Random  [button]", After(random, "tap Rocket/Random"));
			Assert.Contains("  Rocket/Random  [button]", After(refused, "show"));
			Assert.Contains("+ Main/Canvas/INFO2::VisitList/Title  \"フレンド\"", After(refused, "tap Rocket/Friend"));
		}

		[Fact]
		public void GachaInfoOpensTheDressUpAndTheRoomEditorAndTheirBackReturnsToIt()
		{
			// Goes to the dress-up and back through Save's dialogs, then to the room editor from
			// the interior tab and back. Finally it checks that a single draw still opens its
			// confirm.
			var output = new PlayerRun().Registered().Run(FromMain(ToGachaInfo, new[] { "tap GachaInfo/FashionButton", "wait 30", "tap Save",
				"tap DialogBox/Yes", "tap DialogBox/OK", "tap DialogBox/Yes", "wait 30", "tap Tabs/Interior", "tap GachaInfo/RoomButton", "wait 60",
				"tap INFO0::Room/Back", "tap DialogBox/Yes", "wait 30", "tap GachaInfo/Single" }));

			Assert.Contains("+ Coorde/ItemPanel/Save  [button]", After(output, "tap GachaInfo/FashionButton"));
			Assert.Contains("- Coorde/ItemPanel/Save  [button]", After(output, "tap DialogBox/OK"));
			Assert.Contains("+ GachaInfo/RoomButton  [button]", After(output, "tap Tabs/Interior"));
			Assert.Contains("+ Room/ItemPanel/Save  [button]", After(output, "tap GachaInfo/RoomButton"));
			Assert.Contains("- Room/ItemPanel/Save  [button]", After(output, "tap INFO0::Room/Back"));
			Assert.Contains("+ GachaConfirm", After(output, "tap GachaInfo/Single"));
			// No "! " may appear anywhere in the output, across all the steps.
			Assert.DoesNotContain("! ", output);
		}

		/// <summary>ShopCoinAge takes its bar away before ShopCoinBuy's comes: ShopCoinBuy's close leaves the page under it with its own bar on top.</summary>
		[Fact]
		public void TheCoinShopsCloseLeavesNoBarOfTheAgePage()
		{
			// Opens the coin page from MyPage, picks the second age entry and closes the buy page.
			var output = new PlayerRun().Registered().Run(FromMain(new[] { "tap INFO0::MyPage/Coin", "wait 30", "tap Age(Clone)[2]/2", "wait 60",
				"tap ShopCoinBuy/Close", "wait 60", "show" }));

			var shown = After(output, "show");
			// The show must list MyPage and no part of ShopCoinAge.
			Assert.Contains("Main/Canvas/INFO0::MyPage/Title  \"マイページ\"", shown);
			Assert.DoesNotContain("INFO0::ShopCoinAge", shown);
		}

		/// <summary>An editor opened from a shop is loaded over it: its back returns to the live shop, and the shop's back to ShopList, with no editor left.</summary>
		[Fact]
		public void AShopsRoomEditorGoesBackToTheShopAndTheShopToShopList()
		{
			// Enters the room editor from the furniture shop, backs out with Yes, then backs out
			// of the shop.
			var output = new PlayerRun().Registered().Run(FromMain(new[] { "tap BottomMenu/ShopList", "tap ShopList/FurnitureShop", "wait 60", "tap Shop/RoomButtons/Room",
				"wait 60", "tap INFO0::Room/Back", "tap DialogBox/Yes", "wait 30", "tap INFO0::Shop/Back", "wait 60" }));

			Assert.Contains("- Room/ItemPanel/Save  [button]", After(output, "tap DialogBox/Yes"));
			Assert.Contains("+ ShopList/FurnitureShop  [button]", After(output, "tap INFO0::Shop/Back"));
			Assert.DoesNotContain("! ", output);
		}

		/// <summary>The room editor opened from GachaInfo opens ItemList (いちらん), whose back returns to the editor.</summary>
		[Fact]
		public void GachaInfosRoomEditorOpensItemListAndComesBack()
		{
			// Opens the room editor from the interior tab, then ItemList, and backs out of it.
			var output = new PlayerRun().Registered().Run(FromMain(ToGachaInfo, new[] { "tap Tabs/Interior", "tap GachaInfo/RoomButton", "wait 60",
				"tap Room/ListButton", "wait 30", "tap INFO0::ItemList/Back", "wait 30" }));

			Assert.Contains("+ ItemList/RoomTitle  \"かぐ\"", After(output, "tap Room/ListButton"));
			Assert.Contains("+ Room/ItemPanel/Save  [button]", After(output, "tap INFO0::ItemList/Back"));
			Assert.DoesNotContain("! ", output);
		}
	}
}
