/*
 * Runs a circuit editor. It switches between named UI panels and turns mouse or single-touch input
 * in the workspace into connecting, disconnecting, deleting, dragging and button presses on Node
 * objects. It also handles pinch and scroll zoom and saves and loads circuits as tagged text
 * files. Every panel change goes through ChangePanel, which records menuStage; Update, FixedUpdate
 * and SaveRecovery all branch on that string, so workspace input only acts while the workspace is
 * shown. Circuit names are cached in circuits by UpdateCircuitList, and each name-entry panel
 * checks against that cache, so it has to be refreshed before those checks run.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour {


	//########################################
	//##             VARIABLE SECTION       ##
	//########################################

	public ReadyConnection ReadyConnectionScript;
	/// <summary>
	/// Prefab for one row of the saved-circuit list; LoadCircuitListUpdate creates one copy per
	/// name in circuits.
	/// </summary>
	public GameObject CircuitItem;
	public Text CircuitInfoName;
	/// <summary>
	/// The two sprites are swapped onto the rule indicators of each name-entry panel: the check
	/// when a rule passes, the cross when it fails.
	/// </summary>
	public Sprite greenCheck;
	public Sprite redCross;

	/// <summary>
	/// Name of the circuit picked in the load list. Open, rename, copy and delete all act on this
	/// file.
	/// </summary>
	string circuitPreview = string.Empty;
	/// <summary>
	/// Saved circuit names without folder or extension, filled by UpdateCircuitList. The accept and
	/// name-change handlers read it for the uniqueness check, so it is only as current as the last
	/// refresh.
	/// </summary>
	string[] circuits;
	
	/// <summary>
	/// Static, so other scripts can read whether taps delete instead of connect without holding a
	/// reference to this component.
	/// </summary>
	public static bool deleteMode = false;

	/// <summary>
	/// The connector (input or output) picked first while a connection is being made; it is read
	/// again when the second end is tapped.
	/// </summary>
	Transform trfConnect;
	/// <summary>
	/// Connection state: 0 means nothing is picked, 1 means an output is picked and waits for an
	/// input, and 2 means an input is picked and waits for an output. Only OutputSelectedEnabled
	/// changes it.
	/// </summary>
	int connectionSelected = 0;

	/// <summary>
	/// File name that Save writes to from the workspace. It is set by NewCircuitAccept, Load and
	/// RecoveryAccept.
	/// </summary>
	string openCircuitName = string.Empty;

	private RaycastHit raycastHit;
	/// <summary>
	/// The hit from the previous physics step. The button-press check uses it because on the
	/// release step cursorPos has not moved from the last touched point.
	/// </summary>
	private RaycastHit raycastHitLast;
	private bool raycastSuccess;

	[HideInInspector] bool cursorActive; // true if mouse button is held down / screen is touched
	/// <summary>
	/// The cursor state from the previous physics step. Comparing it with cursorActive tells the
	/// first step of a press and the step of a release apart from a hold.
	/// </summary>
	[HideInInspector] bool cursorLastActive;
	[HideInInspector] Vector2 cursorPos;
	/// <summary>
	/// The point where the current press began, used to tell taps (small total movement) from
	/// drags.
	/// </summary>
	[HideInInspector] Vector2 cursorStartPos;
	/// <summary>
	/// The cursor position one physics step earlier, used for the drag delta. It is set equal to
	/// cursorPos on the first step of a press, so a new press moves nothing.
	/// </summary>
	[HideInInspector] Vector2 cursorLastPos;

	[HideInInspector] bool nodeIsGrabbed;
	[HideInInspector] bool areaIsGrabbed;

	[HideInInspector] Transform nodeGrabbed;

	/// <summary>
	/// Orthographic camera size. Zoom keeps it within 4 to 60, and the default of 6 gives the
	/// background a scale of 4.8 by 1.2.
	/// </summary>
	float zoomLevel = 6.0f;

	/// <summary>
	/// Name of the visible panel, written only by ChangePanel.
	/// </summary>
	[HideInInspector] string menuStage = string.Empty;

	ScreenOrientation currentOrientation;

	/// <summary>
	/// Current page inside the add-component panel. AddComponentBack uses it to pick which page to
	/// return to.
	/// </summary>
	string addComponentPage = "CategorySelect";

	[Header("Component prefabs")]
	public GameObject objAndGate;
	public GameObject objOrGate;
	public GameObject objNandGate;
	public GameObject objNotGate;
	public GameObject objNorGate;
	public GameObject objXorGate;
	public GameObject objXnorGate;
	public GameObject objBufferGate;
	public GameObject objHighConstant;
	public GameObject objLowConstant;
	public GameObject objLightbulb;
	public GameObject objButton;
	public GameObject objLCD;
	public GameObject objMemoryCell;
	public GameObject obj02HerzClock;
	public GameObject obj05HerzClock;
	public GameObject obj1HerzClock;
	public GameObject obj2HerzClock;
	public GameObject obj5HerzClock;
	public GameObject objNORSRLatch;
	public GameObject objNANDSRLatch;
	public GameObject objSRFlipFlop;
	public GameObject objDFlipFlop;
	public GameObject objJKFlipFlop;
	public GameObject objTFlipFlop;
	public GameObject obj4To1Multiplexer;
	public GameObject obj4To1Demultiplexer;

	public InputField newCircuitInputName;
	public Image newCircuitOnlyLettersAndNumbers;
	public Image newCircuitUnique;
	public Image newCircuitNotEmpty;

	public InputField renameCircuitInputName;
	public Image renameCircuitOnlyLettersAndNumbers;
	public Image renameCircuitUnique;
	public Image renameCircuitNotEmpty;

	public InputField copyCircuitInputName;
	public Image copyCircuitOnlyLettersAndNumbers;
	public Image copyCircuitUnique;
	public Image copyCircuitNotEmpty;

	public InputField recoveryInputName;
	public Image recoveryOnlyLettersAndNumbers;
	public Image recoveryUnique;
	public Image recoveryNotEmpty;

	public GameObject WorkspaceHeaderPortrait;
	public GameObject WorkspaceHeaderLandscape;

	public GameObject ButtonEditModePortrait;
	public GameObject ButtonDeleteModePortrait;

	public GameObject ButtonEditModeLandscape;
	public GameObject ButtonDeleteModeLandscape;

	public RectTransform AddComponentList;
	public GameObject AddComponentHeaderPortrait;
	public GameObject AddComponentHeaderLandscape;
	public Text AddComponentHeaderPortraitText;
	public RectTransform addComponentContent;
	public GameObject[] AddComponentPages;

	public Text deleteCircuitNameText;
	public Text keepCircuitNameText;

	/// <summary>
	/// Shown after a workspace save completes.
	/// </summary>
	public SavedBanner CircuitHasBeenSaved;

	/// <summary>
	/// Each panel object's name is its stage name plus a five-character suffix that ChangePanel
	/// strips off.
	/// </summary>
	public GameObject[] Panels;

	/// <summary>
	/// A connection read from a file and held back until every node in that file has been created.
	/// The node that owns the input, the input slot, and the source node's name and output number
	/// are exactly the arguments Node.Connect takes.
	/// </summary>
	private struct PendingConnection
	{
		public Node ConnectNode;
		public int InputIdx;
		public int InputSourceOutput;
		public string InputSourceID;
	}

	//########################################
	//##             FUNCTION SECTION       ##
	//########################################

	private void ChangePanel(string newPanel) {
		// Activates only the panel whose trimmed name equals newPanel and hides every other one.
		// For example, an object named "StartPanel" becomes "Start" once its last five characters
		// are removed. If no name matches, every panel is hidden.
		for(int i = 0; i < Panels.Length; i++) {
			string panelName = Panels[i].name.Substring(0, Panels[i].name.Length - 5);
			Panels[i].SetActive(newPanel == panelName);
		}
		menuStage = newPanel;
	}

	/// <summary>
	/// Registers the publisher keys with the ad binding and caches ads ahead of time, so
	/// ButtonLoadCircuit can show one without waiting.
	/// </summary>
	private void Start() {
		AdBuddizBinding.SetAndroidPublisherKey("YOUR_ANDROID_PUBLISHER_KEY");
		AdBuddizBinding.SetIOSPublisherKey("TEST_PUBLISHER_KEY_IOS");
		AdBuddizBinding.CacheAds ();
	}

	private void Update() {
		// The Escape/back key acts like each panel's back button. On the start screen it quits.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			switch(menuStage) {
			case "Start":
				Application.Quit();
				break;

			case "NewCircuit":
				ChangePanel("Start");
				break;

			case "Workspace":
				// With a connection half made, the first back press only cancels the pick; a
				// second press leaves the workspace.
				if(connectionSelected != 0) {
					OutputSelectedEnabled(0);
				} else {
					WorkspaceBack();
				}
				break;
			
			case "AddComponent":
				AddComponentBack();
				break;
				
			case "CircuitInfo":
				UpdateCircuitList();
				ChangePanel("LoadCircuit");
				LoadCircuitListUpdate();
				break;
				
			case "LoadCircuit":
				ChangePanel("Start");
				break;
			
			case "RenameCircuit":
			case "CopyCircuit":
			case "DeleteCircuit":
				ChangePanel("CircuitInfo");
				break;
				
			case "Recovery":
				UpdateCircuitList();
				ChangePanel("LoadCircuit");
				LoadCircuitListUpdate();
				break;
			
			case "KeepCircuit":
				ChangePanel("Workspace");
				break;
				
			case "Help":
			case "About":
				ChangePanel("Start");
				break;

			default:
				ChangePanel("Start");
				break;
			}
		}

		// The workspace and component picker follow all four device orientations. Face-up,
		// face-down or unknown readings leave the screen as it is.
		if(menuStage == "Workspace" || menuStage == "AddComponent") {
			if(Input.deviceOrientation == DeviceOrientation.Portrait) { Screen.orientation = ScreenOrientation.Portrait; }
			if(Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) { Screen.orientation = ScreenOrientation.PortraitUpsideDown; }
			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft) { Screen.orientation = ScreenOrientation.LandscapeLeft; }
			if(Input.deviceOrientation == DeviceOrientation.LandscapeRight) { Screen.orientation = ScreenOrientation.LandscapeRight; }
		} else {
			if(Input.deviceOrientation == DeviceOrientation.Portrait) { Screen.orientation = ScreenOrientation.Portrait; }
			if(Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown) { Screen.orientation = ScreenOrientation.PortraitUpsideDown; }
			// Every other panel is portrait only, so a landscape screen left over from the
			// workspace is turned back to portrait.
			if(Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight) { Screen.orientation = ScreenOrientation.Portrait; }
		}

		// Comparing against the value from the previous frame makes the header layout switch once
		// per orientation change instead of every frame.
		if(currentOrientation != Screen.orientation) {
			ScreenOrientationChange();
		}
		currentOrientation = Screen.orientation;
	}

	/// <summary>
	/// Sets the connection state. Passing 0 also detaches the preview line from the picked
	/// connector, so cancelling leaves no dangling line.
	/// </summary>
	void OutputSelectedEnabled(int enabled) {
		// Detach if the action has been cancelled.
		if(enabled == 0) {
			ReadyConnectionScript.Detach();
		}
		connectionSelected = enabled;
	}

	/// <summary>
	/// Polls input once per physics step and then runs the workspace actions in a fixed order. The
	/// order matters because later blocks read the raycast and grab flags set by earlier ones.
	/// </summary>
	void FixedUpdate() {
		// Get input
		cursorLastActive = cursorActive;
		if(Application.platform == RuntimePlatform.Android) {
			// Only a single touch counts as the cursor. Two fingers release it, which ends any
			// drag and leaves them for the pinch zoom.
			if(Input.touchCount == 1) {
				if(Input.touches[0].phase != TouchPhase.Canceled && Input.touches[0].phase != TouchPhase.Ended) {
					cursorLastPos = cursorPos;
					cursorPos = Input.touches[0].position;
					// On the first step of a press, the start and last positions are both set to
					// the current point, so tap distance and drag delta begin at zero.
					if(!cursorActive) { cursorStartPos = cursorPos; }
					if(!cursorActive) { cursorLastPos = cursorPos; }
					cursorActive = true;
				}
			} else {
				cursorActive = false;
			}
		} else {
			if(Input.GetMouseButton(0)) {
				cursorLastPos = cursorPos;
				cursorPos = Input.mousePosition;
				if(!cursorActive) { cursorStartPos = cursorPos; }
				if(!cursorActive) { cursorLastPos = cursorPos; }
				cursorActive = true;
			} else {
				cursorActive = false;
			}
		}

		// Raycast
		if(menuStage == "Workspace") {
			// The cursor is turned into world x and y, with z set to 10, and used as the ray
			// direction from this object's position, up to 100 units. The raycast runs only while
			// the workspace is shown, so raycastHit keeps its last workspace value elsewhere.
			Vector3 worldSpace = Camera.main.ScreenToWorldPoint(cursorPos);
			Vector3 worldSpace2 = new Vector3(worldSpace.x, worldSpace.y, 10);
			raycastHitLast = raycastHit;
			raycastSuccess = Physics.Raycast(transform.position, worldSpace2, out raycastHit, 100);
		}

		// Select output
		if(	cursorActive &&
			menuStage == "Workspace" &&
			!deleteMode &&
			!nodeIsGrabbed &&
			!areaIsGrabbed &&
			!cursorLastActive &&
			raycastSuccess) {

			if(raycastHit.collider.transform.tag == "Output") {
				// Picking an output with nothing or another output already picked makes this
				// output the new first end.
				if(connectionSelected == 0 || connectionSelected == 1) {
					trfConnect = raycastHit.collider.transform;
					ReadyConnectionScript.Attach(trfConnect);
					OutputSelectedEnabled(1);
				} else if(connectionSelected == 2) {
					string strInputSrcID = raycastHit.collider.transform.parent.name;
					int intInputSrcOutput = int.Parse(raycastHit.collider.gameObject.name.Substring(9, 1));
					int intInputID = int.Parse(trfConnect.name.Substring(8, 1));
					trfConnect.parent.GetComponent<Node>().Connect(strInputSrcID, intInputSrcOutput, intInputID);
					OutputSelectedEnabled(0);
				}
			}
		}

		// Select input
		if(	cursorActive &&
			menuStage == "Workspace" &&
			!deleteMode &&
			!nodeIsGrabbed &&
			!areaIsGrabbed &&
			!cursorLastActive &&
			raycastSuccess) {

			// This runs on the same raycastHit as the output block. A collider's tag is either
			// Output or Input, so at most one of the two blocks acts in a step.
			if(raycastHit.collider.transform.tag == "Input") {
				if(connectionSelected == 0 || connectionSelected == 2) {
					trfConnect = raycastHit.collider.transform;
					ReadyConnectionScript.Attach(trfConnect);
					OutputSelectedEnabled(2);
				} else if(connectionSelected == 1) {
					// An output was picked first, so the input just tapped receives the
					// connection. Its node connects from the picked output's parent node and
					// output number.
					string strInputSrcID = trfConnect.parent.name;
					int intInputSrcOutput = int.Parse(trfConnect.transform.name.Substring(9, 1));
					int intInputID = int.Parse(raycastHit.transform.name.Substring(8, 1));
					raycastHit.collider.transform.parent.GetComponent<Node>().Connect(strInputSrcID, intInputSrcOutput, intInputID);
					OutputSelectedEnabled(0);
				}
			}
		}

		// Disconnect input
		if( cursorActive &&
			menuStage == "Workspace" &&
			deleteMode &&
			raycastSuccess) {

			if(raycastHit.collider.transform.tag == "Input") {
				string strObjName = raycastHit.collider.gameObject.name;
				raycastHit.collider.transform.parent.gameObject.GetComponent<Node>().DisconnectInput(int.Parse(strObjName.Substring(8, strObjName.Length - 8)));
			}
		}

		// Disconnect output
		if( cursorActive &&
			menuStage == "Workspace" &&
			deleteMode &&
			raycastSuccess) {

			if(raycastHit.collider.transform.tag == "Output") {
				// An output can feed many inputs, so every node is asked to drop any input fed by
				// this parent node's output.
				string strParentName = raycastHit.collider.transform.parent.name;
				int intObjectOutput = int.Parse(raycastHit.collider.gameObject.name.Substring(9, raycastHit.collider.gameObject.name.Length - 9));

				GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
				for(int i = 0; i < nodes.Length; i++) {
					nodes[i].GetComponent<Node>().DisconnectOutput(strParentName, intObjectOutput);
				}
			}
		}

		// ZOOM
		if(Input.touchCount == 2 && menuStage == "Workspace") {
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			
			// Each touch's previous position is its current position minus its movement delta,
			// which gives the finger distance before and after this step.
			Vector2 touchZeroLastPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOneLastPos = touchOne.position - touchOne.deltaPosition;

			float oldTouchDistance = (touchZeroLastPos - touchOneLastPos).magnitude;
			float touchDistance = (touchZero.position - touchOne.position).magnitude;

			float zoomDifference = oldTouchDistance - touchDistance;

			// Fingers spreading apart make zoomDifference negative and shrink the orthographic
			// size, which zooms in. The step grows with zoom: the factor is 1 at 4 and 2 at 60.
			// For example, at 32 with fingers moving 10 px further apart, the size changes by
			// -10*0.06*1.5 = -0.9, to 31.1.
			zoomLevel += zoomDifference*0.06f*(1 + (zoomLevel - 4) / 56);
			zoomLevel = Mathf.Max(4, zoomLevel);
			zoomLevel = Mathf.Min(60, zoomLevel);
			GetComponent<Camera>().orthographicSize = zoomLevel;
			// The background scales with zoom as 0.8*zoom by 0.2*zoom, so it stays in proportion
			// to the view. At zoom 60 it becomes 48 by 12.
			GameObject.Find("imgBackground").transform.localScale = new Vector3(4 / (5 / zoomLevel), 1 / (5 / zoomLevel), 1);
		}
		if(menuStage == "Workspace") {
			if(Input.GetAxis("Mouse ScrollWheel") < 0) {
				// Each scroll notch moves the size by half a unit times the same zoom factor. At
				// zoom 6 that is 0.5*(1+2/56), about 0.518.
				zoomLevel += 0.5f*(1 + (zoomLevel - 4) / 56);
			}
			if(Input.GetAxis("Mouse ScrollWheel") > 0) {
				zoomLevel -= 0.5f*(1 + (zoomLevel - 4) / 56);
			}
			zoomLevel = Mathf.Max(4, zoomLevel);
			zoomLevel = Mathf.Min(60, zoomLevel);
			GetComponent<Camera>().orthographicSize = zoomLevel;
			GameObject.Find("imgBackground").transform.localScale = new Vector3(4 / (5 / zoomLevel), 1 / (5 / zoomLevel), 1);
		}

		// DELETE
		if(cursorActive && raycastSuccess && deleteMode && raycastHit.collider.transform.tag == "Node" && Vector2.Distance(cursorPos, cursorStartPos) < Screen.height*0.01f) {
			GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
			for(int i = 0; i < nodes.Length; i++) {
				nodes[i].SendMessage("Delete", raycastHit.collider.gameObject.name, SendMessageOptions.RequireReceiver);
			}
		}

		// Button press
		if(!cursorActive && cursorActive != cursorLastActive && !deleteMode && Vector2.Distance(cursorPos, cursorStartPos) < Screen.height*0.045f) {
			try {
				if(raycastHitLast.collider.gameObject.GetComponent<Node>().Type == NodeType.Button) {
					raycastHitLast.collider.gameObject.SendMessage("ButtonClick", SendMessageOptions.RequireReceiver);
				}
			} catch {}
		}

		// MOVE EVERYTHING
		if(cursorActive && menuStage == "Workspace") {
			// The movement is measured in world units, so a dragged node follows the finger at any
			// zoom level.
			Vector3 cursorDelta = Camera.main.ScreenToWorldPoint(cursorPos) - Camera.main.ScreenToWorldPoint(cursorLastPos);

			if(raycastSuccess) {
				// A node is grabbed only when nothing else is grabbed. Once set, the grab flags
				// stay fixed until release, so a drag that starts on empty space keeps panning
				// even when it passes over a node.
				if(raycastHit.collider.transform.tag == "Node" && !nodeIsGrabbed && !areaIsGrabbed && !deleteMode) {
					nodeIsGrabbed = true;
					nodeGrabbed = raycastHit.collider.transform;
				}
			} else {
				if(!nodeIsGrabbed) {
					// Pressing on empty space pans by moving every node rather than the camera.
					// This also works in delete mode.
					areaIsGrabbed = true;
				}
			}
			if(areaIsGrabbed) {
				GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
				foreach(GameObject node in nodes) {
					node.transform.position = node.transform.position + cursorDelta;
				}
			} else if(nodeIsGrabbed && !deleteMode) {
				nodeGrabbed.position = nodeGrabbed.position + cursorDelta;
			}
			
		} else {
			// Releasing the cursor clears both grab flags so the next press can choose again.
			areaIsGrabbed = false;
			nodeIsGrabbed = false;
		}
	}

	void OnApplicationPause() {
		SaveRecovery();
	}

	void OnApplicationQuit() {
		SaveRecovery();
	}

	/// <summary>
	/// Writes the recovery file when the app is paused or quits, but only if nodes exist and a
	/// workspace-related panel is showing, so an empty or closed circuit does not overwrite an
	/// earlier recovery.
	/// </summary>
	void SaveRecovery() {
		if(IsEmpty()) { return; }
		switch(menuStage) {
		case "Workspace":
		case "AddComponent":
		case "AddComponentCategory":
		case "AddComponentSubCategory":
			Save("Recovery");
			break;
		}
	}
	
	/// <summary>
	/// Each node is sent Delete with its own name. Delete mode and any half-made connection are
	/// also reset so the next circuit starts clean.
	/// </summary>
	void ClearData() {
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
		for(int i = 0; i < nodes.Length; i++) {
			nodes[i].SendMessage("Delete", nodes[i].name, SendMessageOptions.RequireReceiver);
		}
		ToggleDeleteMode(false);
		OutputSelectedEnabled(0);
	}
	
	/// <summary>
	/// Writes one block per node, ending in [CREATENODE], then a final [END]. Node names are "Node"
	/// plus an index. Only the index is stored, with the four-character prefix removed. The false
	/// argument means an existing file of the same name is overwritten.
	/// </summary>
	void Save(string strCircuitName) {
		StreamWriter outputFile = new StreamWriter(getSaveFolder() + strCircuitName + ".cir", false);

		GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
		for(int i = 0; i < nodes.Length; i++) {
			outputFile.WriteLine("[NodeIndex]" + nodes[i].name.Substring(4, nodes[i].name.Length - 4));
			outputFile.WriteLine("[NodePositionX]" + nodes[i].transform.position.x);
			outputFile.WriteLine("[NodePositionY]" + nodes[i].transform.position.y);
			// The type is stored as the enum's integer, which Load casts back to a NodeType.
			outputFile.WriteLine("[NodeType]" + (int)nodes[i].GetComponent<Node>().Type);
			
			string nodeConnectionActive = string.Empty;
			string nodeConnectionNode = string.Empty;
			string nodeConnectionOutput = string.Empty;
			
			// Each input slot is written as an indexed pair of tags. For example, two inputs give
			// "[0]True[/0][1]False[/1]" for the active flags. An input with no source is stored as
			// node 0.
			for(int b = 0; b < nodes[i].GetComponent<Node>().InputActive.Length; b++) {
				nodeConnectionActive += "[" + b.ToString() + "]";
				nodeConnectionNode += "[" + b.ToString() + "]";
				nodeConnectionOutput += "[" + b.ToString() + "]";
				
				nodeConnectionActive += nodes[i].GetComponent<Node>().InputActive[b].ToString();
				if(nodes[i].GetComponent<Node>().InputSourceID[b] != null) {
					string tempNode = nodes[i].GetComponent<Node>().InputSourceID[b].ToString();
					nodeConnectionNode += tempNode.Substring(4, tempNode.Length - 4);
				} else {
					nodeConnectionNode += "0";
				}
				nodeConnectionOutput += nodes[i].GetComponent<Node>().InputSourceOutput[b].ToString();
				
				nodeConnectionActive += "[/" + b.ToString() + "]";
				nodeConnectionNode += "[/" + b.ToString() + "]";
				nodeConnectionOutput += "[/" + b.ToString() + "]";
			}
			outputFile.WriteLine("[NodeConnectionActive]" + nodeConnectionActive);
			outputFile.WriteLine("[NodeConnectionNode]" + nodeConnectionNode);
			outputFile.WriteLine("[NodeConnectionOutput]" + nodeConnectionOutput);		
			
			outputFile.WriteLine("[CREATENODE]");
		}
		
		outputFile.WriteLine("[END]");
		outputFile.Close();
	}

	/// <summary>
	/// Reads the format written by Save, keeping one node's values until its [CREATENODE] line,
	/// then creating that node. A missing file returns without changing openCircuitName or the
	/// scene.
	/// </summary>
	void Load(string strCircuitName) {		
		if(!File.Exists(getSaveFolder() + strCircuitName + ".cir")) {
			return;
		}
		
		openCircuitName = strCircuitName;
		
		StreamReader inputFile = new StreamReader(getSaveFolder() + strCircuitName + ".cir");
		string line;
		
		int temp_index = 0;
		float temp_positionX = 0;
		float temp_positionY = 0;
		int temp_type = 0;
		bool temp_deleted = false;
		// These arrays hold connection data for up to seven input slots per node.
		bool[] temp_connectionActive = new bool[7];
		int[] temp_connectionNode = new int[7];
		int[] temp_connectionOutput = new int[7];

		List<PendingConnection> pendingConnections = new List<PendingConnection>();
		
		while((line = inputFile.ReadLine()) != null) {
			// Tags are matched with Contains in this order, and the value is whatever follows the
			// tag's fixed length. For example, "[NodeIndex]12" gives Substring(11) = "12".
			if(line.Contains("[END]")) {
				break;
			
			} else if(line.Contains("[NodeIndex]")) {
				temp_index = int.Parse(line.Substring(11, line.Length - 11));

			} else if(line.Contains("[NodePositionX]")) {
				temp_positionX = float.Parse(line.Substring(15, line.Length - 15));

			} else if(line.Contains("[NodePositionY]")) {
				temp_positionY = float.Parse(line.Substring(15, line.Length - 15));

			} else if(line.Contains("[NodeType]")) {
				temp_type = int.Parse(line.Substring(10, line.Length - 10));

			} else if(line.Contains("[NodeDeleted]")) {
				temp_deleted = bool.Parse(line.Substring(13, line.Length - 13));

			} else if(line.Contains("[NodeConnectionActive]")) {
				// Reads "[i]value[/i]" for i = 0, 1, 2 and so on until a tag is missing. The +3
				// skips a three-character opening tag such as "[0]", and the value length runs up
				// to the matching "[/i]".
				for(int i = 0; ; i++) {
					if(!line.Contains("[" + i.ToString() + "]")) { break; }
					int tempIndexStart = line.IndexOf("[" + i.ToString() + "]") + 3;
					int tempIndexLength = line.IndexOf("[/" + i.ToString() + "]") - tempIndexStart;
					temp_connectionActive[i] = bool.Parse(line.Substring(tempIndexStart, tempIndexLength));
				}

			} else if(line.Contains("[NodeConnectionNode]")) {
				for(int i = 0; ; i++) {
					if(!line.Contains("[" + i.ToString() + "]")) { break; }
					int tempIndexStart = line.IndexOf("[" + i.ToString() + "]") + 3;
					int tempIndexLength = line.IndexOf("[/" + i.ToString() + "]") - tempIndexStart;
					temp_connectionNode[i] = int.Parse(line.Substring(tempIndexStart, tempIndexLength));
				}

			} else if(line.Contains("[NodeConnectionOutput]")) {
				for(int i = 0; ; i++) {
					if(!line.Contains("[" + i.ToString() + "]")) { break; }
					int tempIndexStart = line.IndexOf("[" + i.ToString() + "]") + 3;
					int tempIndexLength = line.IndexOf("[/" + i.ToString() + "]") - tempIndexStart;
					temp_connectionOutput[i] = int.Parse(line.Substring(tempIndexStart, tempIndexLength));
				}
				
			} else if(line.Contains("[CREATENODE]")) {
				// A node whose last [NodeDeleted] value was true is not created.
				if(temp_deleted) { continue; }
				GameObject temp_node = null;
				
				// Each saved type number is read back as its NodeType and matched to that prefab.
				switch((NodeType)temp_type) {
				case NodeType.AndGate:
					temp_node = (GameObject) Instantiate(objAndGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.OrGate:
					temp_node = (GameObject) Instantiate(objOrGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.NandGate:
					temp_node = (GameObject) Instantiate(objNandGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.NotGate:
					temp_node = (GameObject) Instantiate(objNotGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.NorGate:
					temp_node = (GameObject) Instantiate(objNorGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.XorGate:
					temp_node = (GameObject) Instantiate(objXorGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.XnorGate:
					temp_node = (GameObject) Instantiate(objXnorGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.BufferGate:
					temp_node = (GameObject) Instantiate(objBufferGate, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Lightbulb:
					temp_node = (GameObject) Instantiate(objLightbulb, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.HighConstant:
					temp_node = (GameObject) Instantiate(objHighConstant, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.LowConstant:
					temp_node = (GameObject) Instantiate(objLowConstant, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Button:
					temp_node = (GameObject) Instantiate(objButton, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Clock05Herz:
					temp_node = (GameObject) Instantiate(obj05HerzClock, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Clock1Herz:
					temp_node = (GameObject) Instantiate(obj1HerzClock, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Clock2Herz:
					temp_node = (GameObject) Instantiate(obj2HerzClock, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Clock5Herz:
					temp_node = (GameObject) Instantiate(obj5HerzClock, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.LCD:
					temp_node = (GameObject) Instantiate(objLCD, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.MemoryCell:
					temp_node = (GameObject) Instantiate(objMemoryCell, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Clock02Herz:
					temp_node = (GameObject) Instantiate(obj02HerzClock, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.NORSRLatch:
					temp_node = (GameObject) Instantiate(objNORSRLatch, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.NANDSRLatch:
					temp_node = (GameObject) Instantiate(objNANDSRLatch, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.SRFlipFlop:
					temp_node = (GameObject) Instantiate(objSRFlipFlop, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.DFlipFlop:
					temp_node = (GameObject) Instantiate(objDFlipFlop, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.JKFlipFlop:
					temp_node = (GameObject) Instantiate(objJKFlipFlop, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.TFlipFlop:
					temp_node = (GameObject) Instantiate(objTFlipFlop, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Multiplexer41:
					temp_node = (GameObject) Instantiate(obj4To1Multiplexer, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				case NodeType.Demultiplexer41:
					temp_node = (GameObject) Instantiate(obj4To1Demultiplexer, new Vector3(temp_positionX, temp_positionY, 0), new Quaternion(0,0,0,0));
					break;
				}
				
				// The saved index is turned back into the GameObject name, which other nodes'
				// connections refer to.
				temp_node.name = "Node" + temp_index;
				Node tempNodeScript = temp_node.GetComponent<Node>();
				
				for(int i = 0; i < tempNodeScript.InputActive.Length; i++) {
					if(temp_connectionActive[i]) {

						// Connections are only recorded here. They are applied after the whole
						// file is read, so a node can refer to a source that appears later in the
						// file.
						PendingConnection connection;
						connection.ConnectNode = tempNodeScript;
						connection.InputIdx = i;
						connection.InputSourceID = "Node" + temp_connectionNode[i].ToString();
						connection.InputSourceOutput = temp_connectionOutput[i];
						
						pendingConnections.Add(connection);
					}
				}
			}
		}
		
		inputFile.Close();
		
		// Each recorded connection is now applied through its node's Connect, with the source
		// name, source output and input slot, in file order.
		for(int i = 0; i < pendingConnections.Count; i++) {
			pendingConnections[i].ConnectNode.Connect(pendingConnections[i].InputSourceID, pendingConnections[i].InputSourceOutput, pendingConnections[i].InputIdx);
		}
	}

	/// <summary>
	/// Lists every .cir file in the save folder and reduces each path to a bare name. For example,
	/// a file "Adder.cir" becomes "Adder".
	/// </summary>
	void UpdateCircuitList() {
		circuits = Directory.GetFiles(getSaveFolder(), "*.cir");
		for(int i = 0; i < circuits.Length; i++) {
			circuits[i] = Path.GetFileName(circuits[i]);
			circuits[i] = circuits[i].Replace(".cir", string.Empty);
		}
	}

	/// <summary>
	/// Android uses the app's persistent data folder. Every other platform uses a fixed folder,
	/// which is created on first use. The returned path ends with a separator, so callers append
	/// the name directly.
	/// </summary>
	public static string getSaveFolder() {
		if(Application.platform == RuntimePlatform.Android) {
			return Application.persistentDataPath + "/";
		} else {
			if(!Directory.Exists(@"c:\temp")) { Directory.CreateDirectory(@"c:\temp"); }
			return @"c:\temp\";
		}
	}

	bool ContainsSpecialSymbols (string strCheckString) {
		// Returns true as soon as any one of these characters appears in the text. Spaces are not
		// in the list, so a name such as "My circuit" passes, while "a.b" or "a_b" does not.
		string specialSymbols = "/\\:*\"<>|\'?=!#¤%&´`@£$-+()[]{};.,_";

		for(int i = 0; i < specialSymbols.Length; i++) {
			if(strCheckString.Contains(specialSymbols[i].ToString())) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// FindGameObjectsWithTag returns an empty array when no node exists, so the Length check
	/// decides this result.
	/// </summary>
	public static bool IsEmpty() {
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
		if(nodes == null) { return true; }
		if(nodes.Length == 0) { return true; }
		return false;
	}

	/// <summary>
	/// Portrait puts the add-component header on top, so the list gets a 90.9-unit top margin.
	/// Landscape moves the header to the side, so the list gets a 90.9-unit left margin instead.
	/// </summary>
	void ScreenOrientationChange() {
		if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
			WorkspaceHeaderPortrait.SetActive(true);
			WorkspaceHeaderLandscape.SetActive(false);
			
			AddComponentHeaderPortrait.SetActive(true);
			AddComponentHeaderLandscape.SetActive(false);
			AddComponentList.offsetMin = new Vector2(0, 0);
			AddComponentList.offsetMax = new Vector2(0, -90.9f);
		} else {
			WorkspaceHeaderPortrait.SetActive(false);
			WorkspaceHeaderLandscape.SetActive(true);
			
			AddComponentHeaderPortrait.SetActive(false);
			AddComponentHeaderLandscape.SetActive(true);
			AddComponentList.offsetMin = new Vector2(90.90f, 0);
			AddComponentList.offsetMax = new Vector2(0, 0);
		}
	}

	//--------------- BUTTON EVENTS

	public void ButtonNewCircuit() {
		// The name list is refreshed before the name rules are drawn, so the uniqueness indicator
		// is correct as soon as the panel opens.
		UpdateCircuitList();
		ChangePanel("NewCircuit");
		NewCircuitNameChange();
	}

	public void ButtonLoadCircuit() {
		// Shows an ad and then opens the saved-circuit list with fresh names.
		AdBuddizBinding.ShowAd ();
		UpdateCircuitList();
		ChangePanel("LoadCircuit");
		LoadCircuitListUpdate();
	}
	
	public void ButtonAbout() {
		ChangePanel("About");
	}

	public void ButtonHelp() {
		ChangePanel("Help");
	}

	public void ButtonSettings() {
	}
	
	public void ButtonExit() {
		Application.Quit();
	}
	
	public void NewCircuitBack() {
		ChangePanel("Start");
	}

	/// <summary>
	/// Each rule that NewCircuitNameChange marks is enforced again here, and the first failure
	/// returns silently. "Recovery" and "recovery" are reserved because that file holds the
	/// automatic recovery save. Nothing is written until the first save.
	/// </summary>
	public void NewCircuitAccept () {
		if(ContainsSpecialSymbols(newCircuitInputName.text)) {
			return;
		}
		if(newCircuitInputName.text == string.Empty) {
			return;
		}
		foreach(string _circuit in circuits) {
			if (_circuit == newCircuitInputName.text) {
				return;
			}
		}
		if(newCircuitInputName.text == "Recovery") {
			return;
		}
		if(newCircuitInputName.text == "recovery") {
			return;
		}
		ChangePanel("Workspace");
		openCircuitName = newCircuitInputName.text;
	}

	/// <summary>
	/// Updates the three rule indicators as the name is typed. It applies the same tests as
	/// NewCircuitAccept.
	/// </summary>
	public void NewCircuitNameChange() {
		if(ContainsSpecialSymbols(newCircuitInputName.text)) {
			newCircuitOnlyLettersAndNumbers.sprite = redCross;
		} else {
			newCircuitOnlyLettersAndNumbers.sprite = greenCheck;
		}

		if(newCircuitInputName.text == string.Empty) {
			newCircuitNotEmpty.sprite = redCross;
		} else {
			newCircuitNotEmpty.sprite = greenCheck;
		}

		bool unique = true;
		foreach(string _circuit in circuits) {
			if(_circuit == newCircuitInputName.text) {
				unique = false;
			}
		}
		unique = newCircuitInputName.text == "Recovery" ? false : unique;
		unique = newCircuitInputName.text == "recovery" ? false : unique;
		newCircuitUnique.sprite = unique ? greenCheck : redCross;
	}

	public void ButtonLoadCircuitBack() {
		ChangePanel("Start");
	}

	/// <summary>
	/// Rebuilds the list from circuits. The content height is 80 units per entry, so 5 circuits
	/// give 400. Each row is given its name and position index.
	/// </summary>
	void LoadCircuitListUpdate() {
		foreach(Transform child in GameObject.Find("CircuitListContent").transform) {
			Destroy(child.gameObject);
		}
		RectTransform r = GameObject.Find("CircuitListContent").GetComponent<RectTransform>();
		r.sizeDelta = new Vector2(r.sizeDelta.x, circuits.Length * 80);
		for(int i = 0; i < circuits.Length; i++) {
			GameObject circuitItem = (GameObject) Instantiate(CircuitItem, new Vector3(0,0,0), new Quaternion(0,0,0,0));
			circuitItem.GetComponent<CircuitItemData>().Initialize(circuits[i], i);
		}
	}

	public void LoadCircuitClick(string circuitName) {
		// The recovery entry is not opened directly. It first asks for a new name, so the
		// recovered circuit is saved under its own file.
		if(circuitName == "Recovery") {
			ChangePanel("Recovery");
			RecoveryNameChange();
		} else {
			circuitPreview = circuitName;
			ChangePanel("CircuitInfo");
			CircuitInfoName.text = circuitName;
		}
	}
	
	public void CircuitInfoBack() {
		UpdateCircuitList();
		ChangePanel("LoadCircuit");
		LoadCircuitListUpdate();
	}
	
	/// <summary>
	/// The panel is switched before loading, so the workspace is the active stage when nodes are
	/// created.
	/// </summary>
	public void CircuitInfoOpen() {
		ChangePanel("Workspace");
		Load(circuitPreview);
	}
	
	public void CircuitInfoRename() {
		ChangePanel("RenameCircuit");
		UpdateCircuitList();
		RenameCircuitNameChange();
	}

	public void CircuitInfoCopy() {
		ChangePanel("CopyCircuit");
		UpdateCircuitList();
		CopyCircuitNameChange();
	}

	public void CircuitInfoDelete() {
		deleteCircuitNameText.text = circuitPreview;
		ChangePanel("DeleteCircuit");
	}

	public void RenameCircuitBack() {
		ChangePanel("CircuitInfo");
	}

	/// <summary>
	/// After the checks pass, the file is moved to the new name and the preview, label and cached
	/// list are updated, so later actions on this panel use the new file.
	/// </summary>
	public void RenameCircuitAccept () {
		if(ContainsSpecialSymbols(renameCircuitInputName.text)) {
			return;
		}
		if(renameCircuitInputName.text == string.Empty) {
			return;
		}
		foreach(string _circuit in circuits) {
			if (_circuit == renameCircuitInputName.text) {
				return;
			}
		}
		if(renameCircuitInputName.text == "Recovery") {
			return;
		}
		if(renameCircuitInputName.text == "recovery") {
			return;
		}
		File.Move(getSaveFolder() + circuitPreview + ".cir", getSaveFolder() + renameCircuitInputName.text + ".cir");
		circuitPreview = renameCircuitInputName.text;
		CircuitInfoName.text = renameCircuitInputName.text;
		UpdateCircuitList();
		ChangePanel("CircuitInfo");
	}

	public void RenameCircuitNameChange() {
		if(ContainsSpecialSymbols(renameCircuitInputName.text)) {
			renameCircuitOnlyLettersAndNumbers.sprite = redCross;
		} else {
			renameCircuitOnlyLettersAndNumbers.sprite = greenCheck;
		}
		
		if(renameCircuitInputName.text == string.Empty) {
			renameCircuitNotEmpty.sprite = redCross;
		} else {
			renameCircuitNotEmpty.sprite = greenCheck;
		}
		
		bool unique = true;
		foreach(string _circuit in circuits) {
			if(_circuit == renameCircuitInputName.text) {
				unique = false;
			}
		}
		unique = renameCircuitInputName.text == "Recovery" ? false : unique;
		unique = renameCircuitInputName.text == "recovery" ? false : unique;
		renameCircuitUnique.sprite = unique ? greenCheck : redCross;
	}

	public void CopyCircuitBack() {
		ChangePanel("CircuitInfo");
	}

	public void CopyCircuitAccept () {
		if(ContainsSpecialSymbols(copyCircuitInputName.text)) {
			return;
		}
		if(copyCircuitInputName.text == string.Empty) {
			return;
		}
		foreach(string _circuit in circuits) {
			if (_circuit == copyCircuitInputName.text) {
				return;
			}
		}
		if(copyCircuitInputName.text == "Recovery") {
			return;
		}
		if(copyCircuitInputName.text == "recovery") {
			return;
		}
		// The copy gets the new name and the original file stays. The list is then rebuilt so the
		// copy shows up.
		File.Copy(getSaveFolder() + circuitPreview + ".cir", getSaveFolder() + copyCircuitInputName.text + ".cir");
		UpdateCircuitList();
		ChangePanel("LoadCircuit");
		LoadCircuitListUpdate();
	}

	public void CopyCircuitNameChange() {
		if(ContainsSpecialSymbols(copyCircuitInputName.text)) {
			copyCircuitOnlyLettersAndNumbers.sprite = redCross;
		} else {
			copyCircuitOnlyLettersAndNumbers.sprite = greenCheck;
		}

		if(copyCircuitInputName.text == string.Empty) {
			copyCircuitNotEmpty.sprite = redCross;
		} else {
			copyCircuitNotEmpty.sprite = greenCheck;
		}

		bool unique = true;
		foreach(string _circuit in circuits) {
			if(_circuit == copyCircuitInputName.text) {
				unique = false;
			}
		}
		unique = copyCircuitInputName.text == "Recovery" ? false : unique;
		unique = copyCircuitInputName.text == "recovery" ? false : unique;
		copyCircuitUnique.sprite = unique ? greenCheck : redCross;
	}
	
	public void RecoveryBack() {
		UpdateCircuitList();
		ChangePanel("LoadCircuit");
		LoadCircuitListUpdate();
	}

	/// <summary>
	/// Loads the recovery file into the workspace and then points openCircuitName at the entered
	/// name, so the next save goes to a new file and the recovery file is left as it was.
	/// </summary>
	public void RecoveryAccept () {
		if(ContainsSpecialSymbols(recoveryInputName.text)) {
			return;
		}
		if(recoveryInputName.text == string.Empty) {
			return;
		}
		foreach(string _circuit in circuits) {
			if (_circuit == recoveryInputName.text) {
				return;
			}
		}
		if(recoveryInputName.text == "Recovery") {
			return;
		}
		if(recoveryInputName.text == "recovery") {
			return;
		}
		ChangePanel("Workspace");
		Load("Recovery");
		openCircuitName = recoveryInputName.text;
	}

	public void RecoveryNameChange() {
		if(ContainsSpecialSymbols(recoveryInputName.text)) {
			recoveryOnlyLettersAndNumbers.sprite = redCross;
		} else {
			recoveryOnlyLettersAndNumbers.sprite = greenCheck;
		}
		
		if(recoveryInputName.text == string.Empty) {
			recoveryNotEmpty.sprite = redCross;
		} else {
			recoveryNotEmpty.sprite = greenCheck;
		}
		
		bool unique = true;
		foreach(string _circuit in circuits) {
			if(_circuit == recoveryInputName.text) {
				unique = false;
			}
		}
		unique = recoveryInputName.text == "Recovery" ? false : unique;
		unique = recoveryInputName.text == "recovery" ? false : unique;
		recoveryUnique.sprite = unique ? greenCheck : redCross;
	}

	/// <summary>
	/// Deletes the previewed file and returns to a refreshed list.
	/// </summary>
	public void DeleteCircuitDelete() {
		File.Delete(getSaveFolder() + circuitPreview + ".cir");
		UpdateCircuitList();
		ChangePanel("LoadCircuit");
		LoadCircuitListUpdate();
	}
	
	public void DeleteCircuitBack() {
		ChangePanel("CircuitInfo");
	}
	
	/// <summary>
	/// Delete mode and any half-made connection are cleared before leaving, so they do not carry
	/// over when the workspace comes back.
	/// </summary>
	public void WorkspaceAddComponent() {
		ToggleDeleteMode(false);
		OutputSelectedEnabled(0);
		ChangePanel("AddComponent");
		AddComponentChangePage("CategorySelect");
	}
	
	public void WorkspaceDeleteMode() {
		OutputSelectedEnabled(0);
		ToggleDeleteMode(!deleteMode);
	}
	
	/// <summary>
	/// An empty workspace is never saved, so no file with zero nodes is written from here.
	/// </summary>
	public void WorkspaceSave() {
		if(!IsEmpty()) {
			Save (openCircuitName);
			CircuitHasBeenSaved.Show();
		}
	}
	
	/// <summary>
	/// An empty workspace returns to start right away. Otherwise the user is asked whether to keep
	/// the circuit, and the open name is shown.
	/// </summary>
	public void WorkspaceBack() {
		if(IsEmpty()) {
			ChangePanel("Start");
			ClearData();
		} else {
			ChangePanel("KeepCircuit");
			keepCircuitNameText.text = openCircuitName;
		}
	}
	
	/// <summary>
	/// In delete mode the edit-mode buttons are shown, so the user can switch back, and the
	/// delete-mode buttons are hidden; the reverse holds otherwise. Both orientations' buttons are
	/// set, so the right ones show after rotating.
	/// </summary>
	public void ToggleDeleteMode(bool state) {
		ButtonEditModePortrait.SetActive(state);
		ButtonEditModeLandscape.SetActive(state);
		
		ButtonDeleteModePortrait.SetActive(!state);
		ButtonDeleteModeLandscape.SetActive(!state);
		
		OutputSelectedEnabled(0);
		deleteMode = state;
	}
	
	public void AddComponentBack() {
		// The clock page sits under Inputs, so back from it goes to Inputs. Back from the other
		// category pages goes to the category list, and back from the category list goes to the
		// workspace.
		switch(addComponentPage) {
		case "CategorySelect":
			ChangePanel("Workspace");
			break;
		case "Inputs":
		case "Outputs":
		case "LogicGates":
		case "Latches":
		case "FlipFlops":
		case "Miscellaneous":
		case "Multiplexers":
			AddComponentChangePage("CategorySelect");
			break;
		case "Clocks":
			AddComponentChangePage("Inputs");
			break;
		}
	}

	/// <summary>
	/// Shows only the page named newPage and sizes the scroll content to that page's height. The
	/// scroll position is reset to the top so each page opens at its first item, and the portrait
	/// header text is set to match.
	/// </summary>
	private void AddComponentChangePage(string newPage) {
		for(int i = 0; i < AddComponentPages.Length; i++) {
			AddComponentPages[i].SetActive(AddComponentPages[i].name == newPage);
			if(AddComponentPages[i].name == newPage) {
				addComponentContent.sizeDelta = new Vector2(addComponentContent.sizeDelta.x, AddComponentPages[i].GetComponent<RectTransform>().sizeDelta.y);
			}
		}
		addComponentContent.anchoredPosition = new Vector2(addComponentContent.anchoredPosition.x, 0);
		addComponentPage = newPage;
		switch(newPage) {
		case "CategorySelect":
			AddComponentHeaderPortraitText.text = "Add component";
			break;
		case "Inputs":
			AddComponentHeaderPortraitText.text = "Inputs";
			break;
		case "Outputs":
			AddComponentHeaderPortraitText.text = "Outputs";
			break;
		case "LogicGates":
			AddComponentHeaderPortraitText.text = "Logic gates";
			break;
		case "Latches":
			AddComponentHeaderPortraitText.text = "Latches";
			break;
		case "FlipFlops":
			AddComponentHeaderPortraitText.text = "Flip-Flops";
			break;
		case "Miscellaneous":
			AddComponentHeaderPortraitText.text = "Miscellaneous";
			break;
		case "Multiplexers":
			AddComponentHeaderPortraitText.text = "Multiplexers";
			break;
		case "Clocks":
			AddComponentHeaderPortraitText.text = "Clocks";
			break;
		}
	}

	public void AddComponentInputs() {
		AddComponentChangePage("Inputs");
	}
	
	public void AddComponentOutputs() {
		AddComponentChangePage("Outputs");
	}
	
	public void AddComponentLogicGates() {
		AddComponentChangePage("LogicGates");
	}
	
	public void AddComponentLatches() {
		AddComponentChangePage("Latches");
	}
	
	public void AddComponentFlipFlops() {
		AddComponentChangePage("FlipFlops");
	}
	
	public void AddComponentMiscellaneous() {
		AddComponentChangePage("Miscellaneous");
	}

	public void AddComponentMultiplexers() {
		AddComponentChangePage("Multiplexers");
	}
	
	public void AddComponentHighConstant() {
		// Each add handler creates the component at the camera's x and y, which is the centre of
		// the current view. It then calls AssignID to give it an identity and returns to the
		// workspace.
		GameObject tempNode = (GameObject) Instantiate(objHighConstant, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentLowConstant() {
		GameObject tempNode = (GameObject) Instantiate(objLowConstant, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentButton() {
		GameObject tempNode = (GameObject) Instantiate(objButton, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponentClocks() {
		AddComponentChangePage("Clocks");
	}
	
	public void AddComponentLamp() {
		GameObject tempNode = (GameObject) Instantiate(objLightbulb, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentLCD() {
		GameObject tempNode = (GameObject) Instantiate(objLCD, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentANDGate() {
		GameObject tempNode = (GameObject) Instantiate(objAndGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentNANDGate() {
		GameObject tempNode = (GameObject) Instantiate(objNandGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentORGate() {
		GameObject tempNode = (GameObject) Instantiate(objOrGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponentNORGate() {
		GameObject tempNode = (GameObject) Instantiate(objNorGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentXOR() {
		GameObject tempNode = (GameObject) Instantiate(objXorGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponentXNOR() {
		GameObject tempNode = (GameObject) Instantiate(objXnorGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentBufferGate() {
		GameObject tempNode = (GameObject) Instantiate(objBufferGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentNOTGate() {
		GameObject tempNode = (GameObject) Instantiate(objNotGate, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentNORSRLatch() {
		GameObject tempNode = (GameObject) Instantiate(objNORSRLatch, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentNANDSRLatch() {
		GameObject tempNode = (GameObject) Instantiate(objNANDSRLatch, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentSRFlipFlop() {
		GameObject tempNode = (GameObject) Instantiate(objSRFlipFlop, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentDFlipFlop() {
		GameObject tempNode = (GameObject) Instantiate(objDFlipFlop, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentJKFlipFlop() {
		GameObject tempNode = (GameObject) Instantiate(objJKFlipFlop, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponentTFlipFlop() {
		GameObject tempNode = (GameObject) Instantiate(objTFlipFlop, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentMemoryCell() {
		GameObject tempNode = (GameObject) Instantiate(objMemoryCell, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponent41Multiplexer() {
		GameObject tempNode = (GameObject) Instantiate(obj4To1Multiplexer, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponent41Demultiplexer() {
		GameObject tempNode = (GameObject) Instantiate(obj4To1Demultiplexer, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponentClock02HZ() {
		GameObject tempNode = (GameObject) Instantiate(obj02HerzClock, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}

	public void AddComponentClock05HZ() {
		GameObject tempNode = (GameObject) Instantiate(obj05HerzClock, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentClock1HZ() {
		GameObject tempNode = (GameObject) Instantiate(obj1HerzClock, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentClock2HZ() {
		GameObject tempNode = (GameObject) Instantiate(obj2HerzClock, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	public void AddComponentClock5HZ() {
		GameObject tempNode = (GameObject) Instantiate(obj5HerzClock, new Vector3(transform.position.x, transform.position.y, 0), new Quaternion(0,0,0,0));
		tempNode.GetComponent<Node>().AssignID();
		ChangePanel("Workspace");
	}
	
	/// <summary>
	/// Saves under the open name, then clears the scene for the next circuit.
	/// </summary>
	public void KeepCircuitSave() {
		Save(openCircuitName);
		ChangePanel("Start");
		ClearData();
	}
	
	/// <summary>
	/// Leaves without saving, and every node is removed.
	/// </summary>
	public void KeepCircuitDelete() {
		ChangePanel("Start");
		ClearData();
	}
	
	public void KeepCircuitBack() {
		ChangePanel("Workspace");
	}
	
	public void ButtonHelpBack() {
		ChangePanel("Start");
	}
	
	public void ButtonAboutBack() {
		ChangePanel("Start");
	}
}
