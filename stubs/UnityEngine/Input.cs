// Stand-in for Unity's device state (Input, Screen, Application, Time), which can't be had here:
// plain static state that the player sets, as the phone would.
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode { Escape = 27 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public enum RuntimePlatform { Android }

	public struct Touch {
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		//Keys pressed and the wheel turned in this frame only
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();
		public static float scrollWheel;

		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static DeviceOrientation deviceOrientation { get; set; }
		public static Vector3 mousePosition { get; set; }

		public static Touch GetTouch (int index) {
			return touches[index];
		}

		//There is no mouse on the phone
		public static bool GetMouseButton (int button) {
			return false;
		}

		public static bool GetKeyDown (KeyCode key) {
			return keysDown.Contains (key);
		}

		public static float GetAxis (string axisName) {
			return axisName == "Mouse ScrollWheel" ? scrollWheel : 0;
		}

		internal static void EndFrame () {
			keysDown.Clear ();
			scrollWheel = 0;
		}
	}

	public static class Screen {
		private static ScreenOrientation screenOrientation = ScreenOrientation.Portrait;

		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;

		//Turning between portrait and landscape swaps width and height
		public static ScreenOrientation orientation {
			get { return screenOrientation; }
			set {
				bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
				if (landscape == height > width) {
					int oldWidth = width;
					width = height;
					height = oldWidth;
				}
				screenOrientation = value;
			}
		}
	}

	public static class Application {
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath { get; set; }
		public static bool isPlaying { get; set; } = true;

		public static void Quit () {
			if (isPlaying) {
				isPlaying = false;
				Engine.Broadcast ("OnApplicationQuit");
			}
		}
	}

	public static class Time {
		public static float deltaTime { get { return 0.02f; } }
	}
}
