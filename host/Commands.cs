// The host's typed commands: call, set, key, wait, show and load.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class Commands
	{
		/// <summary>
		/// Matches "x,y" with an optional minus on each part. "1.2.3,4" also matches, and
		/// float.Parse then rejects it as a bad argument.
		/// </summary>
		static readonly Regex Point = new Regex(@"^-?[\d.]+,-?[\d.]+$");

		public static void Run(string line)
		{
			var words = Split(line);
			if (words.Count == 0) return;
			// ArgumentOutOfRangeException derives from ArgumentException, so its handler must stay
			// before the general one. A short line such as "call Foo" ends up there.
			try
			{
				switch (words[0])
				{
					case "call": Call(words[1], words[2], words.Skip(3).ToList()); break;
					case "set": Set(words[1], words.Count > 2 ? words[2] : ""); break;
					// Key names are matched against KeyCode without regard to case, so "space"
					// works.
					case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
					// Invariant culture, so "0.5" parses the same on every machine locale.
					case "wait": Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
					case "show": Engine.Output(Show()); break;
					case "load": Engine.Load(words[1]); Engine.Step(); break;
					default: Engine.Output("unknown command: " + words[0]); break;
				}
			}
			catch (ArgumentOutOfRangeException) { Engine.Output("missing argument: " + line); }
			catch (Exception e) when (e is FormatException || e is ArgumentException) { Engine.Output("bad argument: " + line); }
		}

		/// <summary>The scene's name, then each active text as OBJECT: text.</summary>
		public static string Show()
		{
			var sb = new StringBuilder("scene: " + Engine.CurrentScene);
			foreach (var go in Engine.Objects())
			{
				var text = go.GetComponent<Text>();
				var tmp = go.GetComponent<TextMeshProUGUI>();
				// Newlines are escaped so that each text stays on one output line.
				if (text != null && text.enabled) sb.Append("\n" + go.name + ": " + text.text.Replace("\n", "\\n"));
				if (tmp != null && tmp.enabled) sb.Append("\n" + go.name + ": " + tmp.text.Replace("\n", "\\n"));
			}
			return sb.ToString();
		}

		static void Set(string name, string value)
		{
			var go = Find(name);
			if (go == null) return;
			var input = go.GetComponent<InputField>();
			var toggle = go.GetComponent<Toggle>();
			// An InputField takes precedence over a Toggle. A "set" with no value passes "", which
			// bool.Parse rejects as a bad argument.
			if (input != null) input.text = value;
			else if (toggle != null) toggle.isOn = bool.Parse(value);
			else Engine.Output(name + " is neither an InputField nor a Toggle");
		}

		/// <summary>What a tap or a UI event does. A trailing "x,y" after the method's arguments puts the mouse there first.</summary>
		static void Call(string name, string method, List<string> args)
		{
			var go = Find(name);
			if (go == null) return;
			// The mouse moves before any method is looked up, so it moves even when no method
			// matches.
			if (args.Count > 0 && Point.IsMatch(args[args.Count - 1]))
			{
				var p = ParsePoint(args[args.Count - 1]);
				Input.mousePosition = new Vector3(p.x, p.y, 0);
			}
			foreach (var c in go.GetComponents<MonoBehaviour>())
			{
				// A method matches if its parameter count equals the argument count, or is one
				// less when the last argument is a point. Only the first component that has a
				// match is called.
				var m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
					.FirstOrDefault(x => x.Name == method && (x.GetParameters().Length == args.Count || x.GetParameters().Length == args.Count - 1 && Point.IsMatch(args[args.Count - 1])));
				if (m == null) continue;
				var ps = m.GetParameters();
				// When the point is consumed, ps is one shorter and args[i] never reaches it.
				// Parse errors from Arg and exceptions from the method are both logged here, not
				// reported as bad arguments.
				try { m.Invoke(c, ps.Select((p, i) => Arg(args[i], p.ParameterType)).ToArray()); }
				catch (Exception e) { Engine.LogException(e); }
				return;
			}
			Engine.Output(name + " has no public method " + method + " with " + args.Count + " parameters");
		}

		static object Arg(string s, Type type)
		{
			if (type == typeof(string)) return s;
			if (type == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
			if (type == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
			if (type == typeof(bool)) return bool.Parse(s);
			if (type.IsEnum) return Enum.Parse(type, s, true);
			// Built with no EventSystem; only its position is set.
			if (type == typeof(PointerEventData)) return new PointerEventData(null) { position = ParsePoint(s) };
			// Any other type is read as an object name, and the result is either the GameObject or
			// its component of that type. An unknown name passes null.
			var go = Find(s);
			if (type == typeof(GameObject) || go == null) return go;
			return go.GetComponent(type);
		}

		static Vector2 ParsePoint(string s)
		{
			var xy = s.Split(',');
			return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}

		static GameObject Find(string name)
		{
			// GameObject.Find sees only active objects, which is why the message says "active".
			var go = GameObject.Find(name);
			if (go == null) Engine.Output("no active object " + name);
			return go;
		}

		static List<string> Split(string line)
		{
			var words = new List<string>();
			// A double-quoted span becomes one word without its quotes, and "" becomes an empty
			// word. A quote cannot appear inside a quoted span.
			foreach (Match m in Regex.Matches(line, "\"([^\"]*)\"|(\\S+)"))
				words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
			return words;
		}
	}
}
