// The builders of the monkey race scenes, MonkeyThunderbolt and MonkeyXiaoPingGuo: the objects and field values MonkeyMain and its parts use.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		[Scene]
		public static void MonkeyThunderbolt() { MonkeyScene.Build(); }

		[Scene]
		public static void MonkeyXiaoPingGuo() { MonkeyScene.Build(); }
	}

	/// <summary>Both scenes hold the same race: six monkeys on their bamboo, the 15 pair buttons "Bet a-b" in the server's order.</summary>
	static class MonkeyScene
	{
		public static void Build()
		{
			var camera = Obj("Main Camera").Tagged("MainCamera");
			camera.AddComponent<Camera>();
			camera.AddComponent<MonkeyCameraController>();

			var main = Obj("MonkeyMain").AddComponent<MonkeyMain>();
			main.gameObject.AddComponent<AudioSource>();
			main.AddBetClip = Asset<AudioClip>("AddBetClip");
			main.UndoBetClip = Asset<AudioClip>("UndoBetClip");
			main.CoinDropClip = Asset<AudioClip>("CoinDropClip");
			main.CoinDropEndClip = Asset<AudioClip>("CoinDropEndClip");
			main.EventSystem = Obj("EventSystem");
			main.TotalMonkey = 6;
			main.Distance = 50;
			main.AverageTime = 12;
			main.BetAmount = 10;

			var canvas = Ui("Canvas");
			main.MonkeyRaceBackground = Ui("MonkeyRaceBackground", canvas);
			main.MonkeyRaceBackground.AddComponent<Image>();
			main.MonkeyRaceBackground.AddComponent<AudioSource>();
			var credit = Ui("MonkeyCreditController", canvas);
			credit.AddComponent<MonkeyCreditController>();
			main.CreditText = Text("CreditText", credit);
			main.WinText = Text("WinText", credit);

			var result = Ui("ResultScreen", canvas).AddComponent<MonkeyResultController>();
			result.Result = Text("Result", result.gameObject);
			result.Payrate = Text("Payrate", result.gameObject);
			result.FreeMonkeySprite = Add<Image>("FreeMonkeySprite", result.gameObject);
			result.FreeMonkeyText = Text("FreeMonkeyText", result.FreeMonkeySprite.gameObject);
			result.JackpotSprite = Add<Image>("JackpotSprite", result.gameObject);
			result.Jackpot = Text("Jackpot", result.JackpotSprite.gameObject);
			main.ResultScreen = result.gameObject;
			main.Go = Add<Image>("Go", canvas).gameObject.Off();

			var bet = Ui("BetScreen", canvas);
			bet.AddComponent<AudioSource>();
			main.BetScreen = bet;
			main.BetButtons = new GameObject[15];
			for (int a = 1, i = 0; a < 6; a++)
				for (int b = a + 1; b <= 6; b++, i++)
				{
					var button = Button("Bet " + a + "-" + b, bet).At(-280 + 40 * i, 0);
					var mb = button.AddComponent<MonkeyBetButton>();
					mb.PayoutAmount = Text("PayoutAmount", button);
					mb.BetAmount = Text("BetAmount", button);
					mb.Background = button.GetComponent<Image>();
					main.BetButtons[i] = button;
				}
			main.StartRaceButton = Button("StartRaceButton", bet);
			main.ClearBetButton = Button("ClearBetButton", bet);
			main.UndoButton = Button("UndoButton", bet);
			main.UndoButton.AddComponent<MonkeyUndoController>();
			main.LastResultButton = Button("LastResultButton", bet);
			main.SkipButton = Button("SkipButton", bet);
			main.BetLabel = Add<Image>("BetLabel", bet).gameObject;

			var guide = Ui("GameGuide", canvas).AddComponent<MonkeyGameGuideController>();
			guide.Page = new GameObject[3];
			for (int p = 0; p < 3; p++)
			{
				// Blank texts stand for the pages' art, so that show tells the page and its language.
				guide.Page[p] = Text("Page" + p, guide.gameObject).gameObject;
				Text("eng", guide.Page[p]);
				Text("chi", guide.Page[p]);
			}
			guide.ButtonNext = Button("ButtonNext", guide.gameObject);
			guide.ButtonPrevious = Button("ButtonPrevious", guide.gameObject);
			main.GameGuide = guide.gameObject;

			// The history has a root of its own: MonkeyMain hides it during a race, while the race and its result show.
			var historyCanvas = Ui("HistoryCanvas");
			var history = Ui("HistoryScreen", historyCanvas).AddComponent<MonkeyHistoryPanelController>();
			history.Title = Text("Title", historyCanvas).gameObject;
			history.PanelPrefab = HistoryPanel();
			main.HistoryScreen = history;

			main.EndLine = Obj("EndLine");
			main.EndLine.AddComponent<SpriteRenderer>();
			main.Wukong = Obj("Wukong", camera).Off();
			main.Wukong.AddComponent<Animator>();
			main.MonkeyPrefab = Monkey();
			main.StickPrefab = Stick();
		}

		/// <summary>A row of the history: the round's number and up to three pairs with their rates, and the jackpot.</summary>
		static GameObject HistoryPanel()
		{
			var row = Prefab("PanelPrefab", typeof(RectTransform), typeof(MonkeyHistoryPanel));
			((RectTransform)row.transform).sizeDelta = new Vector2(300, 40);
			var panel = row.GetComponent<MonkeyHistoryPanel>();
			panel.Index = Text("Index", row);
			panel.Holder = new GameObject[3];
			panel.Result = new Text[3];
			panel.Payout = new Text[3];
			for (int j = 0; j < 3; j++)
			{
				panel.Holder[j] = Ui("Holder" + j, row).At(60 + 70 * j, 0);
				panel.Result[j] = Text("Result" + j, panel.Holder[j]);
				panel.Payout[j] = Text("Payout" + j, panel.Holder[j]);
			}
			panel.JackpotLabel = Add<Image>("JackpotLabel", row).gameObject;
			panel.Jackpot = Text("Jackpot", row);
			return row;
		}

		/// <summary>A monkey: its animator, its number, and a box that meets its bamboo's brick (1.1 to its right) but not the next monkey's.</summary>
		static GameObject Monkey()
		{
			var monkey = Prefab("MonkeyPrefab", typeof(Animator), typeof(MonkeySpriteController), typeof(MonkeySpeedController), typeof(Collider2D));
			var sprite = monkey.GetComponent<MonkeySpriteController>();
			sprite.MonkeyAnimator = Assets<RuntimeAnimatorController>("Monkey", 6);
			sprite.Numbers = Assets<Sprite>("Number", 6);
			sprite.IsMonkey = true;
			Obj("Number", monkey).AddComponent<SpriteRenderer>();
			return monkey;
		}

		/// <summary>A bamboo of Total pieces, one unit apart, with the brick (a trigger box), its debris and the coconut at BrickPosition.</summary>
		static GameObject Stick()
		{
			var stick = Prefab("StickPrefab", typeof(MonkeyBambooGenerator));
			var gen = stick.GetComponent<MonkeyBambooGenerator>();
			gen.BambooPrefab = Prefab("BambooPrefab", typeof(SpriteRenderer));
			gen.Brick = Obj("Brick", stick);
			var box = gen.Brick.AddComponent<Collider2D>();
			box.isTrigger = true;
			box.size = new Vector2(1.5f, 0.5f);
			for (int i = 0; i < 2; i++)
				Obj("Cloud" + i, gen.Brick).AddComponent<SpriteRenderer>();
			gen.Debris = Obj("Debris", stick).Off();
			gen.Debris.AddComponent<ParticleSystem>();
			gen.Coconut = Obj("Coconut", stick).Off();
			gen.CloudSprites = Assets<Sprite>("Cloud", 3);
			gen.Total = 60;
			gen.BrickPosition = 20;
			gen.MinParticle = 10;
			gen.MaxParticle = 20;
			return stick;
		}
	}
}
