// The start: does the host's part that Unity does on the phone. It builds the scene and prefabs
// in code, runs frames of Time.deltaTime, turns each command into buttons, keys and touches, and
// prints the screen on show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Runs one session that reads its commands from standard input, so a script of commands can be
/// piped in.
/// </summary>
public static class Program {
	public static void Main (string[] args) {
		Player.Run (args, Console.In);
	}
}

public static class Player {
	// Inputs and outputs of each NodeType, in the enum's order
	private const string Pins = "21 21 21 11 21 21 21 11 10 01 01 01 01 01 01 01 40 21 01 22 22 32 42 52 42 61 34";
	private static readonly string[] PrefabFields = {
		"objAndGate", "objOrGate", "objNandGate", "objNotGate", "objNorGate", "objXorGate", "objXnorGate", "objBufferGate",
		"objLightbulb", "objHighConstant", "objLowConstant", "objButton", "obj05HerzClock",
		"obj1HerzClock", "obj2HerzClock", "obj5HerzClock", "objLCD", "objMemoryCell",
		"obj02HerzClock", "objNORSRLatch", "objNANDSRLatch", "objSRFlipFlop", "objDFlipFlop", "objJKFlipFlop", "objTFlipFlop", "obj4To1Multiplexer", "obj4To1Demultiplexer"
	};
	/// <summary>
	/// Each stage becomes a "&lt;stage&gt;Panel" under Canvas in this order. Panel() finds a panel
	/// by its index here, so Main.Panels must keep this order.
	/// </summary>
	private static readonly string[] Stages = {
		"Start", "NewCircuit", "LoadCircuit", "CircuitInfo", "RenameCircuit", "CopyCircuit", "DeleteCircuit",
		"Recovery", "Workspace", "AddComponent", "KeepCircuit", "Help", "About"
	};
	// Picker pages with their number of rows
	private static readonly string[] Pages = { "CategorySelect", "Inputs", "Outputs", "LogicGates", "Latches", "FlipFlops", "Miscellaneous", "Multiplexers", "Clocks" };
	/// <summary>
	/// This array runs parallel to Pages. Each page is given a height of rows × 100, so LogicGates
	/// with 8 rows gets a sizeDelta of (0, 800).
	/// </summary>
	private static readonly int[] PageRows = { 7, 4, 2, 8, 2, 4, 1, 2, 5 };

	/// <summary>
	/// This is the single Main component, on the camera. BuildScene fills its fields, and "press"
	/// calls its methods.
	/// </summary>
	private static Main main;
	/// <summary>
	/// This is kept only so that "show" can print the canvas scale factor.
	/// </summary>
	private static CanvasScaler canvasScaler;
	/// <summary>
	/// Maps each name field to the handler that "type" calls after setting the text. It is rebuilt
	/// by every BuildScene.
	/// </summary>
	private static readonly Dictionary<InputField, UnityAction> nameFields = new Dictionary<InputField, UnityAction> ();
	/// <summary>
	/// Holds the finger positions of the last touch frame, so the next frame can work out
	/// deltaPosition per finger index.
	/// </summary>
	private static Vector2[] fingers = new Vector2[0];

