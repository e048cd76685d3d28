/*
 * Plays the startup splash. It fades the background in from black and fades the two logo materials
 * in one after the other. It then loads the Main scene additively and waits for Game to raise
 * OnLoadLevel(true). Finally it fades the overlay out and destroys itself. It subscribes in Start
 * and unsubscribes in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loader : MonoBehaviour {

	public Material talnotiaMaterial;
	public Material fumettoMaterial;

	public Image backgroundImage;
	public Image fumettoImage;
	public Image talnotiaImage;

	private Color backgroundColor;

	// Use this for initialization
	void Start () {
		// Keeps the inspector color as the target of the first fade and the start of the last.
		backgroundColor = backgroundImage.color;
		StartCoroutine (LoadRoutine ());
		Game.OnLoadLevel += OnLoadLevel;
	}

	IEnumerator LoadRoutine () {
		talnotiaMaterial.SetFloat ("_Fade", 0f);
		fumettoMaterial.SetFloat ("_Fade", 0f);

		float f = 0;
		while(f < 1) {
			// f grows by frame time, so each loop takes about one second.
			f = Mathf.Clamp01 (f + Time.deltaTime);
			backgroundImage.color = ((1-f) * new Color (0, 0, 0, 1) + (f) * backgroundColor);
			yield return 0;
		}

		f = 0;
		while(f < 1) {
			f = Mathf.Clamp01 (f + Time.deltaTime);
			talnotiaMaterial.SetFloat ("_Fade", f);
			yield return 0;
		}

		f = 0;
		yield return new WaitForSeconds (0.5f);
		while(f < 1) {
			f = Mathf.Clamp01 (f + Time.deltaTime);
			fumettoMaterial.SetFloat ("_Fade", f);
			yield return 0;
		}
		// Cleared before the scene load so only a completion raised after this point ends the
		// wait.
		loadedLevelReady = false;
		SceneManager.LoadSceneAsync ("Main", LoadSceneMode.Additive);
		yield return new WaitForSeconds (1f);

		while (!loadedLevelReady) {
			yield return null;
		}

		// Stops this camera clearing so the Main scene shows beneath the fading overlay.
		GetComponent<Camera> ().clearFlags = CameraClearFlags.Nothing;
		f = 0;

		while(f < 1) {
			// The doubled rate makes this fade last about half a second.
			f = Mathf.Clamp01 (f + Time.deltaTime * 2);
			backgroundImage.color = (f * new Color (0, 0, 0, 0) + (1-f) * backgroundColor);
			fumettoImage.color = (f * new Color (0, 0, 0, 0) + (1-f) * new Color (1, 1, 1, 1));
			talnotiaImage.color = (f * new Color (0, 0, 0, 0) + (1-f) * new Color (1, 1, 1, 1));
			yield return 0;
		}
		Destroy (gameObject);
	}

	private bool loadedLevelReady;

	/// <summary>
	/// Only true counts. The false raised when loading starts is ignored.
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
