using Xunit;

namespace Tests
{
	/// <summary>Dress-up, items and the alien (#4), each job run from the player's start.</summary>
	public class AvatarTests
	{
		static readonly string[] ToItemTop = { "tap Agree", "wait 150", "tap TapToStart", "wait 400", "tap BottomMenu/ItemTop" };
		static readonly string[] ToTitle = { "tap Agree", "wait 150" };

		static string[] Then(string[] start, params string[] commands)
		{
			var all = new string[start.Length + commands.Length];
			start.CopyTo(all, 0);
			commands.CopyTo(all, start.Length);
			return all;
		}

		static string After(string output, string command)
		{
			return output.Substring(output.IndexOf("> " + command));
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
			Assert.DoesNotContain("Num  \"x 1\"", output);
			Assert.DoesNotContain("\"50 / 50\"", output);
		}

		[Fact]
		public void DeviceChangeSendsTheMailThenTakesTheCode()
		{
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
			Assert.DoesNotContain("- ModelChangeStart/Send  [button]", output);
		}
	}
}
