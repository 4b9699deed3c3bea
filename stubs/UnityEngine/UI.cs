// Stand-in for the Unity engine's UI: components as the data the scripts read and write.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) Loop.Guard(() => a()); }
	}

}

namespace UnityEngine.EventSystems {
	public class UIBehaviour : MonoBehaviour { }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public class PointerEventData {
		public Vector2 delta;
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : UIBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Image : Graphic {
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Toggle : Selectable {
		/// <summary>
		/// Setting isOn here raises no event, whereas Unity's Toggle invokes onValueChanged.
		/// </summary>
		public bool isOn;
	}

	public class InputField : Selectable {
		public string text { get; set; } = "";
	}

	public class ScrollRect : UIBehaviour {
		/// <summary>
		/// A plain field here, whereas setting it in Unity scrolls the content.
		/// </summary>
		public float verticalNormalizedPosition = 1;
	}
}

namespace UnityEngine {
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class CanvasGroup : Component {
		public float alpha = 1;
	}
}
