/*
 * Draws a three-segment wire from a source node's output connector to a target's input connector,
 * and colours it by that output's value. Node.Connect instantiates the prefab and calls Connect,
 * which stores both endpoints and draws at once. FixedUpdate then redraws only when an endpoint
 * moves. Update swaps materials when the watched output changes. Connect must run before the first
 * Update, because Update reads the source node that Connect stores.
 */
using UnityEngine;

public class Wire : MonoBehaviour {
	/// <summary>
	/// Last output value applied to the materials, so they are reassigned only when it changes.
	/// </summary>
	private bool active;
	private int outputIdx;
	
	//Connected objects
	private Transform outputObject;
	private Transform inputObject;
	
	//Cached points
	private Vector3 wireStart;
	private Vector3 wireEnd;
	
	//Output node
	private Node monitorOutput;
	
	//Lines
	private Transform line0;
	private Transform line1;
	
	private Transform line2;
	private MeshRenderer line0Renderer;
	private MeshRenderer line1Renderer;
	private MeshRenderer line2Renderer;
	
	//Materials
	public Material matWireActive;
	public Material matWireNormal;
	
	//Wire thickness
	private float thickness = 0.1f;
	
	void Awake () {
		//Find objects and renderers
		line0 = transform.FindChild("objLine0");
		line1 = transform.FindChild("objLine1");
		line2 = transform.FindChild("objLine2");
		
		line0Renderer = line0.gameObject.GetComponent<MeshRenderer>();
		line1Renderer = line1.gameObject.GetComponent<MeshRenderer>();
		line2Renderer = line2.gameObject.GetComponent<MeshRenderer>();
	}
	
	//Called every frame
	void Update () {
		//Update wire material
		if (monitorOutput.OutputValues[outputIdx] != active) {
			active = monitorOutput.OutputValues[outputIdx];
			line0Renderer.material = (active ? matWireActive : matWireNormal);
			line1Renderer.material = (active ? matWireActive : matWireNormal);
			line2Renderer.material = (active ? matWireActive : matWireNormal);
		}
	}

	void FixedUpdate () {
		//Check that input and output are connected
		if (outputObject == null || inputObject == null) {
			return;
		}
		
		//Check if transforms have changed
		if (outputObject.position != wireStart || inputObject.position != wireEnd) {
			wireStart = outputObject.position;
			wireEnd = inputObject.position;
		
			//Update wire
			TransformLines();
		}
	}
	
	//Transforms lines based on the connected end points
	private void TransformLines () {
		// A target to the right gets a horizontal-vertical-horizontal route; equal or lesser x
		// gets a vertical-horizontal-vertical one.
		if (wireEnd.x > wireStart.x) {
			WireXM();
		} else {
			WireXLYM();
		}
	}
	
	//Main wire conditions
	private void WireXM () {
		// Each horizontal run is half the x gap plus half a thickness so the corners overlap. For
		// start (0,0), end (4,2) and thickness 0.1: line0 at (0,0) with length 2.05, line1 at
		// (2,0) with height 2, line2 at (1.95,2) with length 2.05.
		line0.transform.position = wireStart;
		line0.transform.eulerAngles = new Vector3(0, 0, -90);
		line0.transform.localScale = new Vector3(thickness, ((wireEnd.x - wireStart.x) / 2) + (thickness / 2), 1);
		
		line1.transform.position = wireStart + new Vector3((wireEnd.x - wireStart.x) / 2, 0, 0);
		line1.transform.eulerAngles = new Vector3(0, 0, 0);
		line1.transform.localScale = new Vector3(thickness, (wireEnd.y - wireStart.y),  1);
		
		line2.transform.position = wireStart + new Vector3(((wireEnd.x - wireStart.x) / 2) - (thickness / 2), (wireEnd.y - wireStart.y), 0);
		line2.transform.eulerAngles = new Vector3(0, 0, -90);
		line2.transform.localScale = new Vector3(thickness, ((wireEnd.x - wireStart.x) / 2) + (thickness / 2), 1);
	}
	
	//Conditions for straight wire and three piece wire
	private void WireXLYM () {
		// For start (4,0) and end (0,2): line0 at (4,0) with height 1, line1 at (4.05,1) with
		// scale -4.1, line2 at (0,1) with height 1. The negative scale mirrors the middle segment.
		line0.transform.position = wireStart;
		line0.transform.eulerAngles = new Vector3(0, 0, 0);
		line0.transform.localScale = new Vector3(thickness, (wireEnd.y - wireStart.y) / 2, 1);
		
		line1.transform.position = wireStart + new Vector3(thickness/2, ((wireEnd.y - wireStart.y) / 2), 0);
		line1.transform.eulerAngles = new Vector3(0, 0, -90);
		line1.transform.localScale = new Vector3(thickness, (wireEnd.x - wireStart.x) - thickness,  1);
		
		line2.transform.position = wireStart + new Vector3((wireEnd.x - wireStart.x), ((wireEnd.y - wireStart.y) / 2), 0);
		line2.transform.eulerAngles = new Vector3(0, 0, 0);
		line2.transform.localScale = new Vector3(thickness, (wireEnd.y - wireStart.y) / 2, 1);
	}
	
	//Traces wire from output to input
	public void Connect (Transform newOutputObject, Transform newInputObject, int newOutputIdx) {
		//Setup references
		outputIdx = newOutputIdx;
		outputObject = newOutputObject;
		inputObject = newInputObject;
		
		//Setup monitor
		monitorOutput = outputObject.parent.GetComponent<Node>();
		
		//Render
		FixedUpdate();
	}
	
	//Disconnect this wire and destroy it
	public void Disconnect () {
		Destroy(gameObject);
	}
}
