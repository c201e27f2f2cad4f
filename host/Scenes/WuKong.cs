// The builder of SunWuKong: the objects and field values WukongMainController and its parts use.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the Wukong wheel game: the wheel and its jackpot reels, then the bet screen.
		/// </summary>
		[Scene]
		public static void SunWuKong()
		{
			var canvas = Ui("Canvas");
			var mainObj = Obj("WukongMainController");
			mainObj.AddComponent<AudioSource>();
			var main = mainObj.AddComponent<WukongMainController>();
			// Later code picks sprites by index: BetTextBackground and SpinCircleWinBackground use
			// 0 for plain and 1 for a win.
			main.Icons = Assets<Sprite>("Icon", 4);
			main.ColorBackground = Assets<Sprite>("ColorBackground", 3);
			main.PBTIcons = Assets<Sprite>("PBTIcon", 3);
			main.SpinCircleWinBackground = Assets<Sprite>("SpinCircleWinBackground", 2);
			main.BetTextBackground = Assets<Sprite>("BetTextBackground", 2);
			// With a chip of 10, one spot holds at most 10 chips (100) and the table at most 50
			// chips (500).
			main.CurrentChipValue = 10;
			main.MaxBetPerSlot = 100;
			main.MaximumBet = 500;
			main.EventSystem = Obj("EventSystem");
			// AudioDatabase finds clips by their asset name, so these names are the keys its
			// callers must use.
			Obj("AudioDatabase").AddComponent<AudioDatabase>().Clips = WuKongScene.Clips(
				"start_bet", "shout_spin", "spin_slow", "spin_done", "banker", "tie", "player",
				"red", "green", "yellow", "wukong", "honghaier", "shawujing", "niumowang");

			// The wheel: the 12 icons (symbol * 3 + colour), the banker/tie/player icon and the two jackpot reels.
			main.SpinIcons = new GameObject[12];
			for (int i = 0; i < 12; i++)
			{
				var icon = WuKongScene.Icon("SpinIcon" + i, canvas);
				// The Mask child is what WuKongSpinIcon switches to dim an icon.
				icon.Mask = Add<Image>("Mask", icon.gameObject).gameObject;
				main.SpinIcons[i] = icon.gameObject;
			}
			// The banker/tie/player icon has the same background and Icon structure, but no mask.
			main.PBTIcon = WuKongScene.Icon("PBTIcon", canvas).gameObject;
			main.WukongReel = new WukongJackpotReelController[2];
			for (int i = 0; i < 2; i++)
			{
				// Each jackpot reel is a text digit starting at 0.
				var digit = Text("WukongReel" + i, canvas, "0");
				main.WukongReel[i] = digit.gameObject.AddComponent<WukongJackpotReelController>();
				main.WukongReel[i].Digit = digit;
			}
			var win = WuKongScene.Icon("GameObjectWinAnimation", canvas);
			// Only the win animation gets a Rate text, which SetWinProperties fills.
			win.Rate = Text("Rate", win.gameObject);
			main.GameObjectWinAnimation = win.gameObject.Off();

			main.TextBalance = Text("TextBalance", canvas);
			main.TextTotalBet = Text("TextTotalBet", canvas);

			// The bet screen: the 15 bet buttons, the history or the round's result, and the buttons.
			var screen = main.GameObjectBetScreen = Ui("GameObjectBetScreen", canvas);
			string[] names = { "Wukong", "Honghaier", "Shawujing", "Niumowang" }, colours = { "Red", "Green", "Yellow" };
			// Rates match the buttons by index. For i below 12 the name is names[i / 3] +
			// colours[i % 3], so i = 4 is HonghaierGreen at 20; i 12 to 14 are Banker, Tie and
			// Player at 2, 8 and 2. WuKongBetButton parses these labels, so they must stay
			// numeric.
			string[] rates = { "46", "24", "12", "40", "20", "10", "35", "17", "8", "25", "12", "6", "2", "8", "2" };
			main.BetButtons = new GameObject[15];
			for (int i = 0; i < 15; i++)
			{
				string name = i < 12 ? names[i / 3] + colours[i % 3] : new[] { "Banker", "Tie", "Player" }[i - 12];
				var b = Button(name, screen).AddComponent<WuKongBetButton>();
				b.PayRate = Text(name + "PayRate", b.gameObject, rates[i]);
				b.TextBet = Text(name + "Bet", b.gameObject);
				main.BetButtons[i] = b.gameObject;
			}
			var history = main.GameObjectHistory = Ui("GameObjectHistory", screen);
			var hc = history.AddComponent<WukongHistoryController>();
			// Ten history entries, each a colour Image with Symbol and PBT Images as children.
			hc.Colours = new Image[10]; hc.Symbols = new Image[10]; hc.PBTs = new Image[10];
			for (int i = 0; i < 10; i++)
			{
				hc.Colours[i] = Add<Image>("History" + i, history);
				hc.Symbols[i] = Add<Image>("Symbol", hc.Colours[i].gameObject);
				hc.PBTs[i] = Add<Image>("PBT", hc.Colours[i].gameObject);
			}
			main.TextResult = Ui("TextResult", screen);
			main.TextWinAmount = Text("TextWinAmount", main.TextResult, "0");
			// Button returns the GameObject, so the Button component is fetched from it.
			main.ButtonBet = Button("ButtonBet", screen).GetComponent<Button>();
			main.ButtonRebet = Button("ButtonRebet", screen).GetComponent<Button>();
			main.ButtonBetValue = Button("ButtonBetValue", screen).GetComponent<Button>();
			main.ButtonClearBet = Button("ButtonClearBet", screen).GetComponent<Button>();
		}
	}

	static class WuKongScene
	{
		public static AudioClip[] Clips(params string[] names)
		{
			// One clip per name, in the same order.
			return System.Array.ConvertAll(names, n => Asset<AudioClip>(n));
		}

		public static WuKongSpinIcon Icon(string name, GameObject parent)
		{
			// The Image on the icon's own object is its background; the symbol is a child Image.
			var icon = Add<Image>(name, parent).gameObject.AddComponent<WuKongSpinIcon>();
			icon.Background = icon.GetComponent<Image>();
			icon.Icon = Add<Image>("Icon", icon.gameObject);
			return icon;
		}
	}
}
