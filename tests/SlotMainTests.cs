using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>SlotMachine3KD and SlotMachineJY (SlotMachineMainController).</summary>
public class SlotMainTests
{
	const string Main = "call SlotMachineMainController ";

	static bool Active(string name) { return GameObject.Find(name) != null; }
	static int Rounds(string log) { return Regex.Matches(log, "\"displayresult\": \"").Count; }

	/// <summary>The scene from a new run; the API's static callback may still hold the handler of an earlier run's scene.</summary>
	static Harness Open(string scene, string seed = "1")
	{
		var h = new Harness("1.0", null, "--seed", seed);
		SlotMachineApiController.myCallback = null;
		h.Open(scene);
		return h;
	}

	/// <summary>Seed 9: the first round's three Scatters win 5 free spins.</summary>
	static Harness WinFreeSpins(string scene)
	{
		var h = Open(scene, "9");
		h.Run(Main + "ButtonCenterPressed", "wait 5");
		return h;
	}

	[Fact]
	public void EntryShowsStateAndBringsBackPendingFreeSpins()
	{
		using var h = WinFreeSpins("SlotMachine3KD");
		h.Run(Main + "ExitGame", "wait 1", "load SlotMachine3KD", "wait 1");
		var show = h.Show();
		Assert.Contains("TextJackpot: $ 10001.50", show);
		Assert.Contains("TextBalance: 880.00", show);
		Assert.Contains("TextInfo: Welcome! You have 5 free spin remaining.", show);
		Assert.True(Active("ButtonFreeSpin") && !Active("ButtonSpin") && !Active("ButtonAddLine"));
	}

	[Fact]
	public void EntryFromTheLobbyHidesTheLoadingOverlay()
	{
		using var h = new Harness();
		SlotMachineApiController.myCallback = null;
		h.Login();
		for (int i = 0; i < 4; i++)
			h.Run("call ContentRotation TweenRight", "wait 2");
		h.Run("call GameSelectionScript LoadGame", "wait 2");
		Assert.Contains("scene: SlotMachine3KD", h.Show());
		Assert.DoesNotContain("TextLoading", h.Show());
	}

	[Fact]
	public void StakeShowsTotalAndLinesInPlay()
	{
		using var h = Open("SlotMachineJY");
		h.Run(Main + "AddLine -5", Main + "AddBet -8");
		var show = h.Show();
		Assert.Contains("TextTotalBet: 20", show);
		Assert.Contains("TextBalance: 980.00", show);
		Assert.Contains("\n10: 10", show);
		Assert.DoesNotContain("\n11: 11", show);
		h.Run(Main + "MaxBet");
		Assert.Contains("TextTotalBet: 150", h.Show());
		Assert.Contains("\n15: 15", h.Show());
	}

	[Fact]
	public void SpinStopsReelsOnServerSymbolsThenShowsWin()
	{
		using var h = Open("SlotMachine3KD");
		var log = h.Run(Main + "ButtonCenterPressed", "wait 3");
		// The reels stop one by one: at 3 s the first is at rest, the last still rolls.
		Assert.True(Resting(1) && !Resting(5));
		h.Run("wait 2");
		// Reel i, row p from the bottom, shows displayresult[i + 5 * (2 - p)]: the top row is the first row.
		var symbols = Regex.Match(log, "\"displayresult\": \"([^\"]*)\"").Groups[1].Value.Split(',');
		Assert.Equal(symbols, Shown(0).Concat(Shown(1)).Concat(Shown(2)).ToArray());
		var show = h.Show();
		Assert.Contains("TextInfo: Win Line : 2,7,8,11", show);
		Assert.Contains("TextWin: 80", show);
		Assert.Contains("TextBalance: 930.00", show);
	}

	static SlotMachineIconController[] Icons(int reel)
	{
		return GameObject.Find("Reel " + reel).GetComponentsInChildren<SlotMachineIconController>();
	}

	static float Y(Component c) { return ((RectTransform)c.transform).anchoredPosition.y; }

	static bool Resting(int reel)
	{
		return Icons(reel).Select(Y).OrderBy(y => y).SequenceEqual(new float[] { -200, -100, 0, 100 });
	}

	/// <summary>The symbols of the reels at rest, left to right, on row p from the top.</summary>
	static IEnumerable<string> Shown(int row)
	{
		var main = SlotMachineMainController.Instance();
		for (int r = 1; r <= 5; r++)
		{
			var icon = Icons(r).Single(i => Y(i) == 100 * (1 - row));
			var uv = icon.GetComponent<RawImage>().uvRect;
			yield return main.ConvertToString((int)Math.Round(uv.x * 4 + uv.y * 16));
		}
	}

	[Fact]
	public void WonFreeSpinsAreAnnouncedAndPlayedWithoutStake()
	{
		using var h = WinFreeSpins("SlotMachineJY");
		Assert.Contains("TextInfo: Congratulation! You have win 5 free spin!", h.Show());
		h.Run("wait 3");
		var log = h.Run(Main + "Spin", "wait 6");
		Assert.Contains("\"freespin\": \"4\"", log);
		Assert.Contains("\"playernewbalance\": \"940.00\"", log);
		Assert.Contains("TextBalance: 940.00", h.Show());
		Assert.True(Active("ButtonFreeSpin"));
	}

