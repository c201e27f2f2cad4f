/*
 * Tests the monkey race games. The server is seeded so that its first round is known; each test
 * logs in and loads MonkeyThunderbolt, then drives bets with pointer presses and checks stakes,
 * credit, animation states, positions, history text and the speed plan. Race stakes 100 on 1-2 and
 * polls in 0.03 s frames until a condition holds or 30 s of Time.time have passed since PlaceBet.
 * Private fields of MonkeySpeedController are read by reflection to check the planned segment
 * times and distances.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MonkeyTests
{
	// The server's first round by seed: 1 → 2_1_0; 22 → 2_1_0 with eagle 5; 49 → 2_1_3 with jackpot 60. Client seed 1 gives Bet 1-2 the rate 8.
	static Harness Open(string seed = "1", string user = "demo", string password = "demo123")
	{
		var h = new Harness("1.0", null, "--seed", seed);
		h.Login(user, password);
		h.Run("load MonkeyThunderbolt", "wait 1");
		return h;
	}

	static GameObject O(string name) { return GameObject.Find(name); }
	static int Stake(string button) { return O(button).GetComponent<MonkeyBetButton>().GetCurrentBet(); }
	static bool Interactable(string button) { return O(button).GetComponent<Button>().interactable; }
	static float Y(int monkey) { return O("Monkey" + monkey).transform.position.y; }
	/// <summary>
	/// PayoutAmount lines carry the rates; Substring(14) cuts the 14-character "PayoutAmount: "
	/// prefix and leaves the number.
	/// </summary>
	static string[] Rates(string show) { return show.Split('\n').Where(l => l.StartsWith("PayoutAmount: ")).Select(l => l.Substring(14)).ToArray(); }
	static string Press(string button) { return "call \"" + button + "\" OnPointerDown 400,240"; }
	static string Release(string button) { return "call \"" + button + "\" OnPointerUp 400,240"; }

	/// <summary>Bets 100 on 1-2 and starts the race; runs frames until the result shows (or until it has), returning the seconds from PlaceBet.</summary>
	static float Race(Harness h, Func<bool> until = null)
	{
		// ChangeBetAmount sets the stake per press, and one press and release on Bet 1-2 stakes it
		// once before PlaceBet starts the race.
		h.Run("call MonkeyMain ChangeBetAmount 100", Press("Bet 1-2"), Release("Bet 1-2"), "call MonkeyMain PlaceBet");
		float start = Time.time;
		until = until ?? (() => O("Result") != null);
		while (!until() && Time.time - start < 30) h.Run("wait 0.03");
		return Time.time - start;
	}

	[Fact]
	public void Entry_ShowsCreditHistoryAndFifteenDistinctRates()
	{
		using var h = Open();
		var show = h.Show();
		Assert.Contains("CreditText: 1000.00", show);
		Assert.Contains("Title: ", show);
		// Sorted, the fifteen rates shown must be exactly these fifteen distinct values.
		Assert.Equal(new[] { 3, 4, 5, 8, 10, 20, 30, 60, 80, 100, 125, 175, 200, 500, 1000 }, Rates(show).Select(int.Parse).OrderBy(r => r));
	}

	[Fact]
	public void StateReply_WithoutDieAndErrorKeysStillShowsTheHistory()
	{
		using var h = Open();
		// The reply has no die, error or kick keys, yet the history 1_4_20_0 must still show as
		// 4-1 paying 20.
		MonkeyMain.Instance().GetMonkeyResultResult("{\"slotArcadeResult\":{\"history\":\"1_4_20_0\",\"result\":\"\"}}");
		Assert.Contains("Index: 1\nResult0: 4-1\nPayout0: 20", h.Show());
	}

	[Fact]
	public void Bets_PressHoldOutOfCreditUndoAndClear()
	{
		using var h = Open();
		// With a stake of 300 and nothing placed, Start is disabled; one tap on 1-2 stakes 300 and
		// enables it.
		h.Run("call MonkeyMain ChangeBetAmount 300");
		Assert.False(Interactable("StartRaceButton"));
		h.Run(Press("Bet 1-2"), Release("Bet 1-2"));
		Assert.Equal(300, Stake("Bet 1-2"));
		Assert.True(Interactable("StartRaceButton"));
		// Holding 1-3 for 1.5 s repeats the stake until credit runs short: 1000 - 300 - 600 leaves
		// 100, which is less than 300, so the out-of-credit message shows.
		h.Run(Press("Bet 1-3"), "wait 1.5", Release("Bet 1-3"));
		Assert.Equal(600, Stake("Bet 1-3"));
		Assert.Contains("CreditText: 100.00", h.Show());
		Assert.Contains("ErrorText: You are out of credit to bet", h.Show());
		// A tap on Undo takes back only the latest 300 on 1-3. Holding Undo takes back the rest
		// and disables both Start and Undo.
		h.Run(Press("UndoButton"), Release("UndoButton"));
		Assert.Equal(300, Stake("Bet 1-3"));
		Assert.Contains("CreditText: 400.00", h.Show());
		h.Run(Press("UndoButton"), "wait 1.5", Release("UndoButton"));
		Assert.Equal(0, Stake("Bet 1-2") + Stake("Bet 1-3"));
		Assert.Contains("CreditText: 1000.00", h.Show());
		Assert.False(Interactable("StartRaceButton") || Interactable("UndoButton"));
		// ClearAllBet returns every stake, after which Undo has nothing to take back.
		h.Run(Press("Bet 5-6"), Release("Bet 5-6"), "call MonkeyMain ClearAllBet");
		Assert.Equal(0, Stake("Bet 5-6"));
		Assert.Contains("CreditText: 1000.00", h.Show());
		Assert.False(Interactable("StartRaceButton"));
		h.Run(Press("UndoButton"), Release("UndoButton"));
		Assert.Equal(0, Stake("Bet 5-6"));
		Assert.Contains("CreditText: 1000.00", h.Show());
	}

	[Fact]
	public void Race_ReadySetGoClimbFollowEagleAndResult()
	{
		using var h = Open("22");
		Race(h, () => O("Monkey1") != null);
		// Six sticks exist once the first monkey appears, and Stick1 holds 63 children 0.1 s
		// later.
		Assert.Equal(6, Enumerable.Range(1, 6).Count(i => O("Stick" + i) != null));
		h.Run("wait 0.1");
		Assert.Equal(63, O("Stick1").transform.childCount);
		Assert.Equal("monkey_idle", O("Monkey1").GetComponent<Animator>().state);
		h.Run("wait 2.5");
		// About 2.5 s later the monkeys switch from idle to climbing, and the Go sign is showing.
		Assert.Equal("monkey_climb", O("Monkey1").GetComponent<Animator>().state);
		Assert.NotNull(O("Go"));
		h.Run("wait 6");
		Assert.True(O("MonkeyRaceBackground").GetComponent<RectTransform>().anchoredPosition.y < -500);
		float leader = Enumerable.Range(1, 6).Max(Y);
		// Six seconds into the climb the background has scrolled down and the camera sits 2 to 3
		// units below the leading monkey.
		Assert.InRange(Camera.main.transform.position.y, leader - 3, leader - 2);
		// Seed 22's eagle takes monkey 5, which falls below its stick while a coconut appears on
		// Stick5; no brick appears on Stick3.
		Assert.Equal("monkey_fall", O("Monkey5").GetComponent<Animator>().state);
		Assert.True(Y(5) < O("Stick5").transform.position.y);
		Assert.NotNull(O("Stick5/Coconut"));
		Assert.Null(O("Stick3/Brick"));
		while (O("Result") == null) h.Run("wait 0.03");
		var show = h.Show();
		Assert.Contains("Result: 2 - 1\nPayrate: 8", show);
		// Winner 2 ends on the end line, to two decimals, and second place 1 is ahead of all the
		// others.
		Assert.Equal(O("EndLine").transform.position.y, Y(2), 2);
		Assert.True(new[] { 3, 4, 5, 6 }.All(i => Y(i) < Y(1) && Y(1) < Y(2)));
	}

	[Fact]
	public void Bonus_RevealsTheFreeMonkeyAndTheJackpotAndPaysAllThreePairs()
	{
		using var h = Open("49");
		// The rates are read before betting, because settling replaces them.
		float Rate(string button) => O(button).GetComponent<MonkeyBetButton>().GetPayout();
		// The expected win is 100 times each of the three pair rates plus the 60 jackpot; after
		// three 100 stakes, the credit should be 700 plus that win.
		float won = 100 * (Rate("Bet 1-2") + Rate("Bet 1-3") + Rate("Bet 2-3")) + 60;
		h.Run("call MonkeyMain ChangeBetAmount 100", Press("Bet 1-3"), Release("Bet 1-3"), Press("Bet 2-3"), Release("Bet 2-3"));
		Race(h);
		var show = h.Show();
		Assert.Contains("Result: 2 - 1", show);
		Assert.Contains("FreeMonkeyText: 3", show);
		Assert.Contains("Jackpot: 60", show);
		Assert.Equal("Wukong", MonkeyMain.Instance().Wukong.GetComponent<Animator>().state);
		h.Run("wait 8", "call MonkeyMain SkipToBetScreen");
		Assert.Contains("CreditText: " + (700 + won).ToString("f2"), h.Show());
	}

	[Fact]
	public void Settle_BlinksCountsSkipsAndKeepsTheHistory()
	{
		using var h = Open("22");
		Race(h);
		var rates = Rates(h.Show());
		// After 4.1 s the win of 100 times rate 8 shows as 800; the winning 1-2 button is tinted
		// cyan and the losing buttons stay white.
		h.Run("wait 4.1");
		var show = h.Show();
		Assert.Contains("WinText: 800", show);
		Assert.Contains("Index: 1\nResult0: 2-1\nPayout0: 8", show);
		Assert.Equal(new Color(0, 1, 1), O("Bet 1-2").GetComponent<Image>().color);
		Assert.Equal(Color.white, O("Bet 3-4").GetComponent<Image>().color);
		h.Run("wait 3");
		double credit = double.Parse(O("CreditText").GetComponent<Text>().text);
		// During the count-up, credit lies between the 900 left after the stake and the final
		// 1700.
		Assert.InRange(credit, 901, 1699);
		// Skipping jumps straight to 1700, clears the win and rolls new rates, still fifteen
		// distinct ones.
		h.Run("call MonkeyMain SkipToBetScreen");
		show = h.Show();
		Assert.Contains("CreditText: 1700.00\nWinText: 0.00", show);
		Assert.NotEqual(rates, Rates(show));
		Assert.Equal(15, Rates(show).Distinct().Count());
		Assert.True(Interactable("Bet 1-2"));
		// The other monkey game keeps the credit and shows the same history.
		h.Run("load MonkeyXiaoPingGuo", "wait 1");
		Assert.Contains("CreditText: 1700.00", h.Show());
		Assert.Contains("Index: 1\nResult0: 2-1\nPayout0: 8", h.Show());
	}

	[Fact]
	public void GuideAndExit_PagesLanguageCloseEscape()
	{
		using var h = Open();
		h.Run("call MonkeyMain DisplayGuide");
		// The guide opens on page 0 in Chinese, without a Previous button.
		Assert.Contains("Page0: \nchi: ", h.Show());
		Assert.Null(O("ButtonPrevious"));
		h.Run("call GameGuide NextPage 1", "call GameGuide ChangeLanguage English");
		Assert.Contains("Page1: \neng: ", h.Show());
		Assert.NotNull(O("ButtonPrevious"));
		h.Run("call GameGuide NextPage 1");
		Assert.Null(O("ButtonNext"));
		h.Run("call MonkeyMain CloseGameGuide");
		Assert.DoesNotContain("Page", h.Show());
		// Reopened after being closed on the last page, the guide starts over with Next available.
		h.Run("call MonkeyMain DisplayGuide");
		Assert.NotNull(O("ButtonNext"));
		h.Run("call GameGuide NextPage 1");
		Assert.Contains("Page1: ", h.Show());
		h.Run("call MonkeyMain CloseGameGuide");
		// ExitGame returns to the lobby, where LoadGame still opens MonkeyThunderbolt; Escape in
		// MonkeyXiaoPingGuo also returns to the lobby.
		h.Run("call MonkeyMain ExitGame", "wait 1");
		Assert.Equal("GameContent", Engine.CurrentScene);
		h.Run("call GameSelectionScript LoadGame", "wait 1");
		Assert.Equal("MonkeyThunderbolt", Engine.CurrentScene);
		h.Run("load MonkeyXiaoPingGuo", "wait 1", "key Escape", "wait 1");
		Assert.Equal("GameContent", Engine.CurrentScene);
	}

	[Fact]
	public void HistoryString_NewestFirstLargerFirstThreePairsAndJackpot()
	{
		using var h = Open();
		// Empty entries get no number, and each pair shows its larger number first, so 1_4_20_0
		// reads as 4-1 paying 20.
		h.Run("call HistoryScreen UpdateHistory |1_4_20_0||6_3_5_0");
		Assert.Contains("Title: \nIndex: 1\nResult0: 4-1\nPayout0: 20\nIndex: 2\nResult0: 6-3\nPayout0: 5", h.Show());
		// A comma-separated entry lists its pairs as Result0 to Result2, and a non-zero last field
		// shows as the jackpot.
		h.Run("call HistoryScreen UpdateHistory 1_4_20_0|2_5_8_150,2_3_10_150,5_3_30_150|6_3_5_0");
		Assert.Contains("Title: \nIndex: 1\nResult0: 4-1\nPayout0: 20\nIndex: 2\nResult0: 5-2\nPayout0: 8\nResult1: 3-2\nPayout1: 10\nResult2: 5-3\nPayout2: 30\nJackpot: 150\nIndex: 3\nResult0: 6-3\nPayout0: 5", h.Show());
	}

	[Fact]
	public void SegmentPlan_GivesTheServersOrderAndTheWholeDistance()
	{
		using var h = Open("22");
		Race(h, () => O("Monkey1") != null);
		float Field(int monkey, string name)
		{
			var v = typeof(MonkeySpeedController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(O("Monkey" + monkey).GetComponent<MonkeySpeedController>());
			// Segment lists are summed, so a field holding a list gives the total of its segments.
			return v is List<float> list ? list.Sum() : (float)v;
		}
		// Each monkey's total time is its used segments plus what is left: 12 s for winner 2, 12.5
		// s for 1, 12 s for 5 and 15 to 16 s for the rest, and every monkey covers 50 units.
		var time = Enumerable.Range(1, 6).Select(i => Field(i, "timeInterval") + Field(i, "remainingTime")).ToArray();
		Assert.Equal(12, time[1], 3);
		Assert.Equal(12.5, time[0], 3);
		Assert.Equal(12, time[4], 3);
		Assert.All(new[] { 2, 3, 5 }, i => Assert.Contains(time[i], new[] { 15f, 15.5f, 16f }));
		Assert.All(Enumerable.Range(1, 6), i => Assert.Equal(50, Field(i, "distanceInterval") + Field(i, "remainingDistance"), 3));
		// Phase two, planned once phase one's segments are used up, takes what phase one left.
		var speed = O("Monkey3").GetComponent<MonkeySpeedController>();
		float t2 = Field(3, "remainingTime"), d2 = Field(3, "remainingDistance");
		// AssignSpeed runs once per phase-one segment plus once more, so the plan is used up and
		// phase two is drawn.
		for (int i = ((List<float>)typeof(MonkeySpeedController).GetField("timeInterval", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(speed)).Count; i >= 0; i--) speed.AssignSpeed();
		Assert.Equal(t2, Field(3, "timeInterval"), 3);
		Assert.Equal(d2, Field(3, "distanceInterval"), 3);
	}

	[Fact]
	public void BetCaps_AButtonTopsUpTo1000AndNoMore()
	{
		// After the 1000 stake below, alice has 4000 left, which means she starts with 5000.
		using var h = Open("1", "alice", "alice123");
		// Holding 2-5 repeats the 300 stake but stops at the 1000 button cap, so the last step is
		// 100; Undo then takes back only that 100.
		h.Run("call MonkeyMain ChangeBetAmount 300", Press("Bet 2-5"), "wait 3", Release("Bet 2-5"));
		Assert.Equal(1000, Stake("Bet 2-5"));
		Assert.Contains("CreditText: 4000.00", h.Show());
		h.Run(Press("UndoButton"), Release("UndoButton"));
		Assert.Equal(900, Stake("Bet 2-5"));
		// The cap applies to each button separately, so 2-6 still takes a full 300.
		h.Run(Press("Bet 2-6"), Release("Bet 2-6"));
		Assert.Equal(300, Stake("Bet 2-6"));
		Assert.Contains("CreditText: 3800.00", h.Show());
	}
}
