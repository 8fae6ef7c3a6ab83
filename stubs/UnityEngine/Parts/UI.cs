// Stand-in for UnityEngine.UI (Graphic, Image, Text, Selectable, Button, Toggle): values only; the host clicks buttons through onClick.Invoke().
using UnityEngine.Events;

namespace UnityEngine.UI {
	public class Graphic : Behaviour {
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
	}

	public class Text : Graphic {
		string mText = "";
		public string text { get { return mText; } set { mText = value ?? ""; } }
	}

	public class Selectable : Behaviour {
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {}

		ButtonClickedEvent mOnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return mOnClick; } set { mOnClick = value; } }

		// Listeners added by code are not copied by Instantiate: a copied button starts with an empty event.
		internal override void OnCopiedFrom(Component original) { mOnClick = new ButtonClickedEvent(); }
	}

	public class Toggle : Selectable {
		public bool isOn { get; set; }
	}
}
