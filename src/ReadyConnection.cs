using UnityEngine;

/// <summary>
/// Marker sprite shown on a pin; attaching parents it to that pin so it moves with it.
/// </summary>
public class ReadyConnection : MonoBehaviour {
	private SpriteRenderer spriteRenderer;

	void Awake () {
		//Setup sprite renderer
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
	}

	//Attach to transform of connection object and display sprite
	public void Attach (Transform connectionTransform) {
		//Set parent and reset position
		transform.parent = connectionTransform;
		// Reset after reparenting so the marker sits on the pin's origin.
		transform.localPosition = new Vector3(0,0,0);
		
		//Show sprite
		spriteRenderer.enabled = true;
	}
	
	//Detach from the parent transform and hide the sprite
	public void Detach () {
		//Reset parent
		transform.parent = null;
		
		//Hide sprite
		spriteRenderer.enabled = false;
	}	
}
