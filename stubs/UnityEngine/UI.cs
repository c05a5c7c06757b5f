// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// graphics that keep their sprite, colour and text, buttons, toggles, input fields, scroll views
// and layout groups that place their children each frame. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	/// <summary>Listeners added at run time; a clone of an object gets a new, empty event.</summary>
	public abstract class UnityEventBase
	{
		public abstract void RemoveAllListeners ();
	}

	public class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) { _listeners.Add (call); }
		public void RemoveListener (UnityAction call) { _listeners.Remove (call); }
		public override void RemoveAllListeners () { _listeners.Clear (); }

		public void Invoke ()
		{
			foreach (UnityAction call in _listeners.ToArray ()) {
				call ();
			}
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>> ();

		public void AddListener (UnityAction<T0> call) { _listeners.Add (call); }
		public void RemoveListener (UnityAction<T0> call) { _listeners.Remove (call); }
		public override void RemoveAllListeners () { _listeners.Clear (); }

		public void Invoke (T0 arg0)
		{
			foreach (UnityAction<T0> call in _listeners.ToArray ()) {
				call (arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag (PointerEventData eventData);
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public class BaseEventData
	{
		public BaseEventData (EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData (EventSystem eventSystem) : base (eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	[RequireComponent (typeof (RectTransform))]
	public class UIBehaviour : MonoBehaviour
	{
		public bool IsActive () { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		[SerializeField] private Color _color = Color.white;

		public virtual Color color { get { return _color; } set { _color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite _sprite;

		public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] private string _text = string.Empty;

		public virtual string text { get { return _text; } set { _text = value; } }
	}

	public class Selectable : UIBehaviour
	{
		private static Selectable _selected;

		public bool interactable = true;

		internal static void ClearSelection () { _selected = null; }

		/// <summary>
		/// Only the interactable field counts in this stub; Unity's Selectable also returns false
		/// while an enclosing CanvasGroup disallows interaction.
		/// </summary>
		public bool IsInteractable () { return interactable; }

		public virtual void Select () { _selected = this; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent ();

		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

		/// <summary>A tap on the button: nothing happens unless it is active, enabled and interactable.</summary>
		public virtual void OnPointerClick (PointerEventData eventData)
		{
			// This stub ignores eventData, so any pointer button clicks; Unity's Button returns
			// first unless the left button was used.
			if (IsActive () && IsInteractable ()) {
				_onClick.Invoke ();
			}
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool _isOn;

		public ToggleEvent onValueChanged = new ToggleEvent ();

		public bool isOn
		{
			get { return _isOn; }
			set {
				if (_isOn != value) {
					_isOn = value;
					onValueChanged.Invoke (value);
				}
			}
		}

		public void OnPointerClick (PointerEventData eventData)
		{
			// As with Button, this stub ignores which pointer button was used, which Unity checks,
			// and it has no toggle group.
			if (IsActive () && IsInteractable ()) {
				isOn = !isOn;
			}
		}
	}

	public class InputField : Selectable
	{
		private static InputField _focused;

		[SerializeField] private string _text = string.Empty;

		public string text { get { return _text; } set { _text = value ?? string.Empty; } }
		public bool isFocused { get { return _focused == this && IsActive (); } }

		public void ActivateInputField () { _focused = this; }
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] private float _value;

		public ScrollEvent onValueChanged = new ScrollEvent ();

		public float value
		{
			get { return _value; }
			set {
				float v = Mathf.Clamp01 (value);
				if (v != _value) {
					_value = v;
					onValueChanged.Invoke (v);
				}
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;
		public Scrollbar verticalScrollbar;
		public Scrollbar horizontalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent ();

		public Vector2 velocity { get; set; }

		public void StopMovement () { velocity = Vector2.zero; }

		/// <summary>0 at the bottom of the content, 1 at its top, as Unity counts it.</summary>
		public float verticalNormalizedPosition
		{
			get {
				float range = content == null ? 0 : content.rect.height - ((RectTransform)transform).rect.height;
				return range <= 0 ? 1f : 1f - Mathf.Clamp01 (content.anchoredPosition.y / range);
			}
		}

		/// <summary>
		/// A finger dragging the view (host API): the begin-drag handlers of this object, the content
		/// moved by the drag, then the value-changed handlers of the view and of its scrollbar.
		/// Ignored while the view is inactive or disabled, as Unity ignores the drag.
		/// </summary>
		public void Drag (Vector2 delta)
		{
			if (!IsActive () || content == null) {
				return;
			}
			foreach (IBeginDragHandler handler in gameObject.GetComponents<IBeginDragHandler> ()) {
				handler.OnBeginDrag (new PointerEventData (EventSystem.current) { delta = delta });
			}
			content.anchoredPosition += new Vector2 (horizontal ? delta.x : 0, vertical ? delta.y : 0);
			onValueChanged.Invoke (new Vector2 (0, verticalNormalizedPosition));
			if (verticalScrollbar != null) {
				verticalScrollbar.value = verticalNormalizedPosition;
			}
		}
	}

	/// <summary>Places the active children of its object each frame (the children keep their sizes).</summary>
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] private RectOffset _padding = new RectOffset ();

		public RectOffset padding { get { return _padding; } set { _padding = value; } }

		internal static void LayoutAll ()
		{
			foreach (LayoutGroup g in Object.FindObjectsOfType<LayoutGroup> ().Where (x => x.enabled)) {
				RectTransform[] children = g.transform.children.OfType<RectTransform> ().Where (c => c.gameObject.activeSelf && !c.destroyed).ToArray ();
				for (int i = 0; i < children.Length; i++) {
					RectTransform c = children[i];
					c.anchorMin = c.anchorMax = new Vector2 (0, 1);
					c.anchoredPosition = g.Place (i, c) + Vector2.Scale (c.sizeDelta, new Vector2 (c.pivot.x, c.pivot.y - 1));
				}
			}
		}

		/// <summary>The top-left corner of child i, from the top-left corner of this rect.</summary>
		internal abstract Vector2 Place (int index, RectTransform child);
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;

		protected Vector2 Stack (int index, bool horizontal)
		{
			float along = horizontal ? padding.left : padding.top;
			for (int i = 0; i < index; i++) {
				RectTransform previous = transform.children.OfType<RectTransform> ().Where (c => c.gameObject.activeSelf && !c.destroyed).ElementAt (i);
				along += (horizontal ? previous.sizeDelta.x : previous.sizeDelta.y) + spacing;
			}
			return horizontal ? new Vector2 (along, -padding.top) : new Vector2 (padding.left, -along);
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		internal override Vector2 Place (int index, RectTransform child) { return Stack (index, true); }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		internal override Vector2 Place (int index, RectTransform child) { return Stack (index, false); }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2 (100, 100);
		public Vector2 spacing = Vector2.zero;
		public int constraintCount = 2;

		internal override Vector2 Place (int index, RectTransform child)
		{
			child.sizeDelta = cellSize;
			// Here the column count is always constraintCount; in Unity that holds only when the
			// grid is constrained to a fixed column count, and by default it fits as many columns
			// as its rect allows.
			int column = index % constraintCount, row = index / constraintCount;
			return new Vector2 (padding.left + column * (cellSize.x + spacing.x), -padding.top - row * (cellSize.y + spacing.y));
		}
	}
}
