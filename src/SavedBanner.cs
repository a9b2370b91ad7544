using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Save confirmation that hides itself two seconds after Show.
/// </summary>
public class SavedBanner : MonoBehaviour {
	public Image Background;
	public Image Banner;
	public Text BannerText;
	
	private float hideTimer;
	
	// Update is called once per frame
	void Update () {
		//Monitor ui timer
		if (hideTimer > 0) {
			//Decrement timer
			hideTimer -= Time.deltaTime;

			//Check if time has elapsed and hide if it has
			if (hideTimer <= 0) {
				Background.enabled = false;
				Banner.enabled = false;
				BannerText.enabled = false;
			}
		}
	}

	public void Show () {
		//Start timer and show images
		hideTimer = 2.0f;
		Background.enabled = true;
		Banner.enabled = true;
		BannerText.enabled = true;
	}
}
