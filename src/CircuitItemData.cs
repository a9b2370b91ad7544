/*
 * One entry in a circuit list that attaches itself under CircuitListContent, forwards its button
 * click to Main with its circuit name, and lays itself out when Initialize sets its label, icon
 * and row.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircuitItemData : MonoBehaviour {
	public string CircuitName = string.Empty;
	public Sprite circuitIcon;
	public Sprite recoveryIcon;
	private Main main;
	private RectTransform rectTransform;

	// Use this for initialization
	public void Awake () {
		gameObject.transform.SetParent (GameObject.Find ("CircuitListContent").transform);
		gameObject.GetComponent<Button> ().onClick.AddListener (Click);
		main = GameObject.Find ("Main Camera").GetComponent<Main> ();
	}

	public void Click () {
		// Sends whatever name Initialize stored.
		main.LoadCircuitClick (CircuitName);
	}

	public void Initialize (string newName, int index) {
		CircuitName = newName;
		transform.FindChild ("CircuitName").GetComponent<Text> ().text = newName;
		// Only these two spellings get the recovery icon.
		if (newName == "Recovery" || newName =="recovery")
			transform.FindChild ("Icon").GetComponent<Image> ().sprite = recoveryIcon;
		rectTransform = gameObject.GetComponent<RectTransform> ();

		// Rows are 80 units apart, so index 3 sits at y = -240.
		rectTransform.anchoredPosition = new Vector2 (0f, -index * 80);

		// Zero left and right offsets put both edges on the anchors.
		rectTransform.offsetMin = new Vector2 (0f, rectTransform.offsetMin.y);
		rectTransform.offsetMax = new Vector2 (0f, rectTransform.offsetMax.y);

		rectTransform.localScale = new Vector3 (1f, 1f, 1f);
	}
}
