// The builder of the Sicbo scene, the dice table that plays offline: the objects and field values its scripts use.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		[Scene]
		public static void Sicbo()
		{
			var assets = Obj("SicboAssetManager").AddComponent<SicboAssetManager>();
			// Six sprites per colour, one for each face of a die.
			assets.NormalDie = Assets<Sprite>("NormalDie", 6);
			assets.RedDie = Assets<Sprite>("RedDie", 6);
			var canvas = Ui("Canvas");

			var main = Obj("SicboController").AddComponent<SicboController>();
			// Five bet values. The limits are 20000 per column and 50000 over the whole board.
			main.BetValue = new[] { 100, 500, 1000, 5000, 10000 };
			main.ColumnTotalBet = 20000;
			main.OverallTotalBet = 50000;
			main.EffectController = Obj("EffectController");
			var effect = main.EffectController.AddComponent<SicboEffect>();
			effect.TextBalance = Add<TextMeshProUGUI>("TextBalance", canvas);
			effect.TextWinAmount = Add<TextMeshProUGUI>("TextWinAmount", canvas);
			effect.TextWinAmount.gameObject.At(300, -200);
			effect.TextBigWin = Add<TextMeshProUGUI>("TextBigWin", canvas);
			effect.TextBigWin.gameObject.Off();
			// The holder starts centred on the first chip, where ChangeChip(0) puts it.
			effect.ChipHolder = (RectTransform)Ui("ChipHolder", canvas).At(-50, -200).transform;
			effect.ChipHolder.sizeDelta = new Vector2(500, 100);

			main.Board = SicboTable.Board(canvas);
			main.HistoryController = Ui("HistoryController", canvas).AddComponent<SicboHistoryController>();
			var panel = Prefab("History", typeof(RectTransform)).AddComponent<SicboHistoryPanel>();
			// One image for each of the three dice in a history entry.
			panel.Dice = new[] { Add<Image>("Die1", panel.gameObject), Add<Image>("Die2", panel.gameObject), Add<Image>("Die3", panel.gameObject) };
			panel.TextTotal = Add<TextMeshProUGUI>("TextTotal", panel.gameObject);
			main.HistoryController.PrefabHistory = panel.gameObject;

			var audio = Obj("SicboAudioController").AddComponent<SicboAudioController>();
			audio.SourceEffect = audio.gameObject.AddComponent<AudioSource>();
			// Two clips for small and big, and six for the dice numbers.
			audio.SmallBig = Assets<AudioClip>("SmallBig", 2);
			audio.DiceNumber = Assets<AudioClip>("DiceNumber", 6);

			var shake = Obj("SicboShakeController").AddComponent<SicboShakeController>();
			shake.ShakeForce = 300;
			shake.Dice = new[] { Add<Rigidbody>("Die1", shake.gameObject), Add<Rigidbody>("Die2", shake.gameObject), Add<Rigidbody>("Die3", shake.gameObject) };
		}
	}

	/// <summary>The bet board: 50 buttons tagged BetButton, each with its rate, its values and the dice drawn on it.</summary>
	static class SicboTable
	{
		/// <summary>
		/// Totals 4 to 17, indexed t - 4, and symmetric: 4 and 17 pay 60, while 10 and 11 pay 6.
		/// </summary>
		static readonly int[] TotalRates = { 60, 30, 17, 12, 8, 6, 6, 6, 6, 8, 12, 17, 30, 60 };

		public static SicboBetBoard Board(GameObject canvas)
		{
			var board = Ui("Board", canvas).AddComponent<SicboBetBoard>();
			var go = board.gameObject;
			// 2 + 3 × 6 + 1 + 14 + 15 = 50 buttons in all.
			board.SmallBig = new[] { Bet(go, "Small", SicboBetButton.BetType.Small, 1), Bet(go, "Big", SicboBetButton.BetType.Big, 1) };
			board.Double = new SicboBetButton[6];
			board.Triple = new SicboBetButton[6];
			board.AnyOne = new SicboBetButton[6];
			for (int f = 1; f <= 6; f++)
			{
				board.Double[f - 1] = Bet(go, "Double" + f, SicboBetButton.BetType.Double, 10, f, f);
				board.Triple[f - 1] = Bet(go, "Triple" + f, SicboBetButton.BetType.Triple, 180, f, f, f);
				board.AnyOne[f - 1] = Bet(go, "AnyOne" + f, SicboBetButton.BetType.AnyOne, 1, f);
			}
			// Passes all six faces, so this button draws six board dice.
			board.AnyTriple = new[] { Bet(go, "AnyTriple", SicboBetButton.BetType.AnyTriple, 30, 1, 2, 3, 4, 5, 6) };
			board.Total = new SicboBetButton[14];
			for (int t = 4; t <= 17; t++)
			{
				board.Total[t - 4] = Bet(go, "Total" + t, SicboBetButton.BetType.Total, TotalRates[t - 4]);
				// No faces are passed, so no board dice are drawn. Value is then set to hold the
				// total itself, not a face.
				board.Total[t - 4].Value = new[] { t };
			}
			board.AnyTwo = new SicboBetButton[15];
			int i = 0;
			// Only pairs with a < b, 15 in all (6 choose 2), from AnyTwo1-2 to AnyTwo5-6; this
			// fills the array exactly.
			for (int a = 1; a <= 6; a++)
				for (int b = a + 1; b <= 6; b++)
					board.AnyTwo[i++] = Bet(go, "AnyTwo" + a + "-" + b, SicboBetButton.BetType.AnyTwo, 5, a, b);
			return board;
		}

		/// <summary>A bet button; Value holds the faces that it shows as board dice (red on the triples).</summary>
		static SicboBetButton Bet(GameObject board, string name, SicboBetButton.BetType type, int rate, params int[] faces)
		{
			// The BetButton tag must be defined in the project.
			var b = Button(name, board).Tagged("BetButton");
			b.AddComponent<Animator>();
			var bet = b.AddComponent<SicboBetButton>();
			bet.CurrentBetType = type;
			bet.PayRate = rate;
			bet.Value = faces;
			foreach (int f in faces)
			{
				var die = Add<Image>("Die", b).gameObject.AddComponent<BoardDieController>();
				die.Value = f;
				// 1 only on the triples.
				die.Type = type == SicboBetButton.BetType.Triple ? 1 : 0;
			}
			return bet;
		}
	}
}
