// The builders of DragonTiger and Baccarat: the objects and field values their scripts use. World units: the camera sees x -8.3 to 8.3, y -5 to 5.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		[Scene]
		public static void DragonTiger()
		{
			var canvas = Table.Camera();
			var main = Obj("DragonTigerMain").AddComponent<DragonTigerMain>();
			main.Audio = main.gameObject.AddComponent<AudioSource>();
			main.EventSystem = Obj("EventSystem");
			// Index i here matches toggle Chip i, ChipReferencePoint[i] and sprite Chip i. All
			// four must stay five long together.
			main.ChipValue = new float[] { 10, 50, 100, 500, 1000 };
			main.CancelButton = Button("CancelButton", canvas);
			main.DealButton = Button("DealButton", canvas);
			main.RebetButton = Button("RebetButton", canvas);

			// The guide: three pages, each with its Chinese and English text.
			var guide = Ui("GameGuide", canvas).AddComponent<DragonTigerGameGuideController>();
			main.GameGuide = guide.gameObject;
			// Only Page1 starts active, each page showing its Chinese text. ButtonPrevious starts
			// off because the first page has no previous page.
			guide.Page = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				guide.Page[i] = Ui("Page" + (i + 1), guide.gameObject);
				Text("chi", guide.Page[i], "第" + (i + 1) + "頁");
				Text("eng", guide.Page[i], "Page " + (i + 1)).gameObject.Off();
				if (i > 0) guide.Page[i].Off();
			}
			guide.ButtonNext = Button("ButtonNext", guide.gameObject);
			guide.ButtonPrevious = Button("ButtonPrevious", guide.gameObject).Off();

			// The chips to pick and drag, one toggle group; placed chips slide from them.
			var chip = Table.Chip();
			chip.AddComponent<Collider2D>().size = new Vector2(0.8f, 0.8f);
			var group = canvas.AddComponent<ToggleGroup>();
			main.ChipReferencePoint = new Transform[5];
			for (int i = 0; i < 5; i++)
			{
				var toggle = Add<Toggle>("Chip" + i, canvas);
				toggle.isOn = i == 0;
				toggle.group = group;
				// Copied per iteration. Otherwise every listener would capture the shared loop
				// variable and see its final value, 5.
				int index = i;
				// The group also fires false for the toggle being turned off, so only the toggle
				// that turns on changes the value.
				toggle.onValueChanged.AddListener(on => { if (on) main.ChangeChipValue(index); });
				// Chips sit at x -3, -1.5, 0, 1.5 and 3, at y -4, well inside the view.
				var drag = toggle.gameObject.At(-3 + 1.5f * i, -4).AddComponent<DragonTigerDragChip>();
				drag.ChipPrefab = chip;
				drag.ChipIndex = i;
				main.ChipReferencePoint[i] = toggle.transform;
			}
			// Arguments are bet index, pay rate and x. The areas are 3.5 wide at x -4, 0 and 4, so
			// they span -5.75..-2.25, -1.75..1.75 and 2.25..5.75 with 0.5 gaps between them.
			main.BetDragonArea = Table.Area("BetDragonArea", canvas, chip, 0, 1, -4);
			main.BetTieArea = Table.Area("BetTieArea", canvas, chip, 1, 8, 0);
			main.BetTigerArea = Table.Area("BetTigerArea", canvas, chip, 2, 1, 4);
			foreach (var area in new[] { main.BetDragonArea, main.BetTieArea, main.BetTigerArea })
				area.gameObject.AddComponent<Collider2D>().isTrigger = true;

			main.TextCredit = Text("TextCredit", canvas);
			main.TextTotalBet = Text("TextTotalBet", canvas);
			main.TextTotalWin = Text("TextTotalWin", canvas);
			main.TextWinner = Text("TextWinner", canvas);
			main.TextWin = Text("TextWin", canvas, "WIN");
			// Dragon is at x -2 with direction -1, Tiger at x 2 with direction 1, mirror images of
			// each other.
			main.DragonCard = Table.Card("DragonCard", -1, -2);
			main.TigerCard = Table.Card("TigerCard", 1, 2);
			main.historyController = Table.History(canvas);

			main.DragonImage = Table.Blink("DragonImage", canvas);
			main.TigerImage = Table.Blink("TigerImage", canvas);
			main.TieImage = Table.Blink("TieImage", canvas);
			main.BlinkingBG = Table.Blink("BlinkingBG", canvas);
			main.ChipSelected = Asset<AudioClip>("ChipSelected");
			main.ChipPlaced = Asset<AudioClip>("ChipPlaced");
			main.TigerWin = Asset<AudioClip>("TigerWin");
			main.Tie = Asset<AudioClip>("Tie");
			main.DragonWin = Asset<AudioClip>("DragonWin");
			main.PlaceYourBet = Asset<AudioClip>("PlaceYourBet");
			main.Button = Asset<AudioClip>("Button");
		}

		[Scene]
		public static void Baccarat()
		{
			var canvas = Table.Camera();
			var main = Obj("BaccaratMain").AddComponent<BaccaratMain>();
			main.gameObject.AddComponent<AudioSource>();
			var bend = main.gameObject.AddComponent<BendScript>();
			main.EventSystem = Obj("EventSystem");
			// The same five values as Dragon Tiger, but this field is double.
			main.ChipValue = new double[] { 10, 50, 100, 500, 1000 };
			main.CancelButton = Button("CancelButton", canvas);
			main.DealButton = Button("DealButton", canvas);
			main.RebetButton = Button("RebetButton", canvas);

			// Both the card prefab and the squeeze view use an asset named SuitTexture.
			var card = Prefab("Card", typeof(BaccaratCard));
			card.GetComponent<BaccaratCard>().DeckCover = Asset<Texture>("DeckCover");
			card.GetComponent<BaccaratCard>().SuitTexture = Asset<Texture>("SuitTexture");
			Obj("Back", card).AddComponent<MeshRenderer>();
			Obj("Front", card).AddComponent<MeshRenderer>();
			main.CardPrefab = card;

			var chip = Table.Chip();
			main.ChipReferencePoint = new Transform[5];
			for (int i = 0; i < 5; i++)
				main.ChipReferencePoint[i] = Obj("Chip" + i).At(-3 + 1.5f * i, -4).transform;
			main.BetPlayerArea = Table.Area("BetPlayerArea", canvas, chip, 0, 1, -4);
			main.BetTieArea = Table.Area("BetTieArea", canvas, chip, 1, 8, 0);
			// Banker pays 0.95 where Player pays 1.
			main.BetBankerArea = Table.Area("BetBankerArea", canvas, chip, 2, 0.95f, 4);
			foreach (var area in new[] { main.BetPlayerArea, main.BetTieArea, main.BetBankerArea })
				area.gameObject.Tagged("BetButton").AddComponent<Button>();

			main.History = Ui("History", canvas);
			// Here the history panel is nested under its own History object rather than directly
			// under the canvas.
			main.historyController = Table.History(main.History);
			main.TextCredit = Text("TextCredit", canvas);
			main.TextTotalBet = Text("TextTotalBet", canvas);
			main.TextTotalWin = Text("TextTotalWin", canvas);
			main.TextWinner = Text("TextWinner", canvas);
			main.TextWin = Text("TextWin", canvas, "WIN");
			main.Player = Obj("Player").AddComponent<BaccaratCardController>();
			main.Banker = Obj("Banker").AddComponent<BaccaratCardController>();

			// The squeeze view: the held card face down, its face a cell of the suit sheet.
			main.BendCardGroup = Ui("BendCardGroup", canvas).Off();
			bend.CardBack = Add<Image>("CardBack", main.BendCardGroup).gameObject;
			bend.CardFace = Add<RawImage>("CardFace", main.BendCardGroup);
			bend.CardFace.texture = Asset<Texture>("SuitTexture");
			main.Guide = Ui("Guide", canvas);

			main.AudioBankerWin = Asset<AudioClip>("AudioBankerWin");
			main.AudioPlayerWin = Asset<AudioClip>("AudioPlayerWin");
			main.AudioTie = Asset<AudioClip>("AudioTie");
			main.AudioCardAppear = Asset<AudioClip>("AudioCardAppear");
			main.AudioCardFlip = Asset<AudioClip>("AudioCardFlip");
			main.AudioCancelBet = Asset<AudioClip>("AudioCancelBet");
			main.AudioPlaceBet = Asset<AudioClip>("AudioPlaceBet");
			main.AudioRebet = Asset<AudioClip>("AudioRebet");
		}
	}

	/// <summary>Parts both tables share.</summary>
	static class Table
	{
		/// <summary>The camera (the chips are dragged through it) and the canvas, which is returned.</summary>
		public static GameObject Camera()
		{
			// At z -10 the camera looks toward z 0, where the tables lie. The MainCamera tag is
			// what Camera.main looks for.
			Obj("Main Camera").Tagged("MainCamera").At(0, 0, -10).AddComponent<UnityEngine.Camera>();
			return Ui("Canvas");
		}

		public static GameObject Chip()
		{
			// Five sprites, one for each chip value.
			var chip = Prefab("Chip", typeof(SpriteRenderer), typeof(DragonTigerChip));
			chip.GetComponent<DragonTigerChip>().ChipSprite = Assets<Sprite>("Chip", 5);
			return chip;
		}

		/// <summary>A bet area 3.5 by 3 at (x, 0); its rate text lies outside it, as its children are the chips.</summary>
		public static DragonTigerBetButton Area(string name, GameObject canvas, GameObject chip, int bet, float rate, float x)
		{
			var area = Ui(name, canvas).At(x, 0);
			((RectTransform)area.transform).sizeDelta = new Vector2(3.5f, 3);
			var b = area.AddComponent<DragonTigerBetButton>();
			b.ChipPrefab = chip;
			b.TextPayRate = Text("TextPayRate", canvas);
			b.MaxWidth = 3;
			b.MaxHeight = 2;
			b.Bet = bet;
			b.PayRate = rate;
			return b;
		}

		/// <summary>A Dragon Tiger card: its slot at (x, 2.6), off to the side of direction until dealt.</summary>
		public static DragonTigerCard Card(string name, int direction, float x)
		{
			var card = Obj(name).AddComponent<DragonTigerCard>();
			card.gameObject.AddComponent<AudioSource>();
			Obj("Back", card.gameObject).AddComponent<MeshRenderer>();
			Obj("Front", card.gameObject).AddComponent<MeshRenderer>();
			card.Direction = direction;
			card.position = new Vector3(x, 2.6f, 0);
			card.CardFlip = Asset<AudioClip>("CardFlip");
			card.DeckCover = Asset<Texture>("DeckCover");
			card.SuittTexture = Asset<Texture>("SuitTexture");
			return card;
		}

		/// <summary>The history panel: it slides left by HistoryImage's width to show the sheet of 7 by 2 icons.</summary>
		public static DragonTigerHistoryController History(GameObject parent)
		{
			var history = Ui("historyController", parent).AddComponent<DragonTigerHistoryController>();
			history.HistorySheet = Ui("HistorySheet", history.gameObject).Off();
			history.HistoryImage = (RectTransform)Ui("HistoryImage", history.gameObject).transform;
			// 200 wide, so the panel slides 200 to the left.
			history.HistoryImage.sizeDelta = new Vector2(200, 400);
			history.SlotPrefab = Prefab("Slot", typeof(RectTransform), typeof(Image));
			history.ResultIcon = Assets<Sprite>("ResultIcon", 4);
			return history;
		}

		public static Image Blink(string name, GameObject canvas)
		{
			var image = Add<Image>(name, canvas);
			image.gameObject.AddComponent<Animator>();
			return image;
		}
	}
}
