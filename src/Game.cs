/*
 * Runs the level flow through static state and events. Start resumes the level saved under the
 * last level name, or the file named "One" when nothing is saved, and runs LoadLevelRoutine. That
 * routine may show a dialog or hold at the pay gate until a purchase or ad callback clears
 * waitForPayWall. It then loads the image and raises OnLoadLevel(false). A win marks the loaded
 * file complete, waits, and then either loads the next file or returns to the menu at the folder
 * level. Dialog and purchase callbacks restore State from savedState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour {
	public enum GameState {PLAYING, PAUSE_MENU, OPTIONS, GAME_OVER, WIN, LOADING, DIALOG}

	public delegate void GameOver();
	public delegate void ChangeState (GameState newGameState);
	public delegate void LoadLevel(bool completed);
	public delegate void DefaultDelegate();

	/// <summary>
	/// The first Game to start claims this; any later one destroys its own component.
	/// </summary>
	public static Game instance;

	public static GameState State;
	/// <summary>
	/// Counts loads in this session and rises only after the gate checks, so they see the count
	/// before this load. For example, the first load sees 0 and never shows the pay gate, while the
	/// sixth load sees 5.
	/// </summary>
	public static int LevelIndex;

	public static event ChangeState OnChangeState;
	public static event LoadLevel OnLoadLevel;
	public static event GameOver OnGameOver;

	public File file { get; private set; }
	public bool levelReady { get; private set; }

	private bool debugAcceleratedWin = false;
	private bool showUnlockHiddenFolderDialog = false;

	void Start () {
		if(instance != null) {
			// Removes only this component, not its GameObject.
			Destroy (this);
			return;
		}

		instance = this;

		Application.targetFrameRate = 60;

		string lastLevelPath = Settings.GetLastLevelName ();
		Debug.Log ("Last loaded level path: " + lastLevelPath);
		File loadFile = null;
		// The empty string is the PlayerPrefs default when no level was ever saved.
		if (lastLevelPath == "") {
			loadFile = FileHandler.instance.NameToFile ("One");
		} else {
			loadFile = FileHandler.instance.NameToFile (lastLevelPath);
		}
		StartCoroutine (LoadLevelRoutine (loadFile));
	}

	public void CallLoadLevel(File file) {
		StartCoroutine (LoadLevelRoutine (file));
	}

	public void CallGameOver() {
		Debug.Log ("Game over");
		StartCoroutine (GameOverRoutine ());
		// StartCoroutine runs GameOverRoutine up to its first yield, so State is already GAME_OVER
		// when handlers run.
		OnGameOver ();
	}

	public void RestartDrawing() {
		Level.instance.LoadLevel (false);
		State = GameState.PLAYING;
	}

	private IEnumerator GameOverRoutine () {
		State = GameState.GAME_OVER;
		levelReady = false;
		yield return new WaitForSeconds (0.5f);
		Level.instance.LoadLevel (false);
		State = GameState.PLAYING;
	}

	private IEnumerator LoadLevelRoutine (File file) {
		State = GameState.LOADING;

		int completedLevels = Settings.GetCompletedLevelCount ();

		// The pay gate checks every fifth load, once FREE_LEVELS (20) levels are completed and the
		// game is not unlocked.
		int lockedFolderLevelNo = 5;
		Debug.Log ("Start loading. Level count: " + completedLevels + "  Level index: " + LevelIndex);
		// A pending hidden-folder dialog takes precedence and skips the gate checks for this load.
		if (showUnlockHiddenFolderDialog) {
			Dialog.instance.ShowDialog (Dialog.TYPE.LOCKED_FOLDER_UNLOCK, null);
			showUnlockHiddenFolderDialog = false;
		} else if (completedLevels >= Settings.FREE_LEVELS && !Settings.GetUnlocked () && LevelIndex > 0 && LevelIndex % lockedFolderLevelNo == 0) {
			Debug.Log ("Show pay wall");
			Dialog.instance.ShowDialog (Dialog.TYPE.PAY_GATE);
			waitForPayWall = true;
			// Polls once per frame until RewardAdCallback or PurchaseFinishedCallbackSuccess
			// clears the flag.
			while (waitForPayWall) {
				yield return 0;
			}
		} else if(completedLevels > Settings.FREE_LEVELS && LevelIndex % 11 == 0) {
			PaperPlaneTools.RateBox.Instance.Show ();
		}


		Debug.Log ("Loading level: " + file.filename);

		// Stores the name so the next Start resumes here.
		Settings.SetLastLevelPath (file.name);
		this.file = file;

		LevelIndex++;

		levelReady = true;

		yield return StartCoroutine (FileHandler.instance.LoadImage(file));

		if (OnLoadLevel != null) {
			// false means loading has started. The true value comes later from
			// CallLoadLevelCompleted.
			OnLoadLevel (false);
		}

		State = GameState.PLAYING;

		yield return 0;

	}

	public void CallLoadLevelCompleted() {
		Debug.Log ("Level load completed.");
		OnLoadLevel (true);
	}

	public void CallWin() {
		Debug.Log ("Calling win.");
		// Ignores repeated wins so the file is completed and the next level loaded only once.
		if (State != GameState.PLAYING) {
			return;
		}
		State = GameState.WIN;
		levelReady = false;
		FileHandler.instance.loadedFile.Complete();
		OnChangeState (State);
		StartCoroutine (CallWinDelayed ());
	}

	public void CallWinAndUnlockHiddenFolder() {
		if (!Settings.GetHiddenFolderUnlocked ()) {
			// Set only the first time. The next LoadLevelRoutine shows the dialog and clears the
			// flag.
			showUnlockHiddenFolderDialog = true;
			Settings.SetHiddenFolderUnlocked (true);
		}
		CallWin ();
	}

	public void CallWinAccelerated () {
		debugAcceleratedWin = true;
		CallWin ();
	}

	private IEnumerator CallWinDelayed () {
		// The two-second pause is skipped once after CallWinAccelerated, and the flag is then
		// reset.
		if (!debugAcceleratedWin) {
			yield return new WaitForSeconds (2f);
		}
		debugAcceleratedWin = false;
		File nextFile = FileHandler.instance.loadedFile.nextFile;
		// This was the last file in its folder. The folder is completed if every entry is done,
		// and the menu opens at the folder's parent.
		if (nextFile == null) {
			State = GameState.PLAYING;
			if(FileExplorerLine.CheckFolderCompleted(FileHandler.instance.loadedFile.parent)) {
				FileHandler.instance.loadedFile.parent.Complete();
			}
			FindObjectOfType<Menu> ().ToggleMenuHandler (FileHandler.instance.loadedFile.parent.parent);
		} else {
			yield return StartCoroutine (LoadLevelRoutine (nextFile));
		}

	}

	public void ToggleMenuCallback() {
		if (State != GameState.PAUSE_MENU) {
			State = GameState.PAUSE_MENU;
		} else {
			State = GameState.PLAYING;
		}
		if (OnChangeState != null) {
			OnChangeState (State);
		}
		
	}

	private GameState savedState;

	public void ShowDialog() {
		// A second call is ignored, so savedState keeps the state from before the first dialog.
		if (State == GameState.DIALOG) {
			return;
		}
		savedState = State;
		State = GameState.DIALOG;
	}

	public void CloseDialogCallback() {
		State = savedState;
	}

	public void ToggleOptions() {
		if (State != GameState.OPTIONS) {
			State = GameState.OPTIONS;
		} else {
			// Leaving options always goes back to the pause menu.
			State = GameState.PAUSE_MENU;
		}
		if (OnChangeState != null) {
			OnChangeState (State);
		}

	}

	private bool waitForPayWall;

	public void RewardAdCallback() {
		waitForPayWall = false;
	}

	public void PurchaseFinishedCallbackSuccess() {
		Debug.Log ("Back to " + savedState);
		// A purchase started from options returns there. Otherwise it releases the pay gate wait.
		if (savedState == GameState.OPTIONS) {
			State = savedState;
		} else {
			waitForPayWall = false;
		}
	}

	public void PurchaseFinishedCallbackFailed() {
		if (savedState == GameState.OPTIONS) {
			State = savedState;
		} else {
			// Reopens the gate, so LoadLevelRoutine keeps waiting.
			Dialog.instance.ShowDialog (Dialog.TYPE.PAY_GATE);
		}
	}

}
