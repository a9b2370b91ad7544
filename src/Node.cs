using UnityEngine;

/// <summary>
/// A placed circuit element whose pins are child objects tagged Input or Output; Type selects the
/// logic evaluated each frame.
/// </summary>
public class Node : MonoBehaviour {
	//PREFABS
	public GameObject WirePrefab;
	
	//CONFIG
	public NodeType Type;
	
	//DATA
	public bool[] OutputValues;
	/// <summary>
	/// Count of wires leaving each output; the output pin sprite is shown only while this is above
	/// zero.
	/// </summary>
	private int[] destinations;
	public bool[] InputActive;
	public int[] InputSourceOutput;
	public string[] InputSourceID;
	/// <summary>
	/// Resolved source nodes, filled lazily in NodeBehaivour and rebuilt whenever inputsCached is
	/// cleared.
	/// </summary>
	private Node[] InputCache;
	
	//UI OBJECTS
	private Wire[] Wires;
	private SpriteRenderer[] inputRenderers;
	private SpriteRenderer[] outputRenderers;
	
	//STATUS
	private bool inputsCached;
	
	//CLOCK VALUES
	private float fltClockCycle;
	
	//MEMORY VALUES
	private bool Memory;
	
	//FLIPFLOP VALUES
	private bool NORSRLatch;
	private bool NANDSRLatch;
	private bool SRFlipFlop;
	private bool DFlipFlop;
	private bool DFlipFlopPrevClock;
	private bool JKFlipFlop;
	private bool JKFlipFlopPrevClock;
	private bool TFlipFlop;
	private bool TFlipFlopPrevClock;
	
	//DISPLAY VALUES
	private SpriteRenderer spriteRenderer;
	private TextMesh textLCD;
	public SpriteRenderer LightbulbGlow;
	
	//SPRITES
	public Sprite connectActiveSprite;
	public Sprite connectInactiveSprite;
	
	public Sprite buttonNormal;
	public Sprite buttonActive;
	
	public Sprite clock1HerzNormal;
	public Sprite clock1HerzActive;
	public Sprite clock2HerzNormal;
	public Sprite clock2HerzActive;
	public Sprite clock5HerzNormal;
	public Sprite clock5HerzActive;
	public Sprite clock05HerzNormal;
	public Sprite clock05HerzActive;
	public Sprite clock02HerzNormal;
	public Sprite clock02HerzActive;
	
	public Sprite memoryCellNormal;
	public Sprite memoryCellActive;
	
	
	//----------------------------------------------------------------

	//Called when prefab instantiated
	void Awake () {
		//Count inputs and outputs
		int inputcount = 0;
		int outputcount = 0;
		
		//Find inputs/outputs
		foreach (Transform child in transform) {
			// Pin count comes from tags, but renderers are looked up by name, so children must be
			// named objInput0..N-1 and objOutput0..N-1.
			if (child.tag == "Input") {
				inputcount++;
			}
			if (child.tag == "Output") {
				outputcount++;
			}
		}
		
		//Setup arrays based on inputs/outputs
		InputActive = new bool[inputcount];
		InputSourceOutput = new int[inputcount];
		InputSourceID = new string[inputcount];
		InputCache = new Node[inputcount];
		Wires = new Wire[inputcount];
		OutputValues = new bool[outputcount];
		destinations = new int[outputcount];
		
		//Setup array for input renderers and hide them
		inputRenderers = new SpriteRenderer[InputActive.Length];
		for (int i = 0; i < InputActive.Length; i++) {
			inputRenderers[i] = transform.FindChild("objInput" + i.ToString()).gameObject.GetComponent<SpriteRenderer>();
			inputRenderers[i].enabled = false;
		}
		
		//Setup array for output renderers and disable them
		outputRenderers = new SpriteRenderer[OutputValues.Length];
		for (int i = 0; i < OutputValues.Length; i++) {
			outputRenderers[i] = transform.FindChild("objOutput" + i.ToString()).gameObject.GetComponent<SpriteRenderer>();
			outputRenderers[i].enabled = false;
		}
	}
	
