/*
 * Drives the baccarat scene through Harness, which runs text commands (call a method, wait some
 * seconds, load a scene) and returns a text listing of what is shown. The tests cover the entry
 * screen, betting, cancelling and rebetting, a dealt round whose turned cards must agree with the
 * server's winner, replies with no round or a refusal, the history, guide and exit, and the
 * third-card rules of GenerateResult, reached by reflection. Rank, Credit, Icons, Until, Result
 * and Refused come from DragonTigerTests through the static import, and each test disposes its own
 * Harness.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static DragonTigerTests;

public class BaccaratTests
{
	const string M = "call BaccaratMain ";

	/// <summary>The hand's total from its turned cards, 10 to K counting 0.</summary>
	static int Hand(string side)
	{
		int sum = 0;
		for (int i = 1; i <= 3; i++)
			if (Mathf.Abs(GameObject.Find(side + "Card " + i).transform.eulerAngles.y - 180) < 1) sum += Math.Min(Rank(side + "Card " + i), 10) % 10;
		return sum % 10;
	}

	[Fact]
	public void EntryShowsCreditAndHistoryWithTheGuideHidden()
	{
		using var h = new Harness();
		h.Open("Baccarat");
		Assert.Contains("TextCredit: 1000.00", h.Show());
		Assert.Null(GameObject.Find("Guide"));
		// A round is played and the scene reloaded, so the credit and the history must come back
		// after the load.
		h.Run(M + "PlaceBet 1", M + "Deal", "wait 12");
		h.Run("load Baccarat", "wait 1");
		Assert.Contains(Credit(), h.Show());
		// Fourteen history icons: the first holds the round's result code 1, 2 or 3 and the other
		// thirteen are 0.
		Assert.Matches("^[123]0{13}$", Icons());
	}

	[Fact]
	public void BetsOnTheThreeAreasCancelAndRebet()
	{
		using var h = new Harness();
		h.Open("Baccarat");
		// After two chip changes the three bets total 560, taken from the 1000 credit to leave
		// 440.
		h.Run(M + "PlaceBet 0", M + "ChangeChipValue 1", M + "PlaceBet 1", M + "ChangeChipValue 3", M + "PlaceBet 2", "wait 0.5");
		Assert.Contains("TextTotalBet: 560.00", h.Show());
		Assert.Contains("TextCredit: 440.00", h.Show());
		Assert.Equal(1, GameObject.Find("BetBankerArea").transform.childCount);
		// Cancel gives back the whole stake and removes the chips from the areas; Rebet then puts
		// back the same 560.
		h.Run(M + "CancelBet", "wait 1.1");
		Assert.Contains("TextCredit: 1000.00", h.Show());
		Assert.Equal(0, GameObject.Find("BetBankerArea").transform.childCount);
		h.Run(M + "Rebet");
		Assert.Contains("TextTotalBet: 560.00", h.Show());
	}

	[Fact]
	public void DealSqueezesTheLargerStakeAndPaysTheServersWinner()
	{
		using var h = new Harness();
		h.Open("Baccarat");
		// r is the round's winner code, checked below as 1 player, 2 tie, 3 banker against the
		// dealt totals.
		string r = Result(h.Run(M + "ChangeChipValue 2", M + "PlaceBet 2", M + "PlaceBet 0", M + "PlaceBet 2", M + "Deal", "wait 0.1"));
		int squeezes = 0;
		// Steps the game until a winner is shown; whenever the bend group is up, the test opens
		// the card and counts one squeeze.
		Until(h, () => h.Show().Contains("TextWinner"), () =>
		{
			if (GameObject.Find("BendCardGroup") == null) return;
			// The banker's second card waits face down for the first squeeze.
			if (squeezes++ == 0) Assert.NotEqual(180, GameObject.Find("BankerCard 2").transform.eulerAngles.y, 0);
			h.Run(M + "OpenCard", "wait 1.1");
		});
		Assert.InRange(squeezes, 1, 2);
		int p = Hand("Player"), b = Hand("Banker");
		// The higher total wins and equal totals tie; this must match the server's code and the
		// winner text.
		Assert.Equal(r, p > b ? "1" : p == b ? "2" : "3");
		Assert.Contains("TextWinner: " + (r == "1" ? "Player\\nWIN" : r == "2" ? "Tie" : "Banker\\nWIN"), h.Show());
		h.Run("wait 3.5");
		Assert.Contains(Credit(), h.Show());
		Assert.Equal(r + "0000000000000", Icons());
	}

	[Fact]
	public void DealThatGetsNoRoundLeavesCancelAndDealUsable()
	{
		using var h = new Harness();
		h.Open("Baccarat");
		// With the server disposed, every later request fails to connect.
		h.Server.Dispose();
		// The reply has no result block.
		h.Run(M + "PlaceBet 0", M + "Deal", M + "ReturnedResult {}", "wait 1");
		// An empty reply shows the server-error message, and the event system stays so the buttons
		// still respond.
		Assert.Contains("ErrorText: Server error, please contact admin", h.Show());
		Assert.NotNull(GameObject.Find("EventSystem"));
		// A second Deal now fails to connect, and the cancel and deal buttons must still be there.
		h.Run(M + "Deal", "wait 1");
		Assert.Contains("ErrorText: Unable to connect to the server.", h.Show());
		Assert.All(new[] { "EventSystem", "CancelButton", "DealButton" }, o => Assert.NotNull(GameObject.Find(o)));
		// Dealt again, the server refuses the stake; after Cancel the areas take bets again.
		h.Run(M + "Deal");
		BaccaratMain.Instance().ReturnedResult(Refused);
		h.Run("wait 1");
		Assert.All(new[] { "EventSystem", "CancelButton", "DealButton" }, o => Assert.NotNull(GameObject.Find(o)));
		h.Run(M + "CancelBet");
		Assert.Contains("TextCredit: 1000.00", h.Show());
		// Once the refused stake is cancelled, every bet button is interactable again.
		Assert.All(GameObject.FindGameObjectsWithTag("BetButton"), b => Assert.True(b.GetComponent<UnityEngine.UI.Button>().interactable));
	}

	[Fact]
	public void HistoryGuideAndExit()
	{
		using var h = new Harness();
		h.Open("Baccarat");
		h.Run(M + "ShowHistory true", "call historyController ShowHistory", "wait 0.6", M + "ShowGuide");
		Assert.NotNull(GameObject.Find("HistorySheet"));
		Assert.NotNull(GameObject.Find("Guide"));
		// ShowGuide is called a second time before ExitGame, which after a second leaves for the
		// GameContent scene.
		h.Run(M + "ShowGuide", M + "ExitGame", "wait 1");
		Assert.Equal("GameContent", Engine.CurrentScene);
	}

	[Fact]
	public void GenerateResultDrawsThirdCardsByTheRules()
	{
		using var h = new Harness();
		h.Open("Baccarat");
		var m = BaccaratMain.Instance();
		const BindingFlags F = BindingFlags.NonPublic | BindingFlags.Instance;
		// 300 rounds cycle the requested winner w through 1, 2 and 3: n = 0 gives 1, n = 1 gives
		// 2, n = 2 gives 3.
		for (int n = 0; n < 300; n++)
		{
			int w = n % 3 + 1;
			typeof(BaccaratMain).GetMethod("GenerateResult", F).Invoke(m, new object[] { w });
			// Stops the coroutines on the main object so none started for one generated round runs
			// on into the next.
			m.StopAllCoroutines();
			var pc = (int[])typeof(BaccaratMain).GetField("pCardPoint", F).GetValue(m);
			var bc = (int[])typeof(BaccaratMain).GetField("bCardPoint", F).GetValue(m);
			// A third point of 0 means no third card was drawn; the first two cards give each
			// side's starting total mod 10.
			int p = (pc[0] + pc[1]) % 10, b = (bc[0] + bc[1]) % 10;
			bool natural = p >= 8 || b >= 8;
			// The player draws on 0 to 5; the banker on 0 to 2, or on 3 to 6 when not above the player's total.
			Assert.Equal(!natural && p <= 5, pc[2] > 0);
			p = (p + pc[2]) % 10;
			// The banker's rule uses the player's total after any third card: player cards 3, 2, 4
			// make 5, which draws and becomes 9, so a banker on 6 must draw, as 6 is at most 9.
			Assert.Equal(!natural && (b <= 2 || b <= 6 && b <= p), bc[2] > 0);
			b = (b + bc[2]) % 10;
			// Whatever cards were drawn, the outcome must be the winner that was asked for.
			Assert.Equal(w, p > b ? 1 : p == b ? 2 : 3);
		}
	}
}
