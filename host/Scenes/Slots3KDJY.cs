// The builders of SlotMachine3KD and SlotMachineJY (SlotMachineMainController): the objects and field values their scripts use.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// SlotMachine3KD uses game id 5 and SlotMachineJY game id 6; the rest of the build is
		/// shared.
		/// </summary>
		[Scene]
		public static void SlotMachine3KD() { Slots3KDJY.Build(5); }

		[Scene]
		public static void SlotMachineJY() { Slots3KDJY.Build(6); }
	}

	static class Slots3KDJY
	{
		/// <summary>
		/// gameId goes both to MainController as a string and to the controller's GameID as an int.
		/// </summary>
		public static void Build(int gameId)
		{
			// What the lobby's gameAuth sets for this game; the host's load command skips the lobby.
			MainController.Instance().gameid = gameId.ToString();

			var canvas = Ui("Canvas");
			var go = Obj("SlotMachineMainController");
			var main = go.AddComponent<SlotMachineMainController>();
			go.AddComponent<AudioSource>();
			main.GameID = gameId;

			main.TextTotalBet = Text("TextTotalBet", canvas);
			main.TextTotalLine = Text("TextTotalLine", canvas);
			main.TextBet = Text("TextBet", canvas);
			main.TextBalance = Text("TextBalance", canvas);
			main.TextWin = Text("TextWin", canvas);
			main.TextInfo = Text("TextInfo", canvas);
			main.TextJackpot = Text("TextJackpot", canvas);

			main.ButtonSpin = Button("ButtonSpin", canvas);
			// Unlike the other slot scenes, the stop and free-spin buttons are left active here.
			main.ButtonStopSpin = Button("ButtonStopSpin", canvas);
			main.ButtonFreeSpin = Button("ButtonFreeSpin", canvas);
			// Here auto spin is a plain Button, not a Toggle.
			main.ButtonAutoSpin = Button("ButtonAutoSpin", canvas);
			main.ButtonCenter = Button("ButtonCenter", canvas);
			// The stake's buttons, hidden while free spins last.
			foreach (var name in new[] { "ButtonAddLine", "ButtonRemoveLine", "ButtonAddBet", "ButtonRemoveBet", "ButtonMaxBet" })
				Button(name, canvas).Tagged("ValueMod");

			// In this scene the clip asset names end in Clip.
			main.AddLineClip = Asset<AudioClip>("AddLineClip");
			main.RemoveLineClip = Asset<AudioClip>("RemoveLineClip");
			main.AddBetClip = Asset<AudioClip>("AddBetClip");
			main.RemoveBetClip = Asset<AudioClip>("RemoveBetClip");
			main.SpinningClip = Asset<AudioClip>("SpinningClip");
			main.ViewPayClip = Asset<AudioClip>("ViewPayClip");
			main.WinClip = Asset<AudioClip>("WinClip");
			main.WinFreeSpinClip = Asset<AudioClip>("WinFreeSpinClip");

			// Five reels of three rows of 100 by 100 icons.
			main.ReelHolder = Ui("ReelHolder", canvas);
			((RectTransform)main.ReelHolder.transform).sizeDelta = new Vector2(500, 300);
			main.ReelPrefab = Prefab("Reel", typeof(RectTransform), typeof(SlotMachineReelController));
			((RectTransform)main.ReelPrefab.transform).sizeDelta = new Vector2(100, 300);
			// Each SlotMachineReelController makes TotalRow + 1 copies of this template in its
			// Start and reads iconHeight from the first copy, so the 100 height set below is both
			// the row spacing and the distance of the landing slide.
			main.ReelIconPrefab = Prefab("ReelIcon", typeof(RectTransform), typeof(RawImage), typeof(SlotMachineIconController));
			((RectTransform)main.ReelIconPrefab.transform).sizeDelta = new Vector2(100, 100);
			var icon = main.ReelIconPrefab.GetComponent<SlotMachineIconController>();
			icon.MainSprite = Add<RawImage>("MainSprite", main.ReelIconPrefab);
			icon.BackgroundASP = Add<RawImage>("BackgroundASP", main.ReelIconPrefab);
			icon.FPS = 10;
			// Five animation frames, where the other slot scenes use four.
			icon.TotalFrame = 5;

			// The pay lines in play: a number and an indicator for each, named by its line number.
			var lines = Obj("LineController");
			// LineNumber and LineIndicator hang under the canvas, not under the LineController
			// object.
			main.LineController = lines.AddComponent<SlotMachineLineController>();
			main.LineController.LineNumber = Ui("LineNumber", canvas);
			main.LineController.LineIndicator = Ui("LineIndicator", canvas);
			// MaxLine is read from the controller's field as it stands after AddComponent. Each
			// line gets a number text and an indicator, both named by its number, so 1 to MaxLine;
			// a MaxLine of 0 gives none.
			for (int i = 1; i <= main.MaxLine; i++)
			{
				Text(i.ToString(), main.LineController.LineNumber, i.ToString());
				Add<Image>(i.ToString(), main.LineController.LineIndicator);
			}

			// The guide is given as many lines as the controller plays.
			main.PayTable = PayTable(canvas, main.MaxLine);
		}

		/// <summary>The pay table: the symbols' page, then the line guide of the first lines of paylines.txt.</summary>
		static GameObject PayTable(GameObject canvas, int lineCount)
		{
			var table = Ui("PayTable", canvas);
			var guide = table.AddComponent<SlotMachineGuideController>();
			guide.ButtonNext = Button("ButtonNext", table);
			guide.ButtonPrevious = Button("ButtonPrevious", table);
			// The symbols page is an Image object by itself.
			var symbols = Add<Image>("PageSymbols", table).gameObject;
			var linePage = Ui("PageLines", table);
			guide.Page = new[] { symbols, linePage };

			// Unlike the other slot scenes, this line manager lives on the lines page. Its lines
			// get only a colour and a position, with no number object.
			var manager = linePage.AddComponent<SlotMachineLineManager>();
			// Blank lines are skipped before Take, so the guide gets the first lineCount non-blank
			// lines, or fewer if the file holds fewer.
			foreach (var line in File.ReadLines(Path.Combine(AppContext.BaseDirectory, "paylines.txt")).Where(l => l.Trim().Length > 0).Take(lineCount))
				manager.SlotLine.Add(new SlotMachineLineManager.SlotMachineLine { ColourLine = Color.red, PositionLine = line.Trim() });
			// A template line: a label, then a grid of 15 cells named 1 to 15.
			var payLine = Prefab("PayLine", typeof(RectTransform), typeof(GuidePayLineDisplay));
			var display = payLine.GetComponent<GuidePayLineDisplay>();
			display.TextLine = Text("TextLine", payLine);
			display.Grid = Ui("Grid", payLine);
			for (int cell = 1; cell <= 15; cell++)
				Add<Image>(cell.ToString(), display.Grid);
			var lineGuide = linePage.AddComponent<GuidePayLineController>();
			lineGuide.PayLinePrefab = payLine;
			lineGuide.LineManager = manager;
			return table;
		}
	}
}