	//Called on first frame
	void Start () {
		//Setup sprite renderer on main node
		spriteRenderer = GetComponent<SpriteRenderer>();
		
		//Try to setup text mesh for LCD
		try {
			// Only LCD nodes have this child; other types leave textLCD null and never read it.
			textLCD = transform.FindChild("objLCDText").gameObject.GetComponent<TextMesh>();
		} catch {}
	}
	
	//Assigns unique ID based on the highest ID among objects with "Node" tag
	public void AssignID () {
		// Names are expected as "Node" followed by digits; any tagged object whose name contains
		// Node but has no number after the first four characters makes int.Parse throw.
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("Node");
		int idx = 0;
		for (int i = 0; i < nodes.Length; i++) {
			if(nodes[i].name.Contains("Node")) {
				// The running maximum is incremented after every match, so the result is at least
				// one past the highest number; with Node0 and Node5 it yields 6, with none it
				// yields Node0.
				idx = Mathf.Max(idx, int.Parse(nodes[i].name.Substring(4, nodes[i].name.Length - 4)));
				idx++;
			}
		}		
		gameObject.name = "Node" + idx.ToString();
	}

	//Called every frame
	void Update () {
		//Process current state
		NodeBehaivour();
	}
	
	//Changes button state on click
	private void ButtonClick () {
		//Toggle state
		OutputValues[0] = !OutputValues[0];
	}
	
	//Connects an input
	public void Connect (string sourceID, int sourceOutput, int inputIdx) {
		//Check if input index is already taken
		if (InputActive[inputIdx]) {
			//Disconnect the source input
			DisconnectInput(inputIdx);
		}
		
		//Register source and output index, activate input
		InputActive[inputIdx] = true;
		InputSourceID[inputIdx] = sourceID;
		InputSourceOutput[inputIdx] = sourceOutput;
		
		//Set input render state to active
		inputRenderers[inputIdx].enabled = true;
		
		//Setup wire
		Wires[inputIdx] = NewWire();
		// Wire endpoints are located by child name, so sourceOutput and inputIdx must match
		// existing pin indices.
		Wires[inputIdx].Connect(
			GameObject.Find(sourceID).transform.FindChild("objOutput" + sourceOutput.ToString()),
			transform.FindChild("objInput" + inputIdx),
			sourceOutput
		);
		
		//Register input in source
		GameObject.Find(sourceID).GetComponent<Node>().AddDestination(sourceOutput);
			
		//Invalidate cache for input objects
		inputsCached = false;
	}
	
	//Registers an outgoing connection
	public void AddDestination (int outputIdx) {
		//Increment reference count
		destinations[outputIdx]++;
		
		//Set output render state to active
		outputRenderers[outputIdx].enabled = true;
	}
	
	//Unregisters an outgoing connection
	public void RemoveDestination (int outputIdx) {
		//Decrement reference count
		destinations[outputIdx]--;
		
		//Set output render state to inactive
		if (destinations[outputIdx] == 0) {
			// The pin hides only when the count reaches exactly zero, so an extra removal leaves
			// it negative and visible after the next add.
			outputRenderers[outputIdx].enabled = false;
		}
	}
	
	//Deletes the node with matching ID
	private void Delete (string deleteID) {	
		// When this node is the one deleted it still runs the loop below, but its inputs were
		// already released above so nothing matches twice.
		if (deleteID == gameObject.name) {
			//Disconnect all inputs
			for (int i = 0; i < InputActive.Length; i++) {
				if (InputActive[i]) {
					GameObject.Find(InputSourceID[i]).GetComponent<Node>().RemoveDestination(InputSourceOutput[i]);
					Wires[i].Disconnect();
				}
			}
			
			//Delete this node
			Destroy(gameObject);
		}
				
		//Check if deleted node was an input
		for (int i = 0; i < InputSourceID.Length; i++) {
			// The source was deleted, so RemoveDestination is not called here; its destination
			// count dies with it.
			if (InputSourceID[i] == deleteID && InputActive[i]) {
				//Deactivate the input
				InputActive[i] = false;
				inputRenderers[i].enabled = false;
				
				//Delete wire
				Wires[i].Disconnect();
				Wires[i] = null;
				
				//Invalidate cache for input objects
				inputsCached = false;
			}
		}
	}
	
