using System.IO;
using UnityStandIn;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The store's paid branch: only a test's own call to Store.AllowNextPurchase lets a purchase through, so this test hosts
	/// the game in its own process (the player's Phone), where it can make that call; no run of the player pays.
	/// </summary>
	[Collection(WidgetTests.InThisProcess)]
	public class StoreTests
	{
		[Fact]
		public void APaidCoinPurchaseSendsTheReceiptsProductToTheServerAndShowsTheCoins()
		{
			// only the receipt's product is answered as bought; any other product id is refused
			var run = new PlayerRun().Registered()
				.Answer("coinshop/buygoogle.json", "{\"status\":1}")
				.Answer("coinshop/buygoogle.product_id=apollo_coin_100.json", "{\"status\":0,\"data\":{\"buyresult\":1}}");
			var output = new StringWriter();
			using (var phone = new Player.Phone(PlayerRun.Root, run.Storage, run.ServerData, output))
			{
				foreach (var command in new[] { "wait 60", "tap Agree", "wait 150", "tap TapToStart", "wait 400",
					"tap BottomMenu/ShopList", "tap ShopList/Coin", "wait 30", "tap Age(Clone)[3]/3", "wait 60" })
				{
					phone.Run(command);
				}
				// Called after the walk to the coin list and right before the tap, so the one
				// purchase it lets through is this one.
				Store.AllowNextPurchase();
				phone.Run("tap Content/apollo_coin_100");
				phone.Run("wait 60");
			}

			var bought = output.ToString();
			// Only output from the tap on counts, so a dialog or coin value shown earlier cannot
			// pass the checks. If the tap was never printed, IndexOf gives -1 and Substring
			// throws.
			bought = bought.Substring(bought.IndexOf("> tap Content/apollo_coin_100"));
			Assert.Contains("/DialogBox/Message  \"購入しました。\"", bought);
			Assert.Contains("Coin/Value  \"1300\"", bought);
		}
	}
}
