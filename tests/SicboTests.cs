/*
 * Covers the Sicbo scene: the balance and board on entry, the chip holder, bets on the fifty
 * buttons tagged BetButton, a full roll with payout and history, the payout for each bet type, and
 * the stake caps. Dice is a System.Random installed as Engine.Random after ConfirmBet. It answers
 * the next Random.Range(1, 7) draws from a queue of faces and all other draws from its seed.
 * Balance reads the balance label in the invariant culture.
 */
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SicboTests
{
	/// <summary>Answers the dice draws, Random.Range(1, 7), with the given faces in order; other draws as seeded.</summary>
	sealed class Dice : System.Random
	{
		readonly Queue<int> faces;
		public Dice(params int[] f) : base(1) { faces = new Queue<int>(f); }
		/// <summary>
		/// Only calls with exactly min 1 and max 7 are answered from the queue, and once it is
		/// empty they fall back to the seeded base generator.
		/// </summary>
		public override int Next(int min, int max) { return min == 1 && max == 7 && faces.Count > 0 ? faces.Dequeue() : base.Next(min, max); }
	}

	static Harness Open()
	{
		var h = new Harness();
		h.Open("Sicbo");
		return h;
	}

	static GameObject[] Buttons() { return GameObject.FindGameObjectsWithTag("BetButton"); }

	/// <summary>
	/// True only when every bet button's enabled flag equals open, so a mixed board counts as
	/// neither open nor closed.
	/// </summary>
	static bool BoardOpen(bool open) { return Buttons().All(b => b.GetComponent<Button>().enabled == open); }

	static string Bet(string button) { return "call SicboController PlaceBet " + button; }

	static int Balance(Harness h)
	{
		var line = h.Show().Split('\n').First(l => l.StartsWith("TextBalance: $ "));
		// The label starts with the 15 characters "TextBalance: $ ", and the invariant amount
		// after them is truncated to whole units.
		return (int)double.Parse(line.Substring(15), CultureInfo.InvariantCulture);
	}

	[Fact]
	public void EntryShowsBalanceOpensBoardShakesDiceAndDrawsBoardDice()
	{
		using var h = Open();
		h.Run("wait 3");
		Assert.Contains("TextBalance: $ 1000000.00\nTextWinAmount: $ 0.00", h.Show());
		Assert.Equal(50, Buttons().Length);
		Assert.True(BoardOpen(true));
		// After 3 s each die in the shaker has had three forces applied.
		Assert.All(GameObject.Find("SicboShakeController").GetComponentsInChildren<Rigidbody>(), d => Assert.Equal(3, d.forces.Count));
		var a = SicboAssetManager.Instance;
		// Die sprites are indexed from zero, so face 2 uses NormalDie[1]; the triple buttons use
		// the red set.
		Assert.Equal(new[] { a.NormalDie[1], a.NormalDie[4] }, GameObject.Find("AnyTwo2-5").GetComponentsInChildren<BoardDieController>().Select(d => d.GetComponent<Image>().sprite));
		Assert.Equal(new[] { a.RedDie[2], a.RedDie[2], a.RedDie[2] }, GameObject.Find("Triple3").GetComponentsInChildren<BoardDieController>().Select(d => d.GetComponent<Image>().sprite));
	}

	[Fact]
	public void ChipsStepThroughBetValueStopAtItsEndsAndSlideTheHolder()
	{
		using var h = Open();
		var holder = GameObject.Find("ChipHolder").transform;
		// One step down gives a stake of 100 and a holder x of -50. Five steps up give 10000 and
		// -450, and one step down from there gives 5000 and -350.
		h.Run("call SicboController ChangeBetValue -1", Bet("Big"), "wait 1");
		Assert.Equal(999900, Balance(h));
		Assert.Equal(-50, holder.localPosition.x, 2);
		h.Run(Enumerable.Repeat("call SicboController ChangeBetValue 1", 5).Append(Bet("Big")).Append("wait 1").ToArray());
		Assert.Equal(989900, Balance(h));
		Assert.Equal(-450, holder.localPosition.x, 2);
		h.Run("call SicboController ChangeBetValue -1", Bet("Small"), "wait 1");
		Assert.Equal(984900, Balance(h));
		Assert.Equal(-350, holder.localPosition.x, 2);
	}

	[Fact]
	public void BetsOnAllFiftyButtonsTakeTheBalanceAndClearBetGivesThemBack()
	{
		using var h = Open();
		// One 100 stake on each of the fifty buttons takes 5000 in all.
		h.Run(Buttons().Select(b => Bet(b.name)).ToArray());
		Assert.Equal(995000, Balance(h));
		Assert.All(Buttons(), b => Assert.Equal(100, b.GetComponent<SicboBetButton>().GetCurrentBet()));
		// ClearBet returns every stake, whatever the bet value has just been changed to.
		h.Run("call SicboController ChangeBetValue 1", "call SicboController ClearBet");
		Assert.Equal(1000000, Balance(h));
		Assert.All(Buttons(), b => Assert.Equal(0, b.GetComponent<SicboBetButton>().GetCurrentBet()));
	}

	[Fact]
	public void RollPaysAnimatesAndAddsTheWinFillsTheHistoryAndReopensTheBoard()
	{
		using var h = Open();
		h.Run("call SicboController ChangeBetValue 1", "call SicboController ChangeBetValue 1", Bet("Small"), "call SicboController ConfirmBet");
		// Engine.Random is replaced after ConfirmBet so that the roll's faces are 4, 1 and 2, for
		// a total of 7.
		Engine.Random = new Dice(4, 1, 2);
		Assert.True(BoardOpen(false));
		h.Run("wait 3.1");
		Assert.Contains("TextTotal: 7", h.Show());
		var a = SicboAssetManager.Instance;
		// The history shows the faces in ascending order, so 1, 2 and 4 use NormalDie[0], [1] and
		// [3].
		Assert.Equal(new[] { a.NormalDie[0], a.NormalDie[1], a.NormalDie[3] }, GameObject.Find("History(Clone)").GetComponent<SicboHistoryPanel>().Dice.Select(d => d.sprite));
		h.Run("wait 4.9");
		// Small pays the stake times (rate + 1), so the 1000 stake returns 2000; it shows first as
		// the win and is added to the balance 3.1 s later.
		Assert.Contains("TextBalance: $ 999000.00\nTextWinAmount: $ 2000.00", h.Show());
		h.Run("wait 3.1");
		Assert.Contains("TextBalance: $ 1001000.00\nTextWinAmount: $ 0.00", h.Show());
		Assert.True(BoardOpen(true));
		// Once the board reopens, a bet still takes the current 1000 stake.
		h.Run(Bet("Big"));
		Assert.Equal(1000000, Balance(h));
		Assert.DoesNotContain("Exception", h.Log);
	}

	[Fact]
	public void CheckResultPaysEachBetTypeItsStakeTimesRatePlusOne()
	{
		using var h = Open();
		var rows = new (string bet, int[] dice, int win)[]
		{
			("Small", new[] { 1, 2, 3 }, 200), ("Small", new[] { 2, 3, 5 }, 200), ("Big", new[] { 3, 5, 6 }, 200), ("Triple4", new[] { 4, 4, 4 }, 18100), ("AnyTriple", new[] { 4, 4, 4 }, 3100),
			("Double4", new[] { 4, 4, 4 }, 1100), ("Total14", new[] { 3, 5, 6 }, 1300), ("AnyTwo3-6", new[] { 6, 3, 5 }, 600), ("AnyOne4", new[] { 4, 4, 4 }, 600),
		};
		var paid = new List<string>();
		foreach (var r in rows)
		{
			int before = Balance(h);
			h.Run(Bet(r.bet), "call SicboController ConfirmBet");
			Engine.Random = new Dice(r.dice);
			h.Run("wait 11.1");
			// Adding the 100 stake back makes each row the full return; for example, Triple4 gives
			// 18100, which is 100 × 181.
			paid.Add(r.bet + " " + string.Join(",", r.dice) + ": " + (Balance(h) - before + 100));
		}
		Assert.Equal(rows.Select(r => r.bet + " " + string.Join(",", r.dice) + ": " + r.win), paid);
	}

	[Fact]
	public void PlaceBetKeepsWithinTheButtonCapTheRoundCapAndTheBalance()
	{
		using var h = Open();
		var bets = new[] { "Big", "Big", "Big", "Small", "Small", "Total9", "Total10" };
		// At 10000 per bet, Big takes two stakes up to its 20000 cap and refuses the third. Small
		// takes two and Total9 one, which reaches 50000 for the round, so Total10 is refused.
		h.Run(Enumerable.Repeat("call SicboController ChangeBetValue 1", 4).Concat(bets.Select(Bet)).ToArray());
		Assert.Equal(950000, Balance(h));
		Assert.Equal(20000, GameObject.Find("Big").GetComponent<SicboBetButton>().GetCurrentBet());
		Assert.Equal(0, GameObject.Find("Total10").GetComponent<SicboBetButton>().GetCurrentBet());

		h.Run("call SicboController ClearBet");
		// The private balance is set to 10500. A 10000 stake leaves 500, and the 5000 stake after
		// it is refused.
		typeof(SicboController).GetField("balance", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(SicboController.Instance, 10500);
		h.Run(Bet("Big"), "call SicboController ChangeBetValue -1", Bet("Big"));
		Assert.Equal(500, Balance(h));
		// At the lower value Small takes exactly the 500 left, and the balance reaches 0.
		h.Run("call SicboController ChangeBetValue -1", "call SicboController ChangeBetValue -1", Bet("Small"), Bet("Small"));
		Assert.Equal(0, Balance(h));
		Assert.Equal(500, GameObject.Find("Small").GetComponent<SicboBetButton>().GetCurrentBet());
	}
}
