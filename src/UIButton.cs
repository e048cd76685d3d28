/*
 * One handler for menu buttons, with the action chosen by toggleType in the Inspector: a rating
 * dialog, a purchase dialog, or opening a web page. A purchase button stays interactable only
 * while the game is not unlocked, and this is checked again whenever the settings change. The tap
 * sound plays after every action.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{


	public enum ToggleType { RATE, PURCHASE, MORE_GAMES, FUMETTO }

	public bool disabled = false;
	public ToggleType toggleType;

	public GameObject restoreText;

	void Start()
	{
		// On Android the restore label is hidden.
		if (restoreText != null && Application.platform == RuntimePlatform.Android)
		{
			restoreText.SetActive(false);
		}

		if (toggleType == ToggleType.PURCHASE) {
			// Repeated in OnUpdateSettings, so the button greys out right after an unlock.
			GetComponent<Button>().interactable = !Settings.GetUnlocked();
		}
		Settings.OnUpdateSettings += OnUpdateSettings;
	}

	void OnUpdateSettings()
	{
		if(toggleType == ToggleType.PURCHASE) {
			GetComponent<Button>().interactable = !Settings.GetUnlocked();
		}
	}

	public void ButtonHandler() {
		switch (toggleType)
		{
			case ToggleType.RATE:
				Dialog.instance.ShowDialog(Dialog.TYPE.RATE);
				break;

			case ToggleType.PURCHASE:
				// Where restoreText is shown, the dialog offers the restore as well.
				Dialog.instance.ShowDialog(Application.platform == RuntimePlatform.Android ? Dialog.TYPE.PURCHASE : Dialog.TYPE.PURCHASE_RESTORE);
				break;

			case ToggleType.MORE_GAMES:
				// Opens the page through the platform's default handler for web addresses.
				Application.OpenURL("http://www.studio.example");
				break;
			case ToggleType.FUMETTO:
				Application.OpenURL("https://www.festival.example");
				break;
		}
		SoundManager.instance.PlayTap();
	}

	private void OnDestroy() {
		Settings.OnUpdateSettings -= OnUpdateSettings;
	}
}