	//Disconnect input at index
	public void DisconnectInput (int inputIdx) {
		//Disconnect target
		if (InputActive[inputIdx]) {
			//Deactivate input
			InputActive[inputIdx] = false;
			inputRenderers[inputIdx].enabled = false;
			
			//Disconnect source
			GameObject.Find(InputSourceID[inputIdx]).GetComponent<Node>().RemoveDestination(InputSourceOutput[inputIdx]);
				
			//Delete wire
			Wires[inputIdx].Disconnect();
			Wires[inputIdx] = null;
			
			//Invalidate cache for input objects
			inputsCached = false;
		}
	}
	
	//Disconnect output with input matching supplied data
	public void DisconnectOutput (string disconnectID, int disconnectOutput) {
		for (int i = 0; i < InputSourceID.Length; i++) {
			//Disconnect target
			if (InputSourceID[i] == disconnectID && InputSourceOutput[i] == disconnectOutput && InputActive[i]) {
				//Deactivate input
				InputActive[i] = false;
				inputRenderers[i].enabled = false;
				
				//Disconnect source
				GameObject.Find(InputSourceID[i]).GetComponent<Node>().RemoveDestination(InputSourceOutput[i]);
				
				//Delete wire
				Wires[i].Disconnect();
				Wires[i] = null;
				
				//Invalidate cache for input objects
				inputsCached = false;
			}
		}
	}
	
	//Instantiates a new wire object and returns the contained wire script
	private Wire NewWire () {
		// An all-zero quaternion is used as the rotation; Wire positions its lines itself, not
		// through this object.
		GameObject wireObj = (GameObject)Instantiate (WirePrefab, new Vector3 (0,0,0), new Quaternion(0,0,0,0));
		return wireObj.GetComponent<Wire>();
	}
	
