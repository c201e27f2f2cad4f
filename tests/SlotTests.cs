/*
 * Drives the SlotMachine and SlotMachineStoneAge scenes through a Harness that runs command
 * strings ("call", "wait", "load", "key") and exposes the screen texts through Show and the server
 * exchange through Log. Most tests are theories that run once per scene: C picks the controller
 * name and Round gives the seconds a round takes. Each test opens a fresh Harness through Open,
 * which clears SlotMachineApiController.myCallback before loading the scene, and disposes it with
 * using. Reel state is read through Column, which orders a reel's icons by screen height; the
 * tests then check their UV rects, positions and BackgroundASP flags.
 */
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SlotTests
{
	const string SM = "SlotMachine", SA = "SlotMachineStoneAge";
	/// <summary>
	/// Any scene other than SM maps to the Stone Age controller, so the name serves as both the
	/// GameObject name and the component type name.
	/// </summary>
	static string C(string scene) { return scene == SM ? "SlotMachineController" : "SlotMachineStoneAgeController"; }
	/// <summary>Game seconds from PlaceBet to a round's end with its win shown.</summary>
	static float Round(string scene) { return scene == SM ? 5 : 11; }
	/// <summary>The scene from a new run, the API's static callback cleared of an earlier run's handlers.</summary>
	static Harness Open(string scene)
	{
		var h = new Harness();
		SlotMachineApiController.myCallback = null;
		h.Open(scene);
		return h;
	}

	static GameObject Go(string name) { return GameObject.Find(name); }
	/// <summary>
	/// Counts every "requestid" in the whole log, so the total only grows; tests compare it before
	/// and after a wait to count the requests sent in between.
	/// </summary>
	static int Requests(Harness h) { return Regex.Matches(h.Log, "\"requestid\"").Count; }
	/// <summary>
	/// Win-line checks treat an icon as animated when its BackgroundASP component is enabled.
	/// </summary>
	static bool Animated(SlotMachineIconController icon) { return icon.BackgroundASP.enabled; }
	static Rect Uv(SlotMachineIconController icon) { return icon.GetComponent<RawImage>().uvRect; }

	/// <summary>The icons of reel j from bottom to top, as they stand on the screen.</summary>
	static SlotMachineIconController[] Column(int j)
	{
		var holder = Go("ReelHolder").transform.GetChild(j).Find("IconHolder");
		// Sorting by anchoredPosition.y puts the lowest icon first; at rest, entries 1, 2 and 3
		// sit at -100, 0 and 100, so Column(j)[2] is the middle row.
		return Enumerable.Range(0, holder.childCount).Select(i => holder.GetChild(i).GetComponent<SlotMachineIconController>())
			.OrderBy(i => ((RectTransform)i.transform).anchoredPosition.y).ToArray();
	}

	[Theory, InlineData(SM), InlineData(SA)]
	public void EntryShowsBalanceAndJackpot(string scene)
	{
		using var h = Open(scene);
		Assert.Contains("TextBalance: 1000.00", h.Show());
		Assert.Contains("TextJackpot: 10000.00", h.Show());
		Assert.True(Go("ButtonSpin") != null && Go("ButtonFreeSpin") == null);
	}

	/// <summary>
	/// The data gives the bet one step above the minimum, the clamped highest bet, the minimum bet,
	/// and the MaxBet total: 30 lines × 5.0 = 150.00 in SlotMachine and 30 × 3 = 90 in Stone Age.
	/// </summary>
	[Theory, InlineData(SM, "1.5", "5.0", "0.5", "150.00"), InlineData(SA, "2", "3", "1", "90")]
	public void StakeKeepsLinesAndBetWithinLimitsAndDrawsTheLines(string scene, string up, string max, string min, string maxTotal)
	{
		using var h = Open(scene);
		string c = C(scene);
		// Lines clamp at both ends: AddLine 5 stops at 30 and AddLine -100 stops at 1.
		h.Run($"call {c} AddLine 5");
		Assert.Contains("TextTotalLine: 30\n", h.Show());
		h.Run($"call {c} AddLine -100", $"call {c} AddBet -100");
		Assert.Contains("TextTotalLine: 1\n", h.Show());
		Assert.Contains("TextBet: " + min + "\n", h.Show());
		h.Run($"call {c} AddLine 4", $"call {c} AddBet 1");
		Assert.Contains("TextBet: " + up + "\n", h.Show());
		Assert.True(Go("5") != null && Go("6") == null && Go("Line 5") != null && Go("Line 6") == null);
		h.Run($"call {c} AddBet 100");
		Assert.Contains("TextBet: " + max + "\n", h.Show());
		h.Run($"call {c} AddLine -1", $"call {c} AddBet -1", $"call {c} MaxBet");
		Assert.Contains("TextTotalBet: " + maxTotal + "\n", h.Show());
		Assert.Contains("TextTotalLine: 30\n", h.Show());
	}

	/// <summary>
	/// The data gives the balance once the stake is taken, the win, and the final balance, e.g.
	/// 985.00 + 11 = 996 and 910.00 + 66 = 976.
	/// </summary>
	[Theory, InlineData(SM, "985.00", "11.00", "996"), InlineData(SA, "910.00", "66", "976")]
	public void SpinTakesTheStakeShowsTheWinningLinesThenTheWinAndBalance(string scene, string staked, string win, string balance)
	{
		using var h = Open(scene);
		h.Run($"call {C(scene)} PlaceBet", "wait 0.5");
		Assert.Contains("TextBalance: " + staked, h.Show());
		h.Run("wait " + (Round(scene) - 0.5f));
		Assert.Contains("TextWin: " + win, h.Show());
		// These are the line numbers expected to win this round. Exactly one of their line objects
		// shows at a time, and half a second later a different one shows, so the display cycles
		// through them.
		var rows = "2,7,8,11,18,21,22,25,26,28".Split(',');
		var shown = rows.Where(n => Go(n) != null).ToArray();
		Assert.Single(shown);
		Assert.Contains(Enumerable.Range(0, 5), j => Column(j).Any(Animated));
		h.Run("wait 0.5");
		Assert.NotEqual(shown[0], rows.Single(n => Go(n) != null));
		h.Run("wait 2");
		Assert.Contains("TextBalance: " + balance + "\n", h.Show());
	}

	/// <summary>The symbols stay while the winning lines tick; the next spin rewinds each animation strip.</summary>
	[Theory, InlineData(SM, 3.5f), InlineData(SA, 5f)]
	public void ReelsStopInOrderOnTheServersSymbolsAndKeepThemThroughTheWinLines(string scene, float stopped)
	{
		using var h = Open(scene);
		h.Run($"call {C(scene)} PlaceBet", "wait 1");
		Assert.All(Enumerable.Range(0, 5), j => Assert.True(Uv(Column(j)[2]).x < 0));
		// The last displayresult in the log belongs to this round; it holds 15 symbols, row by row
		// from the top.
		var grid = Regex.Matches(h.Log, "\"displayresult\": ?\"([^\"]+)\"").Last().Groups[1].Value.Split(',');
		dynamic c = Go(C(scene)).GetComponent(C(scene));
		// The grid is checked twice: at `stopped`, when every reel is at rest, and at the round's
		// end, so the symbols must stay through the win-line display.
		foreach (var wait in new[] { stopped - 1, Round(scene) - stopped + 1 })
		{
			h.Run("wait " + wait);
			for (int j = 0; j < 5; j++)
				for (int p = 0; p < 3; p++)
				{
					// Reel j, row p from the bottom reads grid[j + 5 * (2 - p)]: the top row of
					// reel 0 is grid[0], the bottom row of reel 4 is grid[14]. The code selects a
					// 4×4 atlas cell, so code 6 gives uv (0.5, 0.25).
					int code = c.ConvertToNum(grid[j + 5 * (2 - p)]);
					var icon = Column(j)[p + 1];
					Assert.Equal(new Rect(0.25f * (code % 4), 0.25f * (code / 4), 0.25f, 0.25f), Uv(icon));
					Assert.Equal((p - 1) * 100, ((RectTransform)icon.transform).anchoredPosition.y);
				}
		}
		// The next spin stops the animations mid-strip, rewinding each strip.
		h.Run("wait 0.2", $"call {C(scene)} PlaceBet", "wait 0.1");
		// A MainSprite uv x of 0 on every icon means each animation strip was rewound to its first
		// frame.
		Assert.All(Enumerable.Range(0, 5).SelectMany(Column), i => Assert.Equal(0, i.MainSprite.uvRect.x));
	}

	[Theory, InlineData(SM), InlineData(SA)]
	public void RefusedSpinLeavesTheReelsFreeForASmallerStake(string scene)
	{
		using var h = new Harness();
		SlotMachineApiController.myCallback = null;
		h.Login("low", "low123");
		string c = C(scene);
		h.Run("load " + scene, "wait 1", $"call {c} MaxBet", $"call {c} PlaceBet", "wait 1");
		Assert.Contains("ErrorText: Insufficient balance.", h.Show());
		var log = h.Run($"call {c} AddLine -100", $"call {c} AddBet -100", $"call {c} PlaceBet", "wait 1");
		Assert.Matches("\"displayresult\": ?\"", log);
	}

	[Fact]
	public void StoneAgeWinBannerCountsUpToTheWin()
	{
		using var h = Open(SA);
		var log = h.Run($"call {C(SA)} PlaceBet", "wait " + Round(SA));
		Assert.DoesNotContain("Exception", log);
		Assert.Equal("$ 66", Go("EffectController").GetComponent<SlotMachineEffect>().AnimationWinText.text);
	}

	[Theory, InlineData(SM, "SlotMachineReelControllerv2"), InlineData(SA, "SlotMachineStoneReelController")]
	public void CheckWinRowCountsWildsForEverySymbol(string scene, string reelType)
	{
		using var h = Open(scene);
		// Line 1 is row 1 on every reel: A, Wild, B, C, D. A and C pay from 2, B and D from 3.
		int[] middle = { 8, 11, 9, 4, 5 };
		for (int j = 0; j < 5; j++)
		{
			dynamic reel = Go("ReelHolder").transform.GetChild(j).GetComponent(reelType);
			// Each reel gets a fixed column whose middle entry comes from middle[] and is stopped
			// at once, giving CheckWinRow a known grid without a server round.
			reel.AssignResult(j, new List<int> { 0, middle[j], 0 });
			reel.StopReelSpin();
		}
		h.Run("wait 1");
		var c = Go(C(scene)).GetComponent(C(scene));
		// CheckWinRow is non-public, so it is invoked by reflection with line number 1.
		c.GetType().GetMethod("CheckWinRow", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { 1 });
		Assert.Equal(new[] { true, true, false, true, false }, Enumerable.Range(0, 5).Select(j => Animated(Column(j)[2])));
		// Only middle-row icons may light; icons in the rows above and below stay still.
		Assert.DoesNotContain(Enumerable.Range(0, 5), j => Animated(Column(j)[1]) || Animated(Column(j)[3]));
	}

	[Theory, InlineData(SM), InlineData(SA)]
	public void FreeSpinsAreAnnouncedAndComeBackThenPlayOnTheirLinesWithoutStake(string scene)
	{
		using var h = Open(scene);
		string c = C(scene);
		h.Run($"call {c} AddLine -29");
		// Spins until a free-spin win brings up ButtonFreeSpin; the 500-round bound ends the loop
		// if no such win comes.
		for (int i = 0; i < 500 && Go("ButtonFreeSpin") == null; i++)
			h.Run($"call {c} PlaceBet", "wait 1");
		Assert.Equal("FreeSpin", Go("EffectController").GetComponent<SlotMachineEffect>().GroupFreeSpin.GetComponent<Animator>().state);
		Assert.Null(Go("AddLine"));
		// Leaving and reloading the scene checks that the pending free spins come back on entry.
		h.Run($"call {c} ExitGame", "wait 1", "load " + scene, "wait 1");
		Assert.Contains("InfoText: You have 5 Free Spin remaining.", h.Show());
		Assert.True(Go("ButtonFreeSpin") != null && Go("ButtonSpin") == null);
		string balance = Regex.Match(h.Show(), "TextBalance: .*").Value;
		h.Run($"call {c} PlaceBet", "wait 0.5");
		// The balance text captured before the free spin must still show after it, so no stake was
		// taken.
		Assert.Contains(balance, h.Show());
		Assert.Matches("\"freespin\": ?\"4\"", h.Log);
		Assert.True(Go("1") != null && Go("2") == null);
	}

	/// <summary>
	/// Stone Age takes a ButtonAutoSpin argument to toggle, while SlotMachine's toggle takes none.
	/// </summary>
	[Theory, InlineData(SM, ""), InlineData(SA, " ButtonAutoSpin")]
	public void AutoSpinChainsRoundsUntilTurnedOffOrThePayTableOpens(string scene, string toggle)
	{
		using var h = Open(scene);
		// Two rounds' worth of waiting leaves room for at least two requests while auto-spin is
		// on.
		string c = C(scene), rounds = "wait " + 2 * Round(scene);
		int before = Requests(h);
		h.Run($"call {c} ToggleAutoSpin{toggle}", rounds, $"call {c} ToggleAutoSpin{toggle}");
		int off = Requests(h);
		Assert.True(off - before >= 2);
		h.Run(rounds);
		Assert.Equal(off, Requests(h));
		// Opening the pay table halts the chain: two more rounds pass with no new request.
		h.Run($"call {c} ToggleAutoSpin{toggle}", rounds, $"call {c} DisplayPayTable true");
		int paused = Requests(h);
		Assert.True(paused - off >= 2);
		h.Run(rounds);
		Assert.Equal(paused, Requests(h));
	}

	[Fact]
	public void MiddlePressedStopsTheStoneAgeReelsAtOnce()
	{
		using var h = Open(SA);
		h.Run("call SlotMachineStoneAgeController PlaceBet", "wait 0.5", "call SlotMachineStoneAgeController MiddlePressed", "wait 2");
		// After MiddlePressed, every reel is at rest 2.5 s into the spin, well before the 5 s the
		// normal stop takes.
		Assert.All(Enumerable.Range(0, 5), j => Assert.True(Uv(Column(j)[2]).x >= 0));
	}

	[Theory, InlineData(SM), InlineData(SA)]
	public void PayTablePagesLineGuideAndScrollingInfo(string scene)
	{
		using var h = Open(scene);
		h.Run($"call {C(scene)} DisplayPayTable true");
		Assert.True(Go("Page1") != null && Go("ButtonNext") != null && Go("ButtonPrevious") == null);
		h.Run("call PayTable NextPage 1", "call PayTable ChangeLanguage English", "wait 0.1");
		Assert.Contains("TextLine: LINE 30", h.Show());
		Assert.True(Go("Page1") == null && Go("ButtonNext") == null && Go("ButtonPrevious") != null);
		// Line 4 is 0,1,2,1,0: cells column*3 + row + 1 of its grid take its colour.
		var grid = Go("LineGuide").transform.GetChild(3).Find("Grid");
		Assert.Equal("1 5 9 11 13", string.Join(" ", Enumerable.Range(0, 15).Select(i => grid.GetChild(i)).Where(t => t.GetComponent<Image>().color != Color.white).Select(t => t.name)));
		h.Run("call PayTable NextPage -1");
		Assert.True(Go("Page1") != null && Go("Page2") == null);
		h.Run($"call {C(scene)} DisplayPayTable false");
		Assert.Null(Go("PayTable"));
		var info = Go("InfoText").transform;
		// A short text stays at y 0, while the long win text scrolls up within 2.5 s.
		h.Run("call InfoController ChangeText short", "wait 3");
		Assert.Equal(0, info.localPosition.y);
		h.Run("call InfoController ChangeText \"Win Line : 2,7,8,11,18,21,22,25,26,28. Win Amount : 11 .\"", "wait 2.5");
		Assert.True(info.localPosition.y > 0);
	}

	/// <summary>
	/// SlotMachine exits through ExitGame and Stone Age through the Escape key.
	/// </summary>
	[Theory, InlineData(SM, "call SlotMachineController ExitGame"), InlineData(SA, "key Escape")]
	public void ExitGoesBackToGameContent(string scene, string exit)
	{
		using var h = Open(scene);
		h.Run(exit, "wait 1");
		Assert.Equal("GameContent", Engine.CurrentScene);
	}

	[Fact]
	public void StoneAgeExitWithAnExpiredSessionGoesToLoginOnly()
	{
		using var h = Open(SA);
		// A session the server no longer knows: the exit reply kicks the player.
		MainController.Instance().ssid = "expired";
		h.Run("key Escape", "wait 1");
		// The kicked player lands on Login, not on GameContent.
		Assert.Equal("Login", Engine.CurrentScene);
		Assert.Contains("ErrorText: Your session has expired. Please log in again.", h.Show());
	}
}
