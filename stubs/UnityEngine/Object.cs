// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform), which
// can't be had here. It holds the scene the player builds; Engine runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		public virtual string name { get; set; }

		/// <summary>
		/// The rotation argument is ignored here, and the copy always starts unrotated.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			return Engine.Copy ((GameObject)original, position);
		}

		//Takes the object and its children out of the scene at the end of the frame
		public static void Destroy (Object obj) {
			Engine.Destroy ((GameObject)obj);
		}
	}

	public enum SendMessageOptions { RequireReceiver }

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string name, params Type[] types) {
			this.name = name;
			Attach (types.Contains (typeof(RectTransform)) ? new RectTransform () : new Transform ());
			foreach (Type type in types.Where (t => t != typeof(RectTransform))) {
				AddComponent (type);
			}
			Engine.scene.Add (this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// This only sets the flag, unlike Unity, which runs Awake and OnEnable on activation and
		/// OnDisable on deactivation.
		/// </summary>
		public void SetActive (bool value) {
			activeSelf = value;
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof(T));
		}

		public Component AddComponent (Type type) {
			Component component = Attach ((Component)Activator.CreateInstance (type));
			if (activeInHierarchy) {
				Engine.Call (component, "Awake");
			}
			return component;
		}

		internal Component Attach (Component component) {
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public void SendMessage (string methodName, SendMessageOptions options) {
			SendMessage (methodName, null, options);
		}

		//Calls the method of that name on every component; none having it is an error
		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component component in components.ToArray ()) {
				received |= Engine.Call (component, methodName, value);
			}
			if (!received) {
				throw new MissingMethodException ("SendMessage " + methodName + " has no receiver on " + name);
			}
		}

		public static GameObject Find (string name) {
			return Engine.scene.FirstOrDefault (obj => obj.name == name && obj.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return Engine.scene.Where (obj => obj.tag == tag && obj.activeInHierarchy).ToArray ();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool started;
	}

	public class HeaderAttribute : Attribute {
		public HeaderAttribute (string header) {
		}
	}

	public class HideInInspector : Attribute {
	}

	/// <summary>
	/// Position is the world position, the parent's plus localPosition; parents are never rotated
	/// or scaled.
	/// </summary>
	public class Transform : Component, IEnumerable {
		private Transform parentTransform;
		private readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Vector3 eulerAngles;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			set { SetParent (value); }
		}

		//Keeps the world position
		public void SetParent (Transform newParent) {
			Vector3 world = position;
			if (parentTransform != null) {
				parentTransform.children.Remove (this);
			}
			parentTransform = newParent;
			if (newParent != null) {
				newParent.children.Add (this);
			}
			position = world;
		}

		public Transform FindChild (string childName) {
			return children.Find (child => child.name == childName);
		}

		public IEnumerator GetEnumerator () {
			return children.ToArray ().GetEnumerator ();
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}
}
