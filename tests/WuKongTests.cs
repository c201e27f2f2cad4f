/*
 * Drives the SunWuKong scene through a Harness: chips are placed by calling OnPointerDown on a bet
 * area, and WukongMainController runs PlaceBet, CancelBet, Rebet and Exit. Checks read Show's
 * texts, the sprite names on Image components, and which spin icon has its Mask child inactive.
 * Bet builds the shared stake of 20 on WukongRed and 10 on Banker, then places it. Round timing
 * rests on waits: the win shows by 19 s, and the bet screen with the new balance is back by 23.5
 * s.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WuKongTests
{
	/// <summary>
	/// GameObject.Find gives null for a missing name, so calling GetComponent on it throws rather
	/// than returning null.
	/// </summary>
	static T C<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
	static string Sprite(string name) { return C<Image>(name).sprite.name; }

	/// <summary>SunWuKong opened, with 20 on Wukong-red and 10 on Banker; seed 1 draws 0#0#1 (Wukong, red, tie).</summary>
	static Harness Bet(bool place = true)
	{
		var h = new Harness();
		h.Open("SunWuKong");
		// Each tap adds one chip of 10: two taps on WukongRed give 20 and one on Banker gives 10,
		// taking 30 from 1000 to leave 970.
		h.Run("call WukongRed OnPointerDown 0,0", "call WukongRed OnPointerDown 0,0", "call Banker OnPointerDown 0,0");
		if (place) h.Run("call WukongMainController PlaceBet");
		return h;
	}

	[Fact]
	public void EntryShowsBalanceHistoryAndBetScreenWithRebetOff()
	{
		using var h = new Harness();
		h.Open("SunWuKong");
		var show = h.Show();
		Assert.Contains("TextBalance: 1000.00", show);
		Assert.Contains("TiePayRate: 8", show);
		Assert.NotNull(GameObject.Find("GameObjectHistory"));
		Assert.Null(GameObject.Find("History0"));
		Assert.False(C<Button>("ButtonRebet").interactable);
	}

	[Fact]
	public void TapsAddChipsAndCancelBetClearsThem()
	{
		using var h = Bet(false);
		var show = h.Show();
		Assert.Contains("WukongRedBet: 20", show);
		Assert.Contains("BankerBet: 10", show);
		Assert.Contains("TextTotalBet: 30", show);
		Assert.Contains("TextBalance: 970.00", show);
		h.Run("call WukongMainController CancelBet");
		show = h.Show();
		Assert.DoesNotContain("WukongRedBet", show);
		Assert.Contains("TextTotalBet: 0", show);
		Assert.Contains("TextBalance: 1000.00", show);
	}

	[Fact]
	public void SpinLightsIconsInTurnAndStopsOnTheServersSymbolAndColour()
	{
		using var h = Bet();
		h.Run("wait 0.5");
		Assert.Null(GameObject.Find("GameObjectBetScreen"));
		// The lit icon is the one whose Mask child is inactive; comparing at 0.5 s and 0.9 s shows
		// the light moves.
		string lit = System.Array.Find(WukongMainController.Instance.SpinIcons, o => !o.transform.Find("Mask").gameObject.activeSelf).name;
		h.Run("wait 0.4");
		Assert.NotEqual(lit, System.Array.Find(WukongMainController.Instance.SpinIcons, o => !o.transform.Find("Mask").gameObject.activeSelf).name);
		h.Run("wait 1.5");
		Assert.NotEqual(C<Text>("WukongReel0").text, C<Text>("WukongReel1").text);
		h.Run("wait 10");
		// The spin ends with SpinIcon0 on the win background and as the only unmasked icon.
		Assert.Equal("SpinCircleWinBackground1", Sprite("SpinIcon0"));
		Assert.Single(WukongMainController.Instance.SpinIcons, o => !o.transform.Find("Mask").gameObject.activeSelf);
		Assert.False(GameObject.Find("SpinIcon0").transform.Find("Mask").gameObject.activeSelf);
		Assert.Equal("PBTIcon1", C<WuKongSpinIcon>("PBTIcon").Icon.sprite.name);
		Assert.Equal("ColorBackground0", Sprite("GameObjectWinAnimation"));
		Assert.Contains("Rate: 46", h.Show());
	}

	[Fact]
	public void ResultShowsTheWinThenTheBetScreenWithTheBalance()
	{
		using var h = Bet();
		h.Run("wait 19");
		// The win of 920 is added at the bet screen: 970 + 920 = 1890.
		Assert.Contains("TextWinAmount: 920", h.Show());
		Assert.Equal("BetTextBackground1", Sprite("Tie"));
		Assert.Equal("BetTextBackground0", Sprite("Banker"));
		h.Run("wait 4.5");
		var show = h.Show();
		Assert.Contains("TextBalance: 1890.00", show);
		Assert.DoesNotContain("TextWinAmount", show);
		Assert.Contains("History0", string.Join(",", System.Array.ConvertAll(Engine.Objects(), o => o.name)));
	}

	[Fact]
	public void RebetRepeatsTheLastStakesWhereTheBalanceCoversThem()
	{
		using var h = Bet();
		// Rebet replaces the new Tie chip with the last round's stakes: 30 taken from 1890 leaves
		// 1860.
		h.Run("wait 23.5", "call Tie OnPointerDown 0,0", "call WukongMainController Rebet");
		var show = h.Show();
		Assert.Contains("WukongRedBet: 20", show);
		Assert.DoesNotContain("TieBet", show);
		Assert.Contains("TextTotalBet: 30", show);
		Assert.Contains("TextBalance: 1860.00", show);
		h.Run("call WukongMainController CancelBet");
		// With 25 of credit, the 30 rebet does not fit, so nothing at all is staked.
		MainController.Instance().balance = 25;
		h.Run("call WukongMainController Rebet");
		Assert.Contains("ErrorText: You don't have enough credit to rebet.", show = h.Show());
		Assert.Contains("TextTotalBet: 0", show);
	}

	[Fact]
	public void ExitLogsOutOfTheGameAndReturnsToTheLobby()
	{
		using var h = new Harness();
		h.Open("SunWuKong");
		h.Run("call WukongMainController Exit", "wait 1");
		Assert.Equal("GameContent", Engine.CurrentScene);
		Assert.Contains("\"username\": \"demo\"", h.Log);
	}

	[Fact]
	public void ChipsStopAtTheSlotTheTableAndTheCreditLimits()
	{
		using var h = new Harness();
		h.Open("SunWuKong");
		// Eleven taps of 10 stop at 100, so one area holds at most 100. Five areas at 100 give
		// 500, after which the Tie tap is refused.
		for (int i = 0; i < 11; i++) h.Run("call WukongRed OnPointerDown 0,0");
		Assert.Contains("WukongRedBet: 100", h.Show());
		foreach (var b in new[] { "WukongGreen", "WukongYellow", "HonghaierRed", "HonghaierGreen" })
			for (int i = 0; i < 10; i++) h.Run("call " + b + " OnPointerDown 0,0");
		h.Run("call Tie OnPointerDown 0,0");
		Assert.Contains("TextTotalBet: 500", h.Show());
		Assert.DoesNotContain("TieBet", h.Show());
		h.Run("call WukongMainController CancelBet");
		MainController.Instance().balance = 25;
		// With 25 of credit, two Tie taps of 10 fit and the third is refused, leaving TieBet at
		// 20.
		h.Run("call Tie OnPointerDown 0,0", "call Tie OnPointerDown 0,0", "call Tie OnPointerDown 0,0");
		Assert.Contains("TieBet: 20", h.Show());
		Assert.Contains("ErrorText: You don't have enough credit to bet.", h.Show());
	}

	[Fact]
	public void HistoryShowsEachRoundsSymbolColourAndPbtNewestFirst()
	{
		using var h = new Harness();
		h.Open("SunWuKong");
		var hc = C<WukongHistoryController>("GameObjectHistory");
		// Records are split by "|" and each reads symbol#colour#pbt; the first, 3#2#0, fills slot
		// 0 as Icon3, ColorBackground2 and PBTIcon0. Two records make no History2.
		hc.UpdateHistory("3#2#0|1#0#2");
		Assert.Equal(new[] { "Icon3", "ColorBackground2", "PBTIcon0", "Icon1", "ColorBackground0", "PBTIcon2" },
			new[] { hc.Symbols[0], hc.Colours[0], hc.PBTs[0], hc.Symbols[1], hc.Colours[1], hc.PBTs[1] }.Select(i => i.sprite.name));
		Assert.Null(GameObject.Find("History2"));
	}
}