	//Runs a session: --data DIR, --screen WxH, then one command a line until quit or the end
	public static void Run (string[] args, TextReader commands) {
		string data = "data";
		int width = 1080;
		int height = 1920;
		// Arguments are read in pairs, and an unknown flag or a lone last flag is skipped. For
		// example, "--screen 1920x1080" gives width 1920 and height 1080.
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--data") {
				data = args[i + 1];
			} else if (args[i] == "--screen") {
				width = int.Parse (args[i + 1].Split ('x')[0]);
				height = int.Parse (args[i + 1].Split ('x')[1]);
			}
		}
		// The scene must be emptied before BuildScene, because every new GameObject adds itself to
		// Engine.scene.
		Engine.Reset ();
		// CreateDirectory also succeeds when the folder exists. Its full path becomes the data
		// path that the game saves under.
		Application.persistentDataPath = Directory.CreateDirectory (data).FullName;
		Screen.width = width;
		Screen.height = height;
		// The orientation is derived from the sides, so it always agrees with them. The stub's
		// orientation setter therefore swaps nothing here, except for a square screen, where the
		// swap changes nothing.
		Screen.orientation = width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		Input.deviceOrientation = width > height ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
		BuildScene ();
		// This first frame runs Start on every active behaviour before any command is read.
		Engine.Frame ();

		string line;
		// The loop ends when the input runs out or when something calls Application.Quit, which
		// clears isPlaying.
		while (Application.isPlaying && (line = commands.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			Do (line.Trim ());
			// After each command, two more frames of 0.02 s let its effects run through Update.
			// The loop stops early if the command quit.
			for (int i = 0; i < 2 && Application.isPlaying; i++) {
				Engine.Frame ();
			}
		}
		Application.Quit ();
	}

	private static void Do (string line) {
		// The first word is the command and the trimmed remainder is its argument. For example,
		// "drag A B" gives "drag" and "A B".
		string command = line.Split (' ')[0];
		string rest = line.Substring (command.Length).Trim ();
		switch (command) {
		case "press":
			// GetMethod without binding flags finds only public parameterless methods of Main.
			// DoNotWrapExceptions lets a handler's exception surface as itself rather than as a
			// TargetInvocationException.
			MethodInfo handler = typeof(Main).GetMethod (rest, Type.EmptyTypes);
			if (handler == null) {
				Console.WriteLine ("no button calls " + rest);
			} else {
				handler.Invoke (main, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
			break;
		case "type":
			// When no field is active, FirstOrDefault yields a default pair whose Key is null.
			KeyValuePair<InputField, UnityAction> field = nameFields.FirstOrDefault (pair => pair.Key.gameObject.activeInHierarchy);
			if (field.Key == null) {
				Console.WriteLine ("no name field on this panel");
			} else {
				// The text is set before the handler runs, so the handler sees the typed name.
				field.Key.text = rest;
				field.Value ();
			}
			break;
		case "item":
			// Find returns only active objects, so this works only while the LoadCircuit panel is
			// showing. Entries are matched on the exact text of their CircuitName child.
			GameObject list = GameObject.Find ("CircuitListContent");
			Transform item = list == null ? null : list.transform.Cast<Transform> ()
				.FirstOrDefault (entry => entry.FindChild ("CircuitName").GetComponent<Text> ().text == rest);
			if (item == null) {
				Console.WriteLine ("no circuit list entry " + rest);
			} else {
				item.GetComponent<Button> ().onClick.Invoke ();
			}
			break;
		case "tap":
		case "drag":
			// Each place goes through Where, and a bad place throws there. A tap is a zero-step
			// stroke at one point, while a drag runs 10 steps from the first place to the second.
			Vector2[] ends = rest.Split (' ').Select (Where).ToArray ();
			if (ends.Length != (command == "tap" ? 1 : 2)) {
				Console.WriteLine ("tap takes one place, drag two");
			} else {
				// For a tap, Take(1) and Skip(0) both yield the same single point.
				Stroke (ends.Length == 1 ? 0 : 10, ends.Take (1).ToArray (), ends.Skip (ends.Length - 1).ToArray ());
			}
			break;
		case "pinch":
			// The fingers start, or end, 200 pixels apart
			float spread = float.Parse (rest, CultureInfo.InvariantCulture);
			// The narrower end is always 200 pixels wide. With spread 100, start is 100, so the
			// fingers go from ±100 to ±150 (apart). With −100, start is 150, so they go from ±150
			// to ±100 (together).
			float start = Math.Max (200, 200 - spread) / 2;
			Vector2 centre = new Vector2 (Screen.width / 2f, Screen.height / 2f);
			Stroke (10, new[] { Offset (centre, -start), Offset (centre, start) }, new[] { Offset (centre, -start - spread / 2), Offset (centre, start + spread / 2) });
			break;
		case "scroll":
			// The wheel value lasts one frame. The frame here lets Update read it before
			// Input.EndFrame resets it to 0.
			Input.scrollWheel = float.Parse (rest, CultureInfo.InvariantCulture);
			Engine.Frame ();
			break;
		case "back":
			// Escape stays down for this one frame only and is cleared by EndFrame.
			Input.keysDown.Add (KeyCode.Escape);
			Engine.Frame ();
			break;
		case "rotate":
			// Only the device orientation changes here. Screen keeps its size until the game
			// itself sets Screen.orientation, and an unknown name makes Enum.Parse throw.
			Input.deviceOrientation = (DeviceOrientation)Enum.Parse (typeof(DeviceOrientation), rest);
			break;
		case "wait":
			// Frames run at 0.02 s each. The 0.001 margin absorbs float drift, so "wait 1" runs 50
			// frames, not 51; "wait 0.01" runs one frame and "wait 0" runs none.
			for (float time = 0; time < float.Parse (rest, CultureInfo.InvariantCulture) - 0.001f; time += Time.deltaTime) {
				Engine.Frame ();
			}
			break;
		case "pause":
			// The message reaches only enabled behaviours on active objects, and each receives the
			// argument true if its method takes one.
			Engine.Broadcast ("OnApplicationPause", true);
			break;
		case "show":
			Show ();
			break;
		case "quit":
			Application.Quit ();
			break;
		default:
			Console.WriteLine ("unknown command " + command);
			break;
		}
	}

	//X,Y in screen pixels, or an object's path turned into its screen point
	private static Vector2 Where (string where) {
		string[] xy = where.Split (',');
		// Exactly two comma parts means pixel coordinates. Anything else is a path whose first
		// name is found among the active objects and whose remaining names are followed child by
		// child.
		if (xy.Length == 2) {
			return new Vector2 (float.Parse (xy[0], CultureInfo.InvariantCulture), float.Parse (xy[1], CultureInfo.InvariantCulture));
		}
		string[] path = where.Split ('/');
		GameObject root = GameObject.Find (path[0]);
		Transform target = root == null ? null : root.transform;
		foreach (string name in path.Skip (1)) {
			target = target == null ? null : target.FindChild (name);
		}
		if (target == null) {
			throw new ArgumentException ("nothing at " + where);
		}
		// The camera's Vector3 result converts implicitly to Vector2, dropping z.
		return Camera.main.WorldToScreenPoint (target.position);
	}

	/// <summary>
	/// This moves a point horizontally only, so both pinch fingers stay on the screen's middle row.
	/// </summary>
	private static Vector2 Offset (Vector2 point, float x) {
		return new Vector2 (point.x + x, point.y);
	}

	//Fingers down, moved in steps, held still and lifted
	private static void Stroke (int steps, Vector2[] from, Vector2[] to) {
		Fingers (TouchPhase.Began, from);
		for (int step = 1; step <= steps; step++) {
			// Each Moved frame lies a fraction step/steps along the line. From (0,0) to (100,0) in
			// 10 steps gives x values of 10, 20, … 100, so the last step lands exactly on the end.
			// The from and to arrays must have equal lengths.
			Fingers (TouchPhase.Moved, from.Select ((start, i) => new Vector2 (start.x + (to[i].x - start.x) * step / steps, start.y + (to[i].y - start.y) * step / steps)).ToArray ());
		}
		// A tap has no Moved or Stationary frame: Began is followed directly by Ended at the same
		// point.
		if (steps > 0) {
			Fingers (TouchPhase.Stationary, to);
		}
		Fingers (TouchPhase.Ended, to);
		// Clearing the touches after Ended leaves later frames with no finger down.
		Input.touches = new Touch[0];
	}

	private static void Fingers (TouchPhase phase, Vector2[] at) {
		// Each call is one frame. A Began touch has zero delta, and every other phase measures
		// from the previous call's finger at the same index.
		Input.touches = at.Select ((position, i) => new Touch {
			position = position,
			deltaPosition = phase == TouchPhase.Began ? new Vector2 (0, 0) : position - fingers[i],
			phase = phase
		}).ToArray ();
		fingers = at;
		Engine.Frame ();
	}

	private static void Show () {
		Console.WriteLine ("screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation + ", canvas scale " + Number (canvasScaler.scaleFactor)
			+ ", camera size " + Number (Camera.main.orthographicSize));
		// Roots returns a snapshot, so printing cannot disturb the list being walked.
		foreach (GameObject root in Engine.Roots ()) {
			Show (root, root.name);
		}
	}

	private static void Show (GameObject obj, string path) {
		// An object that is inactive in the hierarchy is skipped together with all its children.
		if (!obj.activeInHierarchy) {
			return;
		}
		List<string> shown = new List<string> ();
		SpriteRenderer sprite = obj.GetComponent<SpriteRenderer> ();
		MeshRenderer mesh = obj.GetComponent<MeshRenderer> ();
		TextMesh textMesh = obj.GetComponent<TextMesh> ();
		Image image = obj.GetComponent<Image> ();
		Text text = obj.GetComponent<Text> ();
		InputField field = obj.GetComponent<InputField> ();
		if (sprite != null && sprite.enabled) shown.Add ("sprite " + Name (sprite.sprite));
		if (mesh != null && mesh.enabled) shown.Add ("material " + Name (mesh.material));
		// A TextMesh is listed whenever it is present, because no enabled flag is checked for it.
		if (textMesh != null) shown.Add ("text \"" + textMesh.text + "\"");
		if (image != null && image.enabled) shown.Add ("image " + Name (image.sprite));
		if (text != null && text.enabled) shown.Add ("text \"" + text.text + "\"");
		if (field != null && field.enabled) shown.Add ("field \"" + field.text + "\"");
		// A line is printed only for an object that draws something, but its children are walked
		// either way.
		if (shown.Count > 0) {
			Console.WriteLine (path + ": " + string.Join (", ", shown) + Place (obj.transform));
		}
		foreach (Transform child in obj.transform) {
			Show (child.gameObject, path + "/" + child.name);
		}
	}

	private static string Place (Transform transform) {
		RectTransform rect = transform as RectTransform;
		// For UI objects, only the non-zero layout values are printed.
		if (rect != null) {
			return Vector (" at ", rect.anchoredPosition) + Vector (" size ", rect.sizeDelta) + Vector (" offsets ", rect.offsetMin) + Vector (" to ", rect.offsetMax);
		}
		// For other objects, the world position is printed, plus scale when it is not exactly (1,
		// 1, 1) and rotation when z is non-zero.
		string place = " at " + Point (transform.position);
		if (transform.localScale != new Vector3 (1, 1, 1)) place += " scale " + Point (transform.localScale);
		if (transform.eulerAngles.z != 0) place += " rotation " + Number (transform.eulerAngles.z);
		return place;
	}

	private static string Vector (string label, Vector2 value) {
		return value.x == 0 && value.y == 0 ? string.Empty : label + Point (value);
	}

	private static string Point (Vector2 point) {
		// Passing a Vector3 here converts it to Vector2, so z is never printed.
		return "(" + Number (point.x) + ", " + Number (point.y) + ")";
	}

	private static string Number (float value) {
		// Up to two decimals are printed with a dot, so 6 prints as "6" and 1.2345 as "1.23".
		return value.ToString ("0.##", CultureInfo.InvariantCulture);
	}

	private static string Name (UnityEngine.Object art) {
		return art == null ? "none" : art.name;
	}

	//The scene: camera with Main, background, connection marker, canvas and the prefabs
	private static void BuildScene () {
		// A rebuild creates new fields, so the old entries must go.
		nameFields.Clear ();
		GameObject cameraObject = new GameObject ("Main Camera", typeof(Camera));
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3 (0, 0, -10);
		cameraObject.GetComponent<Camera> ().orthographicSize = 6;
		// The camera is active, so AddComponent runs Main's Awake at once, before the fields below
		// are set. Start runs only at the first frame in Run, after the whole scene is built.
		main = cameraObject.AddComponent<Main> ();
		main.greenCheck = new Sprite ("greenCheck");
		main.redCross = new Sprite ("redCross");

		GameObject background = new GameObject ("imgBackground", typeof(SpriteRenderer));
		background.GetComponent<SpriteRenderer> ().sprite = new Sprite ("Background");
		background.transform.position = new Vector3 (0, 0, 1);
		background.transform.localScale = new Vector3 (4.8f, 1.2f, 1);

		GameObject marker = new GameObject ("ReadyConnection", typeof(SpriteRenderer));
		marker.GetComponent<SpriteRenderer> ().sprite = new Sprite ("ReadyConnection");
		// The marker exists from the start but draws nothing until enabled.
		marker.GetComponent<SpriteRenderer> ().enabled = false;
		main.ReadyConnectionScript = marker.AddComponent<ReadyConnection> ();

		GameObject canvas = new GameObject ("Canvas", typeof(RectTransform), typeof(CanvasScaler), typeof(UIScaler));
		canvasScaler = canvas.GetComponent<CanvasScaler> ();
		// Each panel is a UI object with an Image of its own name, created in Stages order.
		main.Panels = Stages.Select (stage => Ui (stage + "Panel", canvas.transform, stage + "Panel")).ToArray ();
		foreach (GameObject panel in main.Panels) {
			// Only StartPanel is active, so the session begins on the start screen.
			panel.SetActive (panel.name == "StartPanel");
		}
		main.newCircuitInputName = NameField (Panel ("NewCircuit"), "newCircuit", main.NewCircuitNameChange,
			out main.newCircuitOnlyLettersAndNumbers, out main.newCircuitUnique, out main.newCircuitNotEmpty);
		main.renameCircuitInputName = NameField (Panel ("RenameCircuit"), "renameCircuit", main.RenameCircuitNameChange,
			out main.renameCircuitOnlyLettersAndNumbers, out main.renameCircuitUnique, out main.renameCircuitNotEmpty);
		main.copyCircuitInputName = NameField (Panel ("CopyCircuit"), "copyCircuit", main.CopyCircuitNameChange,
			out main.copyCircuitOnlyLettersAndNumbers, out main.copyCircuitUnique, out main.copyCircuitNotEmpty);
		main.recoveryInputName = NameField (Panel ("Recovery"), "recovery", main.RecoveryNameChange,
			out main.recoveryOnlyLettersAndNumbers, out main.recoveryUnique, out main.recoveryNotEmpty);
		main.CircuitInfoName = Label ("CircuitInfoName", Panel ("CircuitInfo"));
		main.deleteCircuitNameText = Label ("deleteCircuitNameText", Panel ("DeleteCircuit"));
		main.keepCircuitNameText = Label ("keepCircuitNameText", Panel ("KeepCircuit"));
		// Command "item" searches this object's children for circuit entries.
		Ui ("CircuitListContent", Panel ("LoadCircuit"), "CircuitList");

		main.WorkspaceHeaderPortrait = Ui ("WorkspaceHeaderPortrait", Panel ("Workspace"), "WorkspaceHeaderPortrait");
		main.WorkspaceHeaderLandscape = Ui ("WorkspaceHeaderLandscape", Panel ("Workspace"), "WorkspaceHeaderLandscape");
		main.ButtonEditModePortrait = Ui ("ButtonEditModePortrait", main.WorkspaceHeaderPortrait.transform, "ButtonEditMode");
		main.ButtonDeleteModePortrait = Ui ("ButtonDeleteModePortrait", main.WorkspaceHeaderPortrait.transform, "ButtonDeleteMode");
		main.ButtonEditModeLandscape = Ui ("ButtonEditModeLandscape", main.WorkspaceHeaderLandscape.transform, "ButtonEditMode");
		main.ButtonDeleteModeLandscape = Ui ("ButtonDeleteModeLandscape", main.WorkspaceHeaderLandscape.transform, "ButtonDeleteMode");
		// At start, only the delete-mode buttons of the two headers are active.
		main.ButtonEditModePortrait.SetActive (false);
		main.ButtonEditModeLandscape.SetActive (false);
		GameObject banner = Ui ("SavedBanner", Panel ("Workspace"));
		main.CircuitHasBeenSaved = banner.AddComponent<SavedBanner> ();
		main.CircuitHasBeenSaved.Background = Ui ("Background", banner.transform, "BannerBackground").GetComponent<Image> ();
		main.CircuitHasBeenSaved.Banner = Ui ("Banner", banner.transform, "Banner").GetComponent<Image> ();
		main.CircuitHasBeenSaved.BannerText = Label ("BannerText", banner.transform);
		main.CircuitHasBeenSaved.BannerText.text = "Circuit has been saved";
		// The banner's three parts all begin hidden.
		main.CircuitHasBeenSaved.Background.enabled = false;
		main.CircuitHasBeenSaved.Banner.enabled = false;
		main.CircuitHasBeenSaved.BannerText.enabled = false;

		main.AddComponentHeaderPortrait = Ui ("AddComponentHeaderPortrait", Panel ("AddComponent"), "AddComponentHeaderPortrait");
		main.AddComponentHeaderPortraitText = Label ("AddComponentHeaderPortraitText", main.AddComponentHeaderPortrait.transform);
		main.AddComponentHeaderLandscape = Ui ("AddComponentHeaderLandscape", Panel ("AddComponent"), "AddComponentHeaderLandscape");
		// The cast holds because Ui always gives a RectTransform.
		main.AddComponentList = (RectTransform)Ui ("AddComponentList", Panel ("AddComponent"), "AddComponentList").transform;
		main.addComponentContent = (RectTransform)Ui ("AddComponentContent", main.AddComponentList).transform;
		main.AddComponentPages = Pages.Select (page => Ui (page, main.addComponentContent, page)).ToArray ();
		for (int i = 0; i < Pages.Length; i++) {
			((RectTransform)main.AddComponentPages[i].transform).sizeDelta = new Vector2 (0, PageRows[i] * 100);
			// Only CategorySelect, at index 0, starts visible.
			main.AddComponentPages[i].SetActive (i == 0);
		}
		// Prefabs come last because they write into fields of the main component set above.
		BuildPrefabs ();
	}

	//Prefabs sit under an inactive root, so they never wake, are never found and never run
	private static void BuildPrefabs () {
		Transform prefabs = new GameObject ("Prefabs").transform;
		// The root must be made inactive before anything is added under it. Otherwise AddComponent
		// would run Awake on the prefab parts.
		prefabs.gameObject.SetActive (false);

		GameObject item = Ui ("CircuitItem", prefabs, "CircuitItem");
		item.AddComponent<Button> ();
		CircuitItemData itemData = item.AddComponent<CircuitItemData> ();
		itemData.circuitIcon = new Sprite ("CircuitIcon");
		itemData.recoveryIcon = new Sprite ("RecoveryIcon");
		Label ("CircuitName", item.transform);
		Ui ("Icon", item.transform, "CircuitIcon").GetComponent<Image> ().sprite = itemData.circuitIcon;
		main.CircuitItem = item;

		// The wire prefab has three line children, all starting on the normal material.
		GameObject wire = Child ("Wire", prefabs, 0, 0);
		Wire wireScript = wire.AddComponent<Wire> ();
		wireScript.matWireActive = new Material ("WireActive");
		wireScript.matWireNormal = new Material ("WireNormal");
		for (int i = 0; i < 3; i++) {
			Child ("objLine" + i, wire.transform, 0, 0).AddComponent<MeshRenderer> ().material = wireScript.matWireNormal;
		}

		// Each entry is two digits, inputs then outputs, so "42" gives 4 inputs and 2 outputs.
		// Subtracting '0' turns each char into its count, which limits each count to 9.
		string[] pins = Pins.Split (' ');
		// Enum.GetValues gives the types in value order. Since (int)type indexes both Pins and
		// PrefabFields, the values must run 0 to 26 without gaps.
		foreach (NodeType type in Enum.GetValues (typeof(NodeType))) {
			int inputs = pins[(int)type][0] - '0';
			int outputs = pins[(int)type][1] - '0';
			GameObject node = Child (type.ToString (), prefabs, 0, 0);
			node.tag = "Node";
			// The collider is 2 units tall, or half a unit per pin on its busier side if that is
			// taller. For example, 6 inputs give 3 units and 4 inputs give 2.
			node.AddComponent<BoxCollider> ().size = new Vector3 (2, Math.Max (2, Math.Max (inputs, outputs) * 0.5f), 0);
			node.AddComponent<SpriteRenderer> ().sprite = new Sprite (type.ToString ());
			Node nodeScript = node.AddComponent<Node> ();
			nodeScript.Type = type;
			nodeScript.WirePrefab = wire;
			// Every public Sprite field of Node gets a Sprite named after that field.
			foreach (FieldInfo field in typeof(Node).GetFields ().Where (field => field.FieldType == typeof(Sprite))) {
				field.SetValue (nodeScript, new Sprite (field.Name));
			}
			for (int i = 0; i < inputs; i++) {
				// Pins sit 0.5 apart, centred on the node, with index 0 at the top: 4 inputs give
				// y values of 0.75, 0.25, −0.25 and −0.75. Inputs sit at x −1.3 and outputs at
				// +1.3.
				Pin ("objInput" + i, "Input", node.transform, -1.3f, ((inputs - 1) / 2f - i) * 0.5f);
			}
			for (int i = 0; i < outputs; i++) {
				Pin ("objOutput" + i, "Output", node.transform, 1.3f, ((outputs - 1) / 2f - i) * 0.5f);
			}
			if (type == NodeType.LCD) {
				Child ("objLCDText", node.transform, 0, 0).AddComponent<TextMesh> ();
			}
			if (type == NodeType.Lightbulb) {
				nodeScript.LightbulbGlow = Child ("objGlow", node.transform, 0, 0).AddComponent<SpriteRenderer> ();
				nodeScript.LightbulbGlow.sprite = new Sprite ("LightbulbGlow");
				nodeScript.LightbulbGlow.enabled = false;
			}
			// GetField without flags finds only public fields of Main.
			typeof(Main).GetField (PrefabFields[(int)type]).SetValue (main, node);
		}
	}

	private static void Pin (string name, string tag, Transform node, float x, float y) {
		GameObject pin = Child (name, node, x, y);
		pin.tag = tag;
		pin.AddComponent<SpriteRenderer> ().sprite = new Sprite ("connectInactiveSprite");
		pin.AddComponent<BoxCollider> ().size = new Vector3 (0.4f, 0.4f, 0);
	}

	/// <summary>
	/// SetParent keeps the child's world position, so localPosition must be set afterwards to place
	/// the child relative to its parent.
	/// </summary>
	private static GameObject Child (string name, Transform parent, float x, float y) {
		GameObject child = new GameObject (name);
		child.transform.SetParent (parent);
		child.transform.localPosition = new Vector3 (x, y, 0);
		return child;
	}

	private static Transform Panel (string stage) {
		// A name missing from Stages gives index −1, which fails as out of range.
		return main.Panels[Array.IndexOf (Stages, stage)].transform;
	}

	/// <summary>
	/// Every UI object gets a RectTransform, and an Image is added only when a sprite name is
	/// given.
	/// </summary>
	private static GameObject Ui (string name, Transform parent, string sprite = null) {
		GameObject obj = new GameObject (name, typeof(RectTransform));
		obj.transform.SetParent (parent);
		if (sprite != null) {
			obj.AddComponent<Image> ().sprite = new Sprite (sprite);
		}
		return obj;
	}

	private static Text Label (string name, Transform parent) {
		return Ui (name, parent).AddComponent<Text> ();
	}

	//A name field with its three marks; typing in it calls its handler
	private static InputField NameField (Transform panel, string prefix, UnityAction changed, out Image letters, out Image unique, out Image notEmpty) {
		InputField field = Ui (prefix + "InputName", panel).AddComponent<InputField> ();
		letters = Ui (prefix + "OnlyLettersAndNumbers", panel).AddComponent<Image> ();
		unique = Ui (prefix + "Unique", panel).AddComponent<Image> ();
		notEmpty = Ui (prefix + "NotEmpty", panel).AddComponent<Image> ();
		// Registering a field again replaces its handler.
		nameFields[field] = changed;
		return field;
	}
}