	//Called every frame, simulates "real-time" state
	private void NodeBehaivour () {
		//Setup node inputs if inputs not cached
		if (!inputsCached) {
			for (int i = 0; i < InputCache.Length; i++) {
				if (InputActive[i]) {
					GameObject source = GameObject.Find(InputSourceID[i]);
					// A source not found yet aborts the whole frame, leaving outputs unchanged,
					// and the cache is retried next frame.
					if (source == null) {
						return;
					}
					else {
						InputCache[i] = source.GetComponent<Node>();
					}
				}
			}
			inputsCached = true;
		}
		
		//Process inputs
		bool[] inputValues = new bool[InputActive.Length];
		for (int i = 0; i < InputActive.Length; i++) {
			if (InputActive[i]) {
				//Find value of input
				inputValues[i] = InputCache[i].OutputValues[InputSourceOutput[i]];
			}
			//Display input status
			inputRenderers[i].sprite = (inputValues[i] ? connectActiveSprite : connectInactiveSprite);
		}
		
		//Handle node behaivour
		switch (Type) {
			case NodeType.AndGate:
				OutputValues[0] = inputValues[0] && inputValues[1];
				break;
			case NodeType.OrGate:
				OutputValues[0] = inputValues[0] || inputValues[1];
				break;
			case NodeType.NandGate:
				// Written by De Morgan: not A or not B equals not (A and B).
				OutputValues[0] = !inputValues[0] || !inputValues[1];
				break;
			case NodeType.NotGate:
				OutputValues[0] = !inputValues[0];
				break;
			case NodeType.NorGate:
				OutputValues[0] = !(inputValues[0] || inputValues[1]);
				break;
			case NodeType.XorGate:
				OutputValues[0] = !(inputValues[0] == inputValues[1]);
				break;
			case NodeType.XnorGate:
				OutputValues[0] = (inputValues[0] == inputValues[1]);
				break;
			case NodeType.BufferGate:
				OutputValues[0] = inputValues[0];
				break;
			case NodeType.Lightbulb:
				//Show bulb glow
				LightbulbGlow.enabled = (inputValues[0]);
				break;
			case NodeType.HighConstant:
				OutputValues[0] = true;
				break;
			case NodeType.LowConstant:
				OutputValues[0] = false;
				break;
			case NodeType.Button:				
				//Update button sprite
				if (OutputValues[0]) {
					spriteRenderer.sprite = buttonActive;
				}
				else {
					spriteRenderer.sprite = buttonNormal;
				}
				break;
			case NodeType.Clock02Herz:
				// The output toggles each time the timer passes the half period, so a full cycle
				// takes twice the threshold; 2.5 s half period gives 0.2 Hz.
				fltClockCycle += Time.deltaTime;
				
				// Resetting to zero rather than subtracting drops any overshoot, so the real
				// period runs slightly long at low frame rates.
				if (fltClockCycle >= 2.5f) {
					OutputValues[0] = !OutputValues[0];
					if (OutputValues[0]) {
						spriteRenderer.sprite = clock02HerzActive;
					}
					else {
						spriteRenderer.sprite = clock02HerzNormal;
					}
					fltClockCycle = 0;
				}
				break;
			case NodeType.Clock05Herz:
				fltClockCycle += Time.deltaTime;
				
				if (fltClockCycle >= 1f) {
					OutputValues[0] = !OutputValues[0];
					if (OutputValues[0]) {
						spriteRenderer.sprite = clock05HerzActive;
					}
					else {
						spriteRenderer.sprite = clock05HerzNormal;
					}
					fltClockCycle = 0;
				}
				break;
			case NodeType.Clock1Herz:
				fltClockCycle += Time.deltaTime;
				
				//Cycle clock
				if (fltClockCycle >= 0.5f) {
					OutputValues[0] = !OutputValues[0];
					if (OutputValues[0]) {
						spriteRenderer.sprite = clock1HerzActive;
					}
					else {
						spriteRenderer.sprite = clock1HerzNormal;
					}
					fltClockCycle = 0;
				}
				break;
			case NodeType.Clock2Herz:
				fltClockCycle += Time.deltaTime;
				
				//Cycle clock
				if (fltClockCycle >= 0.25f) {
					OutputValues[0] = !OutputValues[0];
					if (OutputValues[0]) {
						spriteRenderer.sprite = clock2HerzActive;
					}
					else {
						spriteRenderer.sprite = clock2HerzNormal;
					}
					fltClockCycle = 0;
				}
				break;
			case NodeType.Clock5Herz:
				fltClockCycle += Time.deltaTime;
				
				//Cycle clock
				if (fltClockCycle >= 0.1f) {
					OutputValues[0] = !OutputValues[0];
					if (OutputValues[0]) {
						spriteRenderer.sprite = clock5HerzActive;
					}
					else {
						spriteRenderer.sprite = clock5HerzNormal;
					}
					fltClockCycle = 0;
				}
				break;				
			case NodeType.LCD:
				// Inputs 0 to 3 are bits of weight 1, 2, 4, 8; inputs 1 and 3 high give 10, shown
				// as "A".
				int intDigit = 0;
				intDigit += inputValues[0] ? 1 : 0;
				intDigit += inputValues[1] ? 2 : 0;
				intDigit += inputValues[2] ? 4 : 0;
				intDigit += inputValues[3] ? 8 : 0;
				textLCD.text = intDigit.ToString ("X");
				break;
			case NodeType.MemoryCell:
				//Read input
				if (inputValues[0]) {
					Memory = true;
				}
				// Reset is checked after set, so with both inputs high the cell stores false.
				if (inputValues[1]) {
					Memory = false;
				}
				spriteRenderer.sprite = (Memory ? memoryCellActive : memoryCellNormal);
				OutputValues[0] = Memory;
				break;				
			case NodeType.NORSRLatch:
				//Set
				if (inputValues[0] && !inputValues[1]) {
					NORSRLatch = true;
				}
				
				//Reset
				if (!inputValues[0] && inputValues[1]) {
					NORSRLatch = false;
				}
				
				//Dont care
				if (inputValues[0] && inputValues[1]) {
					// Both inputs high forces both outputs low and clears the stored state, so
					// release returns to Q low.
					OutputValues[0] = false;
					OutputValues[1] = false;
					NORSRLatch = false;
				} else {
					OutputValues[0] = NORSRLatch;
					OutputValues[1] = !NORSRLatch;
				}
				break;
			case NodeType.NANDSRLatch:
				//Set
				if (inputValues[0] && !inputValues[1]) {
					NANDSRLatch = false;
				}
				
				//Reset
				if (!inputValues[0] && inputValues[1]) {
					NANDSRLatch = true;
				}
				
				//Dont care
				if (!inputValues[0] && !inputValues[1]) {
					// This latch is active low: both inputs low drives both outputs high.
					OutputValues[0] = true;
					OutputValues[1] = true;
					NANDSRLatch = false;
				}
				else {
					OutputValues[0] = NANDSRLatch;
					OutputValues[1] = !NANDSRLatch;
				}
				break;
			case NodeType.SRFlipFlop:
				//Clock needed to put NOR latch into holding pattern
				if (inputValues[1]) {
					//Set
					if (inputValues[0] && !inputValues[2]) {
						SRFlipFlop = true;
					}
					
					//Reset
					if (!inputValues[0] && inputValues[2]) {
						SRFlipFlop = false;
					}

					//Dont care
					if (inputValues[0] && inputValues[2]) {
						SRFlipFlop = false;
					}
				} else {
					OutputValues[0] = SRFlipFlop;
					OutputValues[1] = !SRFlipFlop;
				}
				break;
			case NodeType.DFlipFlop:
				//Get state on active clock edge
				if (!DFlipFlopPrevClock && inputValues[2]) {
					DFlipFlop = inputValues[1];
				}
				// The previous clock is stored before the async checks, so the final branch
				// compares against the just-updated value and is always true there.
				DFlipFlopPrevClock = inputValues[2];
			
				//Async reset
				if (!inputValues[0] && inputValues[3]) {
					DFlipFlop = true;
				
					//Update immediately because flipflop is async
					OutputValues[0] = true;
					OutputValues[1] = false;
				}
				
				//Async set
				else if (inputValues[0] && !inputValues[3]) {
					DFlipFlop = false;
					
					//Update immediately because flipflop is async
					OutputValues[0] = false;
					OutputValues[1] = true;
				}

				//Dont care
				else if (!inputValues[0] && !inputValues[3]) {
					DFlipFlop = false;
					
					//Update immediately because flipflop is ASYNC
					OutputValues[0] = true;
					OutputValues[1] = true;
				}
				
				//Update outputs on clock edge
				else if (DFlipFlopPrevClock == inputValues[2]) {
					OutputValues[0] = DFlipFlop;
					OutputValues[1] = !DFlipFlop;
				}
				break;
			case NodeType.JKFlipFlop:
				//Get state on active clock edge
				if (!JKFlipFlopPrevClock && inputValues[2]) {
					//Check J/K inputs
					if (inputValues[1] && !inputValues[3]) {
						JKFlipFlop = true;
					}
					else if (!inputValues[1] && inputValues[3]) {
						JKFlipFlop = false;
					}
					else if (inputValues[1] && inputValues[3]) {
						JKFlipFlop = !JKFlipFlop;
					}
				}
				// Stored before the async branches, like the D flip-flop, so the final output
				// branch always runs when inputs 0 and 4 are both high.
				JKFlipFlopPrevClock = (inputValues[2] == true);
				
				//Async reset
				if (!inputValues[0] && inputValues[4]) {
					JKFlipFlop = true;
				
					//Update immediately because flipflop is async
					OutputValues[0] = true;
					OutputValues[1] = false;
				}
				
				//Async set
				else if (inputValues[0] && !inputValues[4]) {
					JKFlipFlop = false;
					
					//Update immediately because flipflop is async
					OutputValues[0] = false;
					OutputValues[1] = true;
				}

				//Dont care
				else if (!inputValues[0] && !inputValues[4]) {
					JKFlipFlop = false;
					
					//Update immediately because flipflop is ASYNC
					OutputValues[0] = true;
					OutputValues[1] = true;
				}
				
				//Update outputs on clock edge
				else if (JKFlipFlopPrevClock == inputValues[2]) {
					OutputValues[0] = JKFlipFlop;
					OutputValues[1] = !JKFlipFlop;
				}
				break;
			case NodeType.TFlipFlop:
				//Get state on active clock edge
				if (!TFlipFlopPrevClock && inputValues[2] && inputValues[1]) {
					TFlipFlop = !TFlipFlop;
				}
				
				//Async input
				if (!inputValues[0] && inputValues[3]) {
					TFlipFlop = true;
				
					//Update immediately because flipflop is async
					OutputValues[0] = true;
					OutputValues[1] = false;
				}
				
				//Async reset
				else if (inputValues[0] && !inputValues[3]) {
					TFlipFlop = false;
					
					//Update immediately because flipflop is async
					OutputValues[0] = false;
					OutputValues[1] = true;
				}
				
				//Dont care
				else if (!inputValues[0] && !inputValues[3]) {
					TFlipFlop = false;
					
					//Update immediately because flipflop is async
					OutputValues[0] = true;
					OutputValues[1] = true;
				}
				
				//Update outputs on clock edge
				else if (TFlipFlopPrevClock == inputValues[2]) {
					OutputValues[0] = TFlipFlop;
					OutputValues[1] = !TFlipFlop;
				}
				
				//Setup flipflop ready for next update
				TFlipFlopPrevClock = (inputValues[2] == true);
				break;
			case NodeType.Multiplexer41:
				// Select bits are input 4 (low bit) and input 5 (high bit); inputs 4 high and 5
				// low pick data input 1.
				if (!inputValues[4] && !inputValues[5]) {
					OutputValues[0] = inputValues[0];
				} else if (inputValues[4] && !inputValues[5]) {
					OutputValues[0] = inputValues[1];
				} else if (!inputValues[4] && inputValues[5]) {
					OutputValues[0] = inputValues[2];
				} else if (inputValues[4] && inputValues[5]) {
					OutputValues[0] = inputValues[3];
				}
				break;
			case NodeType.Demultiplexer41:
				// Input 0 is the data, inputs 1 and 2 the select bits; only the selected output
				// follows the data, the rest are low.
				OutputValues[0] = !inputValues[1] && !inputValues[2] && inputValues[0];
				OutputValues[1] =  inputValues[1] && !inputValues[2] && inputValues[0];
				OutputValues[2] = !inputValues[1] &&  inputValues[2] && inputValues[0];
				OutputValues[3] =  inputValues[1] &&  inputValues[2] && inputValues[0];
				break;
		}
		
		//Display output status
		for (int i = 0; i < OutputValues.Length; i++) {
			// Output pin sprites are set every frame even while hidden, so they are already
			// correct when a wire attaches.
			outputRenderers[i].sprite = (OutputValues[i] ? connectActiveSprite : connectInactiveSprite);
		}
	}
}
