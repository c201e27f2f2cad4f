/*
 * Drives the Dragon Tiger table end to end through a Harness. Each test logs in, loads the scene
 * and sends host commands such as call, wait, load and key. It then checks the text the host
 * shows, the scene graph and MainController's balance. The static helpers read state straight from
 * Unity objects: Icons turns the history grid's sprites into a digit string, Rank reads a card's
 * rank from its texture offset, Result pulls the round's result digit from the printed log, and
 * Credit formats the balance the way the credit label should show it.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DragonTigerTests
{
	/// <summary>
	/// Prefix for host commands that call a method on the DragonTigerMain object; the trailing
	/// space separates it from the method name that follows.
	/// </summary>
	const string M = "call DragonTigerMain ";

	/// <summary>The server's reply to a stake it refuses: an error and no round.</summary>
	internal const string Refused = "{\"slotArcadeResult\":{\"die\":\"0\",\"kick\":\"0\",\"kickMsg\":\"\",\"error\":\"Insufficient balance.\",\"history\":\"\",\"playernewbalance\":\"5.00\",\"result\":\"\",\"winamt\":\"0.00\"}}";

	/// <summary>Steps a quarter second at a time (doing each first) until done, at most 20 s.</summary>
	internal static void Until(Harness h, Func<bool> done, Action each = null)
	{
		// At most 80 steps of 0.25 s make the 20 s ceiling. done is tested before each step, so a
		// condition that already holds costs no wait, and each runs before every wait.
		for (int i = 0; i < 80 && !done(); i++) { each?.Invoke(); h.Run("wait 0.25"); }
		// Tested once more so that a timeout fails the test instead of returning quietly.
		Assert.True(done());
	}

	/// <summary>The history grid row by row, a digit a slot (0 for an empty one).</summary>
	internal static string Icons()
	{
		var sheet = UnityEngine.Object.FindObjectOfType<DragonTigerHistoryController>().HistorySheet.transform;
		// The last character of each slot's sprite name is read as a digit and used as an index
		// into "1230". A sprite ending in 0 gives '1' and one ending in 3 gives '0'; any other
		// last character would index outside the string and throw.
		return string.Concat(Enumerable.Range(0, sheet.childCount).Select(i => "1230"[sheet.GetChild(i).GetComponent<Image>().sprite.name[^1] - '0']));
	}

	/// <summary>
	/// Only the first "result": "d" pair in the log is taken, and only a single digit; with no
	/// match the group value is empty.
	/// </summary>
	internal static string Result(string log) { return Regex.Match(log, "\"result\": \"(\\d)\"").Groups[1].Value; }

	/// <summary>
	/// Formats with "f2" in the current culture, as the label does; for example, a balance of 1000
	/// gives "TextCredit: 1000.00".
	/// </summary>
	internal static string Credit() { return "TextCredit: " + MainController.Instance().balance.ToString("f2"); }

	/// <summary>A card's rank from its face's cell in the 13 by 4 sheet.</summary>
	internal static int Rank(string card)
	{
		// The face sheet has 13 columns, so the x offset is a multiple of 1/13. Multiplying by 13
		// and rounding gives the column, and +1 makes ranks run from 1 to 13; for example, an
		// offset of 0.3077 gives column 4 and rank 5.
		return Mathf.RoundToInt(GameObject.Find(card).transform.Find("Front").GetComponent<MeshRenderer>().material.mainTextureOffset.x * 13) + 1;
	}

	[Fact]
	public void EntryShowsTheCreditAndTheServersHistory()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// One round is dealt and given 8 s to finish, so the server holds one history entry when
		// the scene is reloaded.
		h.Run(M + "PlaceBet 0", M + "Deal", "wait 8");
		h.Run("load DragonTiger", "wait 1");
		Assert.Contains(Credit(), h.Show());
		// One slot is filled with a result digit from 1 to 3 and the other 13 are empty.
		Assert.Matches("^[123]0{13}$", Icons());
	}

	[Fact]
	public void ChipsTappedOrDraggedLandOnTheirArea()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// One chip reaches the table by a drag that ends at 184,216 and another by PlaceBet; the
		// loop below expects one chip each on the Dragon and Tiger areas.
		h.Run(M + "ChangeChipValue 1", "call Chip1 OnBeginDrag 0,0", "call Chip1 OnDrag 184,216", "wait 0.1", "call Chip1 OnEndDrag 184,216",
			M + "ChangeChipValue 2", M + "PlaceBet 2", "wait 0.5");
		Assert.Contains("TextTotalBet: 150.00", h.Show());
		foreach (var area in new[] { "BetDragonArea", "BetTigerArea" })
		{
			var a = (RectTransform)GameObject.Find(area).transform;
			Assert.Equal(1, a.childCount);
			// The chip settles on its area, whose 3.5 by 3 box is centred on the area's position.
			Vector3 off = a.GetChild(0).position - a.position;
			// Each offset component must be within half of sizeDelta on its axis; the failure
			// message names the area and where the chip ended.
			Assert.True(Mathf.Abs(off.x) <= a.sizeDelta.x / 2 && Mathf.Abs(off.y) <= a.sizeDelta.y / 2, area + " chip at " + a.GetChild(0).position);
		}
		// The 1.1 s wait lets the cancel finish before the areas are checked.
		h.Run(M + "CancelBet", "wait 1.1");
		// The trailing newline pins the empty total as exactly "0", without the "f2" form that
		// amounts use.
		Assert.Contains("TextTotalBet: 0\n", h.Show());
		Assert.Contains("TextCredit: 1000.00", h.Show());
		Assert.Equal(0, GameObject.Find("BetDragonArea").transform.childCount);
	}

	[Fact]
	public void DraggingAChipThatIsNotSelectedBetsItsOwnValue()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// Chip3 is dragged without ChangeChipValue, so its own value is staked; the later drag of
		// Chip0 adds to the same total.
		h.Run("call Chip3 OnBeginDrag 0,0", "call Chip3 OnDrag 184,216", "wait 0.1", "call Chip3 OnEndDrag 184,216");
		Assert.Contains("TextTotalBet: 500.00", h.Show());
		h.Run("call Chip0 OnBeginDrag 0,0", "call Chip0 OnDrag 184,216", "wait 0.1", "call Chip0 OnEndDrag 184,216");
		Assert.Contains("TextTotalBet: 510.00", h.Show());
	}

	[Fact]
	public void DealTurnsCardsThatFitTheResultAndPays()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// The Deal's printed reply supplies the result digit. Right after Deal, before any payout,
		// credit has dropped by the 200 staked: 1000 minus 200 gives 800.
		string r = Result(h.Run(M + "ChangeChipValue 2", M + "PlaceBet 0", M + "PlaceBet 1", M + "Deal", "wait 0.1"));
		Assert.Contains("TextCredit: 800.00", h.Show());
		// The winner label appears only once the cards have turned, which happens at no fixed
		// time.
		Until(h, () => h.Show().Contains("TextWinner"));
		int d = Rank("DragonCard"), t = Rank("TigerCard");
		Assert.Contains("TextWinner: " + (r == "1" ? "TIGER" : r == "2" ? "TIE" : "DRAGON"), h.Show());
		// The drawn ranks must agree with the server: a higher Tiger gives 1, equal ranks give 2,
		// and a higher Dragon gives 3.
		Assert.Equal(r, t > d ? "1" : t == d ? "2" : "3");
		// A turned card faces y = 180 degrees, compared to one decimal place.
		Assert.Equal(180, GameObject.Find("TigerCard").transform.eulerAngles.y, 1);
		h.Run("wait 4.5");
		Assert.Contains(Credit(), h.Show());
		Assert.Contains("TextTotalBet: 0\n", h.Show());
		// The new result heads the history, and the other 13 slots are still empty.
		Assert.Equal(r + "0000000000000", Icons());
	}

	[Fact]
	public void DealThatGetsNoRoundGivesTheStakeBackAndFreesTheTable()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// With the server disposed before the deal, the first Deal cannot connect.
		h.Server.Dispose();
		h.Run(M + "PlaceBet 0", M + "PlaceBet 2", M + "Deal", "wait 1");
		Assert.Contains("ErrorText: Unable to connect to the server.", h.Show());
		// Dealt again, the reply has no result block.
		h.Run(M + "Deal", M + "ReturnedResult {}", "wait 1");
		// An EventSystem that still exists is taken to mean the table accepts input again after
		// the empty reply.
		Assert.NotNull(GameObject.Find("EventSystem"));
		h.Run(M + "CancelBet", "wait 1.1");
		Assert.Contains("TextCredit: 1000.00", h.Show());
		// Dealt again, the server refuses the stake.
		h.Run(M + "PlaceBet 0", M + "Deal");
		// The refusal is passed straight to ReturnedResult, because the server was disposed above.
		UnityEngine.Object.FindObjectOfType<DragonTigerMain>().ReturnedResult(Refused);
		h.Run("wait 1");
		Assert.NotNull(GameObject.Find("EventSystem"));
		h.Run(M + "CancelBet", "wait 1.1");
		// Cancelling returns every stake, so credit is back to the starting 1000.
		Assert.Contains("TextCredit: 1000.00", h.Show());
	}

	[Fact]
	public void RebetPlacesTheLastDealtChips()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// Rebet before any deal has nothing to place and must not throw.
		Assert.DoesNotContain("Exception", h.Run(M + "Rebet"));
		Assert.Contains("TextTotalBet: 0\n", h.Show());
		// The dealt round holds the chips on areas 0 and 2. The chip added on area 1 after the
		// deal is cancelled, so Rebet restores only the dealt pair.
		h.Run(M + "PlaceBet 0", M + "ChangeChipValue 1", M + "PlaceBet 2", M + "Deal", "wait 8", M + "PlaceBet 1", M + "CancelBet", "wait 1.1", M + "Rebet");
		Assert.Contains("TextTotalBet: 60.00", h.Show());
		Assert.Equal(1, GameObject.Find("BetTigerArea").transform.childCount);
		Assert.Equal(0, GameObject.Find("BetTieArea").transform.childCount);
		// A chip added after a rebet is not part of the next one.
		h.Run(M + "PlaceBet 1", M + "CancelBet", "wait 1.1", M + "Rebet");
		Assert.Equal(0, GameObject.Find("BetTieArea").transform.childCount);
		// The rebet stake deals like any other, and its settlement ends up in the balance.
		h.Run(M + "Deal", "wait 8");
		Assert.Contains(Credit(), h.Show());
	}

	[Fact]
	public void HistoryPanelSlidesAndGuidePages()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// The panel's anchored x is 0 while it is hidden and -200 while it is shown, and
		// ShowHistory toggles between the two; HistorySheet exists only while the panel is open.
		var panel = (RectTransform)GameObject.Find("historyController").transform;
		h.Run("call historyController ShowHistory", "wait 0.6");
		Assert.Equal(-200, panel.anchoredPosition.x);
		Assert.NotNull(GameObject.Find("HistorySheet"));
		h.Run("call historyController ShowHistory", "wait 0.6");
		Assert.Equal(0, panel.anchoredPosition.x);
		Assert.Null(GameObject.Find("HistorySheet"));

		// Two forward steps from the first page reach page 3, the last one, where the Next button
		// is gone.
		h.Run(M + "DisplayGuide", "call GameGuide Open", "call GameGuide NextPage 1", "call GameGuide NextPage 1", "call GameGuide ChangeLanguage English");
		Assert.Contains("eng: Page 3", h.Show());
		Assert.Null(GameObject.Find("ButtonNext"));
		// Stepping back to the first page removes Previous; the language switch changes the prefix
		// of the page text.
		h.Run("call GameGuide NextPage -1", "call GameGuide NextPage -1", "call GameGuide ChangeLanguage Chinese");
		Assert.Contains("chi: 第1頁", h.Show());
		Assert.Null(GameObject.Find("ButtonPrevious"));
		h.Run(M + "CloseGameGuide", M + "DisplayGuide");
		Assert.NotNull(GameObject.Find("GameGuide"));
		// Closed on the last page and opened again, the guide can step forward.
		h.Run("call GameGuide NextPage 1", "call GameGuide NextPage 1", M + "CloseGameGuide", M + "DisplayGuide", "call GameGuide Open");
		Assert.NotNull(GameObject.Find("ButtonNext"));
	}

	[Fact]
	public void EscapeLogsOutOfTheGame()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// Escape logs out, the printed reply carries the player's currency field, and the scene
		// returns to the lobby.
		Assert.Contains("\"ucurrency\": \"USD\"", h.Run("key Escape", "wait 1"));
		Assert.Equal("GameContent", Engine.CurrentScene);
	}

	[Fact]
	public void HistoryShowsTheNewest14NewestFirst()
	{
		using var h = new Harness();
		h.Open("DragonTiger");
		// The pipe list is oldest first, and the grid shows it newest first, so 1|2|3 reads as 321
		// followed by empty slots.
		h.Run("call historyController AssignResultHistory 1|2|3");
		Assert.Equal("32100000000000", Icons());
		// With 16 entries only the newest 14 show: the last 14, reversed, give 21332211332211.
		h.Run("call historyController AssignResultHistory 3|3|1|1|2|2|3|3|1|1|2|2|3|3|1|2");
		Assert.Equal("21332211332211", Icons());
	}

	[Fact]
	public void BetsStopAtTheLimitOrTheCredit()
	{
		using var h = new Harness();
		h.Login();
		// The first stake uses up all 1000 credit, so the next one is refused with the credit
		// message and the total stays at 1000.
		h.Run("load DragonTiger", "wait 1", M + "ChangeChipValue 4", M + "PlaceBet 0", M + "ChangeChipValue 0", M + "PlaceBet 0");
		Assert.Contains("TextTotalBet: 1000.00", h.Show());
		Assert.Contains("ErrorText: You are out of credit to bet.", h.Show());
		// The balance is raised directly and the scene reloaded to separate the 10000 table limit
		// from the credit check: ten chip-4 stakes reach the limit and one more is refused.
		MainController.Instance().balance = 20000;
		h.Run("load DragonTiger", "wait 1", M + "ChangeChipValue 4");
		for (int i = 0; i < 10; i++) h.Run(M + "PlaceBet 0");
		h.Run(M + "ChangeChipValue 0", M + "PlaceBet 0");
		Assert.Contains("TextTotalBet: 10000.00", h.Show());
		Assert.Contains("ErrorText: You can only bet not more than 10000 credit.", h.Show());

		// Baccarat has its own 1000 cap and its own messages. With 120 credit, two stakes reach
		// 100 and the third is refused for lack of credit.
		h.Run("load Baccarat", "wait 1", "call BaccaratMain ChangeChipValue 2", "call BaccaratMain PlaceBet 0");
		for (int i = 0; i < 10; i++) h.Run("call BaccaratMain PlaceBet 1");
		Assert.Contains("TextTotalBet: 1000.00", h.Show());
		Assert.Contains("ErrorText: You only allow to bet maximum 1000 credit.", h.Show());
		MainController.Instance().balance = 120;
		h.Run("load Baccarat", "wait 1", "call BaccaratMain ChangeChipValue 1", "call BaccaratMain PlaceBet 2", "call BaccaratMain PlaceBet 2", "call BaccaratMain PlaceBet 2");
		Assert.Contains("TextTotalBet: 100.00", h.Show());
		Assert.Contains("ErrorText: You don't have enough credit to place more bet.", h.Show());
	}
}
