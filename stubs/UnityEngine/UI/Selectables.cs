// Stand-in for the Unity engine: UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, InputField, Scrollbar, Slider, ScrollRect).
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		Graphic _targetGraphic;
		internal static Selectable selected;

		public bool interactable { get; set; } = true;
		// As the editor sets it up: the object's own Image, unless set.
		public Graphic targetGraphic { get => _targetGraphic ?? (_targetGraphic = GetComponent<Image>()); set => _targetGraphic = value; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public virtual void Select() => selected = this;
		internal bool Usable => interactable && isActiveAndEnabled;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		internal override bool HostTap()
		{
			if (!Usable) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		bool on;
		ToggleGroup _group;

		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

		public ToggleGroup group
		{
			get => _group;
			set
			{
				_group = value;
				if (value != null && on && isActiveAndEnabled) value.NotifyToggleOn(this);
			}
		}

		// In a group the last toggle on stays on; turning one on turns the others off.
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				// This stub's ToggleGroup has no allowSwitchOff, so turning off its only active
				// toggle always snaps it back on. Unity does that only while allowSwitchOff is
				// false, which is its default.
				if (_group != null && isActiveAndEnabled && (on || !_group.AnyTogglesOn()))
				{
					on = true;
					_group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(on);
			}
		}

		internal override bool HostTap()
		{
			if (!Usable) return false;
			isOn = !isOn;
			return true;
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		Toggle[] Members() => Object.FindObjectsOfType<Toggle>().Where(t => t.group == this).ToArray();

		internal bool AnyTogglesOn() => Members().Any(t => t.isOn);
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (var t in Members()) if (t != toggle) t.isOn = false;
		}
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }

		string _text = "";
		internal bool focused;

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public OnChangeEvent onValueChange { get => onValueChanged; set => onValueChanged = value; }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

		// Setting the text reports the change, as Unity's does.
		public string text
		{
			get => _text;
			set
			{
				value = value ?? "";
				if (_text == value) return;
				_text = value;
				onValueChanged.Invoke(value);
			}
		}

		public void ActivateInputField() => focused = true;

		internal override string HostText => text;
		internal override bool HostType(string value)
		{
			if (!Usable) return false;
			text = value;
			onEndEdit.Invoke(text);
			return true;
		}
	}

	public class Scrollbar : Selectable
	{
		float _value;

		public float value { get => _value; set => _value = Mathf.Clamp01(value); }
		public void GraphicUpdateComplete() { }
	}

	public class Slider : Selectable
	{
		float _value;
		RectTransform _fillRect;

		/// <summary>
		/// Unity's Slider clamps to minValue..maxValue and raises onValueChanged on a change. This
		/// stub clamps to 0..1 and raises no event, and its Scrollbar raises none either.
		/// </summary>
		public float value { get => _value; set => _value = Mathf.Clamp01(value); }
		// As Unity's default slider is built: Fill Area/Fill.
		public RectTransform fillRect
		{
			get => _fillRect ?? (_fillRect = transform.Find("Fill Area/Fill")?.GetComponent<RectTransform>());
			set => _fillRect = value;
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		RectTransform _content;

		// As Unity's default scroll view is built: Viewport/Content.
		public RectTransform content
		{
			get => _content ?? (_content = transform.Find("Viewport/Content")?.GetComponent<RectTransform>());
			set => _content = value;
		}
	}
}
