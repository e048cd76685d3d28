/*
 * Measures the diagonal in inches from pixel size and dpi, and allows landscape autorotation only
 * from 7 inches up.
 */
using UnityEngine;

public class ScreenRotation : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// For example, 1080x1920 at 440 dpi gives about 2203 / 440 ≈ 5.0, so smartphone mode. A
		// dpi of 0 yields infinity, which selects tablet mode.
		float diagonal = Mathf.Sqrt ((Screen.width * Screen.width) + (Screen.height * Screen.height)) / Screen.dpi;
		Debug.Log ("Screen diagonal: " + diagonal);
		if (diagonal < 7f) { // not tablet
			Debug.Log ("Smartphone mode.");
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
		} else {
			Debug.Log ("Tablet mode.");
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
		}
	}
}
