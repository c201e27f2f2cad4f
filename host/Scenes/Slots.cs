// The builders of SlotMachine and SlotMachineStoneAge: the objects and field values their scripts use.
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the scene with SlotMachineReelControllerv2 reels, a bet per line from 0.5 to 5
		/// and a StopInterval of 0.3.
		/// </summary>
		[Scene]
		public static void SlotMachine()
		{
			// The lobby's gameAuth sets the game id that the slot requests carry; set here as well, so that `load` plays too.
			MainController.Instance().gameid = SlotMachineController.GameID.ToString();
			// The reel type becomes the component on the reel prefab, so it has to be the reel
			// class this controller drives.
			var c = SlotScene.Controller<SlotMachineController>(typeof(SlotMachineReelControllerv2));
			c.MinBetPerLine = 0.5f;
			c.MaxBetPerLine = 5;
			c.StopInterval = 0.3f;
		}

		[Scene]
		public static void SlotMachineStoneAge()
		{
			// Same layout as SlotMachine with SlotMachineStoneReelController reels; unlike
			// SlotMachine, this builder leaves MainController's gameid as it is.
			var c = SlotScene.Controller<SlotMachineStoneAgeController>(typeof(SlotMachineStoneReelController));
			c.MinBetPerLine = 1;
			c.MaxBetPerLine = 3;
			c.StopInterval = 0.3f;
		}
	}

	/// <summary>
	/// Shared builder of the two scenes above, parameterised by controller type and reel type.
	/// </summary>
	static class SlotScene
	{
		/// <summary>The controller's object and everything it uses; the pay lines come first, since the controller's Start draws them.</summary>
		public static T Controller<T>(Type reel) where T : MonoBehaviour
		{
			var canvas = Ui("Canvas");
			var lines = Lines(canvas);
			var go = Obj(typeof(T).Name);
			go.AddComponent<AudioSource>();
			// T is only constrained to MonoBehaviour, so the fields below are set through dynamic
			// binding; a field the controller lacks fails at run time with a binder exception, not
			// at compile time.
			dynamic c = go.AddComponent<T>();
			c.EventSystem = Obj("EventSystem");
			c.LineManager = lines;
			// The pay-line controller sits on the same object as the line manager that Lines made.
			c.PayLineController = lines.GetComponent<SlotMachinePayLineController>();
			var info = Add<InfoDisplayController>("InfoController", canvas);
			info.InfoText = Add<TextMeshProUGUI>("InfoText", info.gameObject);
			info.InfoText.fontSize = 20;
			info.InfoText.rectTransform.sizeDelta = new Vector2(400, 30);
			c.InfoController = info;
			c.TextTotalBet = Add<TextMeshProUGUI>("TextTotalBet", canvas);
			c.TextTotalLine = Add<TextMeshProUGUI>("TextTotalLine", canvas);
			c.TextBet = Add<TextMeshProUGUI>("TextBet", canvas);
			c.TextBalance = Add<TextMeshProUGUI>("TextBalance", canvas);
			c.TextWin = Add<TextMeshProUGUI>("TextWin", canvas);
			c.TextJackpot = Add<TextMeshProUGUI>("TextJackpot", canvas);
			c.ButtonSpin = Button("ButtonSpin", canvas);
			c.ButtonStopSpin = Button("ButtonStopSpin", canvas).Off();
			c.ButtonFreeSpin = Button("ButtonFreeSpin", canvas).Off();
			// The auto-spin control is a Toggle, but the controller receives only its GameObject.
			c.ButtonAutoSpin = Add<Toggle>("ButtonAutoSpin", canvas).gameObject;
			// These three stake buttons are kept in no field; the ValueMod tag is their only link
			// to the rest of the scene.
			foreach (var name in new[] { "AddLine", "AddBet", "MaxBet" })
				Button(name, canvas).Tagged("ValueMod");
			// A second audio source for the spin sound, apart from the one added to the
			// controller's own object.
			c.SourceSpin = Obj("SourceSpin").AddComponent<AudioSource>();
			c.AddLineClip = Asset<AudioClip>("AddLine");
			c.RemoveLineClip = Asset<AudioClip>("RemoveLine");
			c.AddBetClip = Asset<AudioClip>("AddBet");
			c.RemoveBetClip = Asset<AudioClip>("RemoveBet");
			c.WinClip = Asset<AudioClip>("Win");
			c.WinFreeSpinClip = Asset<AudioClip>("WinFreeSpin");

			// The effect shares the controller's balance and win texts, so both scripts write to
			// the same labels.
			var effect = Obj("EffectController").AddComponent<SlotMachineEffect>();
			effect.GroupWin = Ui("GroupWin", effect.gameObject).Off();
			effect.AnimationWinText = Add<TextMeshProUGUI>("AnimationWinText", effect.GroupWin);
			effect.GroupFreeSpin = Ui("GroupFreeSpin", effect.gameObject).Off();
			effect.GroupFreeSpin.AddComponent<Animator>();
			effect.GroupAutoSpin = Ui("GroupAutoSpin", effect.gameObject);
			// GroupAutoSpin stays active, but its Animator starts disabled.
			effect.GroupAutoSpin.AddComponent<Animator>().enabled = false;
			effect.TextBalance = c.TextBalance;
			effect.TextTotalWin = c.TextWin;
			c.EffectController = effect.gameObject;

			// The pay table gets the same line manager, so the guide shows exactly the lines the
			// game uses.
			c.PayTable = PayTable(canvas, lines);
			c.ReelHolder = Ui("ReelHolder", canvas);
			c.ReelPrefab = Reel(reel);
			// Cast back from dynamic to the caller's type.
			return (T)c;
		}

		/// <summary>The pay lines of paylines.txt (the server stand-in's, copied beside the binaries), numbered 1..30, the first half on the left.</summary>
		static SlotMachineLineManager Lines(GameObject canvas)
		{
			var go = Ui("LineManager", canvas);
			var manager = go.AddComponent<SlotMachineLineManager>();
			var pay = go.AddComponent<SlotMachinePayLineController>();
			// The pay-line template carries a LineRenderer.
			pay.PayLine = Prefab("PayLine", typeof(LineRenderer));
			pay.Holder = Prefab("Holder");
			pay.Size = new Vector2(100, 100);
			pay.SideOffSetX = 60;
			// Each non-blank line, trimmed, is one pay line; File.ReadAllLines throws if
			// paylines.txt is missing beside the binaries.
			var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "paylines.txt")).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
			for (int i = 0; i < rows.Length; i++)
			{
				var number = Add<TextMeshProUGUI>((i + 1).ToString(), go);
				number.gameObject.At(i < rows.Length / 2 ? -300 : 300, 140 - i % (rows.Length / 2) * 20);
				number.gameObject.AddComponent<LineNumbering>().Number = number;
				manager.SlotLine.Add(new SlotMachineLineManager.SlotMachineLine { GameObjectNumber = number.gameObject, ColourLine = new Color(1, (float)i / rows.Length, 0), PositionLine = rows[i] });
			}
			return manager;
		}

		/// <summary>Two pages: the symbols, then the guide of the lines (its list back at the top each time it opens).</summary>
		static GameObject PayTable(GameObject canvas, SlotMachineLineManager lines)
		{
			// The guide controller is the table's own component, and the table's object is what
			// gets returned.
			var table = Add<SlotMachineGuideController>("PayTable", canvas);
			table.ButtonNext = Button("ButtonNext", table.gameObject);
			table.ButtonPrevious = Button("ButtonPrevious", table.gameObject);
			var symbols = Ui("Page1", table.gameObject).Off();
			Add<Image>("Symbols", symbols);
			var guidePage = Ui("Page2", table.gameObject).Off();
			var guide = Ui("LineGuide", guidePage);
			guide.AddComponent<ResetPosition>();
			var g = guide.AddComponent<GuidePayLineController>();
			g.LineManager = lines;
			// The display's parts are filled in on the template, so every copy
			// GuidePayLineController makes carries them.
			g.PayLinePrefab = Prefab("GuidePayLine", typeof(RectTransform), typeof(GuidePayLineDisplay));
			var display = g.PayLinePrefab.GetComponent<GuidePayLineDisplay>();
			display.TextLine = Text("TextLine", g.PayLinePrefab);
			display.Grid = Ui("Grid", g.PayLinePrefab);
			// One Image per cell, named 1 to 15.
			for (int cell = 1; cell <= 15; cell++)
				Add<Image>(cell.ToString(), display.Grid);
			// Page 0 is the symbols and page 1 is the line guide.
			table.Page = new[] { symbols, guidePage };
			return table.gameObject;
		}

		/// <summary>A reel: five icons of 100 under IconHolder, from 200 below to 200 above its middle, the visible rows 1..3.</summary>
		static GameObject Reel(Type type)
		{
			var reel = Prefab("Reel", typeof(RectTransform), type);
			var holder = Ui("IconHolder", reel);
			((dynamic)reel.GetComponent(type)).IconHolder = holder;
			for (int i = 0; i < 5; i++)
			{
				// SlotMachineReelControllerv2 reads these children in order and later puts icon i
				// at (-2 + i) times its height, the same layout. With five icons of 100 it wraps
				// them at plus or minus 300 over a span of 500.
				var icon = Ui("Icon" + i, holder).At(0, (i - 2) * 100);
				icon.AddComponent<RawImage>();
				var ic = icon.AddComponent<SlotMachineIconController>();
				ic.MainSprite = Add<RawImage>("MainSprite", icon);
				ic.BackgroundASP = Add<RawImage>("BackgroundASP", icon);
				// Ten frames a second over four frames.
				ic.FPS = 10;
				ic.TotalFrame = 4;
			}
			return reel;
		}
	}
}
