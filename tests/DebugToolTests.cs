/*
 * Boots DebugTitle and DebugWindow together and drives the debug window by swipes, taps and typed
 * text, then checks what it logs. The checks cover the requests it sends, its command history
 * recalled by Prev, its log filter and its frame, memory and cache figures.
 */
using Xunit;

namespace Tests
{
	/// <summary>The debug tools: the debug window over the debug boot, as a developer opens it from the player.</summary>
	public class DebugToolTests
	{
		const string DebugBoot = "DebugTitle,DebugWindow";

		[Fact]
		public void DebugWindowShowsByItsSwipesSendsCommandsAndFiltersItsLog()
		{
			var output = new PlayerRun().RunScene(DebugBoot,
				"type UserId 10001", "tap Login/Login",
				"swipe up", "swipe down", "swipe left", "show",
				"swipe up", "swipe right", "swipe left",
				"tap DebugButton", "tap Preset", "tap Send", "type Command give_coin user_id 10001", "tap Send",
				"tap Prev", "tap Prev", "type Filter give_coin", "tap Update", "show");
			// This cut runs from the first show to the next swipe up: the up, down, left order
			// must leave DebugButton hidden, while the later up, right, left shows it.
			var wrongOrder = output.Substring(output.IndexOf("> show"), output.IndexOf("> swipe up", output.IndexOf("> show")) - output.IndexOf("> show"));
			var filtered = output.Substring(output.LastIndexOf("> show"));

			Assert.DoesNotContain("DebugButton", wrongOrder);
			Assert.Contains("+ DebugWindow/DebugButton  [toggle off]", output);
			Assert.Contains("gamedata/setdata.json gamedata=%7B+log+%3A+%5B", output);
			Assert.Contains("debug/command.json command=login_bonus_reset&user_id=10001&day=1&session_key=", output);
			// The first Prev recalls the last command sent, give_coin. The second recalls the
			// Preset's login_bonus_reset for user 10001, day 1.
			Assert.Contains("+ DebugWindow/Panel/Command  [input \"give_coin user_id 10001\"]", output.Substring(output.IndexOf("> tap Prev")));
			Assert.Contains("+ DebugWindow/Panel/Command  [input \"login_bonus_reset user_id 10001 day 1\"]", output.Substring(output.LastIndexOf("> tap Prev")));
			// Filtering on give_coin leaves exactly one LogItem line in the final show: that
			// request with its answer.
			Assert.Single(filtered.Split('\n'), line => line.Contains("LogItem(Clone)"));
			Assert.Contains("debug/command.json command=give_coin&user_id=10001&session_key=f0e1d2c3b4a5968778695a4b3c2d1e0f&app_version=100\\n{\"status\":0}", filtered);
		}

		[Fact]
		public void DebugWindowShowsTheFramesMemoryAndCacheFigures()
		{
			var output = new PlayerRun().RunScene(DebugBoot, "tap DebugOnOff", "tap DebugButton", "wait 60", "tap Panel/Memory/GC", "show");
			var shown = output.Substring(output.LastIndexOf("> show"));

			Assert.Contains("+ DebugTitle/DebugOnOff/Label  \"Debug On\"", output);
			// The figures change from run to run, so only their shape is matched: FPS with one
			// decimal place, the others as whole numbers.
			Assert.Matches("DebugWindow/Panel/Fps/Value  \"[0-9]+\\.[0-9]\"", shown);
			Assert.Matches("DebugWindow/Panel/Memory/Mono  \"[0-9]+\"", shown);
			Assert.Matches("DebugWindow/Panel/Cache/Occupied  \"[0-9]+\"", shown);
			Assert.Matches("DebugWindow/Panel/Cache/Free  \"[0-9]+\"", shown);
			Assert.Matches("DebugWindow/Panel/Cache/Max  \"[0-9]+\"", shown);
			Assert.DoesNotContain("\n! ", output);
		}
	}
}
