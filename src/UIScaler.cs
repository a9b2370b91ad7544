using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the canvas scale proportional to the larger screen dimension.
/// </summary>
public class UIScaler : MonoBehaviour {
	private int lastHeight;
	
	// Use this for initialization
	void Start () {
		//Scale on start
		ScaleChange();
	}
	
	//Rescales the canvas to the current screen size
	void ScaleChange () {
		//Use max dimension
		int height = Mathf.Max(Screen.height, Screen.width);
		
		//Find factor and set
		GetComponent<CanvasScaler>().scaleFactor = height / 909f;
	
	}
	
	// Update is called once per frame
	void Update () {
		//Check if the larger screen dimension has changed and call scalechange if it has
		if (lastHeight != Mathf.Max(Screen.height, Screen.width)) {
			ScaleChange();
		}
		
		//Update last height
		lastHeight = Mathf.Max(Screen.height, Screen.width);
	}
}
