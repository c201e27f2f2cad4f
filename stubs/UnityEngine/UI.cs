// Stand-in for Unity's UI, event system, TextMesh Pro and scene management: components that keep their values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	/// <summary>
	/// Dispatches no events in this stub, unlike Unity's, which sends pointer and drag events to
	/// the handler interfaces below.
	/// </summary>
	public class EventSystem : UIBehaviour { }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
		public int fontSize = 14;
		/// <summary>An estimate: half the font size a character.</summary>
		public float preferredWidth { get { return (text ?? "").Length * fontSize * 0.5f; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
	}

	/// <summary>
	/// Has no onClick event in this stub, unlike Unity's Button.
	/// </summary>
	public class Button : Selectable { }

	public class Toggle : Selectable
	{
		public class ToggleEvent
		{
			Action<bool> calls;
			public void AddListener(Action<bool> call) { calls += call; }
			public void Invoke(bool value) { calls?.Invoke(value); }
		}

		bool on;
		ToggleGroup inGroup;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return inGroup; }
			// Only adds this toggle to the new group's list; Unity's setter also takes it out of
			// its old group.
			set { inGroup = value; value.toggles.Add(this); }
		}

		/// <summary>A change fires onValueChanged; turning on first turns the group's others off.</summary>
		public bool isOn
		{
			get { return on; }
			set
			{
				if (on == value) return;
				on = value;
				if (on && inGroup != null)
					foreach (var t in inGroup.toggles)
						if (t != this) t.isOn = false;
				onValueChanged.Invoke(on);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	public class InputField : Selectable
	{
		string value = "";
		public Text textComponent;
		public string text
		{
			get { return value; }
			set { this.value = value ?? ""; if (textComponent != null) textComponent.text = this.value; }
		}
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text = "";
		public float fontSize = 36;
		/// <summary>An estimate: lines of text at the object's width, 1.2 times the font size each.</summary>
		public float preferredHeight
		{
			get
			{
				float perLine = Math.Max(1, rectTransform.sizeDelta.x / (fontSize * 0.5f));
				return (float)Math.Ceiling(Math.Max(1, (text ?? "").Length) / perLine) * fontSize * 1.2f;
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Scenes load through Application.LoadLevelAsync; the namespace is only imported.</summary>
	public static class SceneManager { }
}
