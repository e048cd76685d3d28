using UnityEngine;

/// <summary>
/// Holds the colour that marks the current line in the file explorer. The first instance becomes
/// the static singleton and later ones remove themselves.
/// </summary>
public class MainColor : MonoBehaviour {

	public static MainColor instance;

	public Color selectColor;

	void Awake() {
		if (instance != null) {
			Destroy(this);
			return;
		}
		instance = this;
	}
}
