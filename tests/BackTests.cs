using System.Linq;
using Xunit;

namespace Tests
{
	/// <summary>The ways back (#14), each run from the player's start on a registered phone: each ends on the page the user came from.</summary>
	public class BackTests
	{
		static readonly string[] ToMain = { "tap Agree", "wait 150", "tap TapToStart", "wait 400" };

		static string Run(PlayerRun run, params string[] commands) { return run.Run(ToMain.Concat(commands).ToArray()); }

		static string After(string output, string command) { return output.Substring(output.IndexOf("> " + command)); }

		/// <summary>The page that opened ItemList was left (MyProfile over ItemTop, destroyed with it); its back still shows it again.</summary>
		[Fact]
		public void ItemListOpenedFromAPageThatWasDestroyedGoesBackToIt()
		{
			var output = Run(new PlayerRun().Registered(), "tap BottomMenu/ItemTop", "tap INFO0::ItemTop/Level", "tap MyProfile/ItemList", "wait 30",
				"tap INFO0::ItemList/Back");

			var back = After(output, "tap INFO0::ItemList/Back");
			Assert.Contains("+ MyProfile/ItemList  [button]", back);
			Assert.DoesNotContain("\n! ", output);
		}
	}
}