	[Fact]
	public void AutoSpinChainsUntilPayTableOpens()
	{
		using var h = Open("SlotMachine3KD");
		Assert.True(Rounds(h.Run(Main + "SetAutoSpin true", "wait 15")) >= 2);
		h.Run(Main + "DisplayPayTable true");
		Assert.True(Rounds(h.Run("wait 15")) <= 1);
	}

	[Theory, InlineData("ButtonCenterPressed"), InlineData("DisplayResult")]
	public void ManualStopEndsTheDelayedStop(string stop)
	{
		using var h = Open("SlotMachineJY");
		// A second press (or DisplayResult itself) stops the spin before the stop button shows; the delayed stop must not show it again.
		h.Run(Main + "ButtonCenterPressed", "wait 0.1", Main + stop, "wait 0.5");
		Assert.False(Active("ButtonStopSpin"));
		h.Run("wait 3");
		Assert.Contains("TextInfo: Win Line : 2,7,8,11", h.Show());
	}

	[Fact]
	public void FailedOrRefusedSpinLeavesTheCenterButtonForASmallerStake()
	{
		using var h = Open("SlotMachine3KD");
		var center = GameObject.Find("ButtonCenter").GetComponent<Button>();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
		h.Run(Main + "ButtonCenterPressed", "wait 1");
		Assert.Contains("ErrorText: Unable to connect to the server.", h.Show());
		Assert.True(center.interactable);
		Environment.SetEnvironmentVariable("GAME_SERVER", h.Server.Address);
		// 900 of the 1000 played in another round of the account: the server refuses the stake of 150.
		var form = new WWWForm();
		form.AddField("ssid", MainController.Instance().ssid);
		form.AddField("gameid", "5");
		form.AddField("betlines", 1);
		form.AddField("betamt", "900");
		new WWW(h.Server.Address + "/remote/SlotArcade.php", form);
		h.Run(Main + "ButtonCenterPressed", "wait 1");
		Assert.Contains("ErrorText: Insufficient balance.", h.Show());
		Assert.True(center.interactable);
		Assert.Equal(1, Rounds(h.Run(Main + "AddLine -10", Main + "ButtonCenterPressed", "wait 1")));
	}

	[Fact]
	public void PayTablePagesAndLineGuide()
	{
		using var h = Open("SlotMachine3KD");
		h.Run(Main + "DisplayPayTable true", "wait 0.1");
		Assert.True(Active("PageSymbols") && !Active("PageLines") && !Active("ButtonPrevious"));
		h.Run("call PayTable NextPage 1", "call PayTable ChangeLanguage English", "wait 0.1");
		Assert.Contains("TextLine: LINE 15", h.Show());
		Assert.True(Active("PageLines") && !Active("ButtonNext") && Active("ButtonPrevious"));
		h.Run("call PayTable NextPage -1");
		Assert.True(Active("PageSymbols") && !Active("PageLines"));
		// With a third page, the middle one offers both ways, going forward and back.
		var guide = GameObject.Find("PayTable").GetComponent<SlotMachineGuideController>();
		guide.Page = guide.Page.Append(new GameObject("PageMore")).ToArray();
		h.Run("call PayTable NextPage 1");
		Assert.True(Active("PageLines") && Active("ButtonNext") && Active("ButtonPrevious"));
		h.Run("call PayTable NextPage 1", "call PayTable NextPage -1");
		Assert.True(Active("PageLines") && Active("ButtonNext") && Active("ButtonPrevious"));
	}

	[Fact]
	public void ExitGoesBackToTheLobby()
	{
		using var h = Open("SlotMachineJY");
		h.Run(Main + "ExitGame", "wait 1");
		Assert.Equal("GameContent", Engine.CurrentScene);
	}

	[Fact]
	public void LineAndBetLimits()
	{
		using var h = Open("SlotMachine3KD");
		// MaxLine 15 and MaxBetPerLine 10 are the defaults' stake; neither goes higher, nor to 0.
		h.Run(Main + "AddLine 1", Main + "AddBet 1", Main + "AddBet -10");
		Assert.Contains("TextTotalBet: 150", h.Show());
		// A stake equal to the balance: MaxBet allows it, AddLine and AddBet do not; Spin refuses one above.
		MainController.Instance().balance = 150;
		h.Run(Main + "AddLine -1", Main + "AddLine 1");
		Assert.Contains("TextTotalLine: 14", h.Show());
		h.Run(Main + "MaxBet");
		Assert.Contains("TextTotalLine: 15", h.Show());
		MainController.Instance().balance = 149;
		var log = h.Run(Main + "ButtonCenterPressed", "wait 0.5");
		Assert.Equal(0, Rounds(log));
		Assert.Contains("ErrorText: You don't have enough credit to play.", h.Show());
	}
}
