// Stand-in for Unity's camera, renderers, art and physics, which can't be had here: nothing is
// drawn; each holds what the scripts set, and the raycast meets box colliders.
using System;
using System.Linq;

namespace UnityEngine {
	public class Sprite : Object {
		public Sprite (string name) {
			this.name = name;
		}
	}

	public class Material : Object {
		public Material (string name) {
			this.name = name;
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
	}

	public class MeshRenderer : Renderer {
	}

	public class TextMesh : Component {
		public string text = string.Empty;
	}

	/// <summary>
	/// An orthographic camera: orthographicSize is half the screen's height in world units.
	/// </summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5;

		public static Camera main {
			get { return GameObject.FindGameObjectsWithTag ("MainCamera").Select (obj => obj.GetComponent<Camera> ()).FirstOrDefault (); }
		}

		public Vector3 ScreenToWorldPoint (Vector3 point) {
			float scale = 2 * orthographicSize / Screen.height;
			Vector3 eye = transform.position;
			return new Vector3 (eye.x + (point.x - Screen.width / 2f) * scale, eye.y + (point.y - Screen.height / 2f) * scale, eye.z + point.z);
		}

		public Vector3 WorldToScreenPoint (Vector3 point) {
			float scale = Screen.height / (2 * orthographicSize);
			Vector3 eye = transform.position;
			return new Vector3 (Screen.width / 2f + (point.x - eye.x) * scale, Screen.height / 2f + (point.y - eye.y) * scale, point.z - eye.z);
		}
	}

	public class Collider : Component {
	}

	/// <summary>
	/// A box of size centred on its object's position.
	/// </summary>
	public class BoxCollider : Collider {
		public Vector3 size = new Vector3 (1, 1, 1);

		//Distance along the ray to where it enters the box, or -1 when it misses
		internal float Meet (Vector3 origin, Vector3 direction) {
			float near = 0;
			float far = float.MaxValue;
			for (int axis = 0; axis < 3; axis++) {
				float low = transform.position[axis] - size[axis] / 2;
				float high = transform.position[axis] + size[axis] / 2;
				if (direction[axis] == 0) {
					if (origin[axis] < low || origin[axis] > high) {
						return -1;
					}
					continue;
				}
				float first = (low - origin[axis]) / direction[axis];
				float second = (high - origin[axis]) / direction[axis];
				near = Math.Max (near, Math.Min (first, second));
				far = Math.Min (far, Math.Max (first, second));
			}
			return near <= far ? near : -1;
		}
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics {
		//The nearest box the ray meets within maxDistance; of equal ones, the newest
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit ();
			float nearest = maxDistance;
			Vector3 unit = direction.normalized;
			foreach (GameObject obj in Engine.scene.Where (obj => obj.activeInHierarchy)) {
				BoxCollider box = obj.GetComponent<BoxCollider> ();
				float distance = box == null ? -1 : box.Meet (origin, unit);
				if (distance >= 0 && distance <= nearest) {
					nearest = distance;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider != null;
		}
	}
}
