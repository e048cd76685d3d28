/*
 * Skips the logo fades. It waits a second, loads Main additively, and waits for OnLoadLevel(true).
 * It then fades the background out over about half a second and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoaderTest : MonoBehaviour {

	public Material talnotiaMaterial;
	public Material fumettoMaterial;

	public Image backgroundImage;
	public Image fumettoImage;
	public Image talnotiaImage;

	private Color backgroundColor;

	// Use this for initialization
	void Start () {
		backgroundColor = backgroundImage.color;
		StartCoroutine (LoadRoutine ());
		Game.OnLoadLevel += OnLoadLevel;
	}

	IEnumerator LoadRoutine () {
		yield return new WaitForSeconds (1f);
		SceneManager.LoadSceneAsync ("Main", LoadSceneMode.Additive);
		yield return new WaitForSeconds (1f);

		// Polls each frame until OnLoadLevel raises completed set to true.
		while (!loadedLevelReady) {
			yield return null;
		}

		float f = 0;
		while(f < 1) {
			f = Mathf.Clamp01 (f + Time.deltaTime * 2);
			backgroundImage.color = (f * new Color (0, 0, 0, 0) + (1-f) * backgroundColor);
			yield return 0;
		}
		Destroy (gameObject);
	}

	private bool loadedLevelReady;

	/// <summary>
	/// Ignores the false raised when a load starts.
	/// </summary>
	private void OnLoadLevel(bool completed) {
		if (completed) {
			loadedLevelReady = true;
		}
	}

	void OnDestroy () {
		Game.OnLoadLevel -= OnLoadLevel;
	}
}
