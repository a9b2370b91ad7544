// Stand-in for the Unity engine's player loop, which can't be had here: the scene's objects,
// Instantiate's copy, deferred Destroy and one frame of Start, FixedUpdate and Update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> scene = new List<GameObject> ();
		private static readonly List<GameObject> destroying = new List<GameObject> ();

		//Empties the scene and the input
		public static void Reset () {
			scene.Clear ();
			destroying.Clear ();
			Input.touches = new Touch[0];
			Input.EndFrame ();
			Application.isPlaying = true;
		}

		public static IEnumerable<GameObject> Roots () {
			return scene.Where (obj => obj.transform.parent == null).ToArray ();
		}

		//Runs one frame of Time.deltaTime
		public static void Frame () {
			foreach (MonoBehaviour behaviour in Running ()) {
				Begin (behaviour);
			}
			foreach (string method in new[] { "FixedUpdate", "Update" }) {
				foreach (MonoBehaviour behaviour in Running ()) {
					if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
						Begin (behaviour);
						Call (behaviour, method);
					}
				}
			}
			foreach (GameObject obj in destroying.ToArray ()) {
				Remove (obj);
			}
			destroying.Clear ();
			Input.EndFrame ();
		}

		//Sends a message to every behaviour of the active objects
		public static void Broadcast (string method, params object[] args) {
			foreach (MonoBehaviour behaviour in Running ()) {
				Call (behaviour, method, args);
			}
		}

		private static MonoBehaviour[] Running () {
			return scene.Where (obj => obj.activeInHierarchy).SelectMany (obj => obj.components.OfType<MonoBehaviour> ())
				.Where (behaviour => behaviour.enabled).ToArray ();
		}

		private static void Begin (MonoBehaviour behaviour) {
			if (!behaviour.started) {
				behaviour.started = true;
				Call (behaviour, "Start");
			}
		}

		//Calls a method of any access by name, with as many of the arguments as it takes
		internal static bool Call (Component target, string method, params object[] args) {
			MethodInfo info = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info == null) {
				return false;
			}
			info.Invoke (target, BindingFlags.DoNotWrapExceptions, null, args.Take (info.GetParameters ().Length).ToArray (), null);
			return true;
		}

		internal static void Destroy (GameObject obj) {
			destroying.Add (obj);
		}

		private static void Remove (GameObject obj) {
			if (scene.Remove (obj)) {
				obj.transform.parent = null;
				foreach (Transform child in obj.transform) {
					Remove (child.gameObject);
				}
			}
		}

		//Copies the whole hierarchy to the scene root, then wakes every copied component
		internal static GameObject Copy (GameObject original, Vector3 position) {
			Dictionary<Object, Object> copies = new Dictionary<Object, Object> ();
			GameObject copy = Clone (original, copies);
			foreach (KeyValuePair<Object, Object> pair in copies.Where (pair => pair.Key is Component)) {
				CopyFields ((Component)pair.Key, (Component)pair.Value, copies);
			}
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			foreach (Component component in copies.Values.OfType<MonoBehaviour> ().ToArray ()) {
				if (component.gameObject.activeInHierarchy) {
					Call (component, "Awake");
				}
			}
			return copy;
		}

		private static GameObject Clone (GameObject original, Dictionary<Object, Object> copies) {
			GameObject copy = new GameObject (original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.tag = original.tag;
			copy.SetActive (original.activeSelf);
			copies[original] = copy;
			copies[original.transform] = copy.transform;
			foreach (Component component in original.components.Skip (1)) {
				copies[component] = copy.Attach ((Component)Activator.CreateInstance (component.GetType ()));
			}
			foreach (Transform child in original.transform) {
				Clone (child.gameObject, copies).transform.parent = copy.transform;
			}
			return copy;
		}

		//References into the copied hierarchy point at the copy; a copied event gets no listeners
		private static void CopyFields (Component from, Component to, Dictionary<Object, Object> copies) {
			for (Type type = from.GetType (); type != typeof(Component); type = type.BaseType) {
				foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = field.GetValue (from);
					if (value is Object && copies.ContainsKey ((Object)value)) {
						value = copies[(Object)value];
					} else if (value is UnityEvent) {
						value = new UnityEvent ();
					} else if (value is Array) {
						value = ((Array)value).Clone ();
					} else if (from is Transform && !field.FieldType.IsValueType) {
						continue;
					}
					field.SetValue (to, value);
				}
			}
		}
	}
}
