// Helpers for the scene builders: objects, UI parts and blank placeholder assets (no art or sound is drawn or played).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>Marks a static method of Scenes as the builder of the scene of its name.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class SceneAttribute : Attribute { }

	public static partial class Scenes
	{
		/// <summary>
		/// Every public static method marked [Scene] is stored under its own method name, so
		/// renaming a builder renames its scene. A marked method that takes parameters or returns a
		/// value makes CreateDelegate throw.
		/// </summary>
		public static void Register()
		{
			foreach (var m in typeof(Scenes).GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.IsDefined(typeof(SceneAttribute))))
				Engine.Scenes[m.Name] = (Action)Delegate.CreateDelegate(typeof(Action), m);
		}
	}

	public static class Build
	{
		public static GameObject Obj(string name, GameObject parent = null)
		{
			var go = new GameObject(name);
			// With worldPositionStays false the child keeps its local position, which starts at
			// zero under the parent.
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static GameObject Ui(string name, GameObject parent = null)
		{
			// Created with a RectTransform from the start, so UI components and sizeDelta work on
			// it.
			var go = new GameObject(name, typeof(RectTransform));
			if (parent != null) go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static T Add<T>(string name, GameObject parent = null) where T : Component
		{
			// UIBehaviour types such as Text, Image, Toggle and InputField get a RectTransform
			// object. Anything else, such as Rigidbody, gets a plain one.
			return (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(typeof(T)) ? Ui(name, parent) : Obj(name, parent)).AddComponent<T>();
		}

		public static Text Text(string name, GameObject parent, string text = "")
		{
			var t = Add<Text>(name, parent);
			t.text = text;
			return t;
		}

		public static GameObject Button(string name, GameObject parent)
		{
			var b = Ui(name, parent);
			b.AddComponent<Image>();
			b.AddComponent<Button>();
			return b;
		}

		/// <summary>An object that belongs to no scene; only its clones live.</summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			return Engine.Prefab(new GameObject(name, components));
		}

		public static T Asset<T>(string name) where T : UnityEngine.Object, new() { return new T { name = name }; }
		public static T[] Assets<T>(string prefix, int count) where T : UnityEngine.Object, new()
		{
			// Names run from prefix0 to prefix(count-1), so ("Chip", 5) gives Chip0 to Chip4. A
			// count of 0 gives an empty array.
			return Enumerable.Range(0, count).Select(i => Asset<T>(prefix + i)).ToArray();
		}

		public static GameObject At(this GameObject go, float x, float y, float z = 0)
		{
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static GameObject Off(this GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		public static GameObject Tagged(this GameObject go, string tag)
		{
			go.tag = tag;
			return go;
		}
	}
}
