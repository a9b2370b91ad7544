// Stand-in for Unity's UI and event types, which can't be had here: each holds what the scripts
// set; a button's onClick calls its listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction ();

	public class UnityEvent {
		private readonly List<UnityAction> listeners = new List<UnityAction> ();

		public void AddListener (UnityAction call) {
			listeners.Add (call);
		}

		public void Invoke () {
			foreach (UnityAction call in listeners.ToArray ()) {
				call ();
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Behaviour {
		public string text = string.Empty;
	}

	public class Image : Behaviour {
		public Sprite sprite;
	}

	public class InputField : Behaviour {
		public string text = string.Empty;
	}

	public class Button : Behaviour {
		public UnityEvent onClick = new UnityEvent ();
	}

	public class CanvasScaler : Behaviour {
		public float scaleFactor = 1;
	}
}
