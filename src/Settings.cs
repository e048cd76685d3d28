/*
 * Wraps PlayerPrefs keys for progress, last level, sound, ad consent, rating, hints and unlock
 * flags. The setters for sound, NPA, both unlocks and DeleteAll raise OnUpdateSettings.
 */
using UnityEngine;

public static class Settings  {
	
	public static event UpdateSettings OnUpdateSettings;

	public delegate void UpdateSettings ();

	private static bool dataLoaded = false;

	public const int NPA_NOT_SET = 0;
	public const int NPA_ALLOW = 1;
	public const int NPA_DECLINE = 2;

	/// <summary>
	/// Game compares the completed count with this to decide on the pay gate and the rating prompt.
	/// </summary>
	public const int FREE_LEVELS = 20;

	public static int GetCompletedLevelCount () {
		return PlayerPrefs.GetInt ("dataCompletedLevelCount", 0);
	}

	/// <summary>
	/// Overwrites the count without touching the per-level keys.
	/// </summary>
	public static void DebugSetCompletedLevelCount (int i) {
		PlayerPrefs.SetInt ("dataCompletedLevelCount", i);
	}

	public static void SetLevelCompleted (string levelPath) {
		// The per-level key makes a repeat completion a no-op. Completing "One" twice adds 1, not
		// 2.
		if (!PlayerPrefs.HasKey ("dataLevel_" + levelPath)) {
			PlayerPrefs.SetInt ("dataLevel_" + levelPath, 1);
			int level = PlayerPrefs.GetInt ("dataCompletedLevelCount", 0);
			PlayerPrefs.SetInt ("dataCompletedLevelCount", level + 1);
		}
	}

	public static bool GetLevelCompleted (string levelName) {
		return PlayerPrefs.HasKey ("dataLevel_" + levelName);
	}

	public static void SetLastLevelPath (string levelPath) {
		PlayerPrefs.SetString ("dataLastLevel", levelPath);
	}

	public static string GetLastLevelName () {
		return PlayerPrefs.GetString ("dataLastLevel", "");
	}

	public static bool GetSFXOn () {
		// Sound is on when the key is absent.
		return PlayerPrefs.GetInt ("dataSFXOn", 1) == 1;
	}

	public static void SetSFXOn (bool b) {
		int i = b ? 1 : 0;
		PlayerPrefs.SetInt ("dataSFXOn", i);
		if (OnUpdateSettings != null) {
			OnUpdateSettings ();
		}
	}

	public static int GetNPA () {
		// Defaults to NPA_ALLOW, so NPA_NOT_SET appears only if stored explicitly.
		return PlayerPrefs.GetInt ("dataNPA", NPA_ALLOW);
	}

	public static void SetNPA (int i) {
		PlayerPrefs.SetInt ("dataNPA", i);
		if (OnUpdateSettings != null) {
			OnUpdateSettings ();
		}
	}

	public static void SetRatedInStore () {
		PlayerPrefs.SetInt ("dataRatedInStore", 10);
	}

	public static bool GetRatedInStore (int i) {
		// Only the key's presence matters; the stored value and the parameter are not read.
		return PlayerPrefs.HasKey ("dataRatedInStore");
	}

	public static void SetEraserHintCompleted () {
		PlayerPrefs.SetInt ("dataEraserHintCompleted", 1);
	}

	public static bool GetEraserHintCompleted () {
		return PlayerPrefs.HasKey ("dataEraserHintCompleted");
	}

	public static bool GetUnlocked () {
		// Unlocked only when the stored string matches the exact marker SetUnlocked writes. Any
		// other value counts as locked.
		return PlayerPrefs.GetString ("dataUnlocked") == "o89(C!wivbW";
	}

	public static void SetUnlocked (bool unlock) {
		if (unlock) {
			PlayerPrefs.SetString ("dataUnlocked", "o89(C!wivbW");
		} else {
			// Locking deletes the key rather than storing another value.
			PlayerPrefs.DeleteKey ("dataUnlocked");
		}
		if (OnUpdateSettings != null) {
			OnUpdateSettings();
		}
	}

	public static bool GetHiddenFolderUnlocked () {
		return PlayerPrefs.GetString ("dataHiddenFolderUnlocked") == "298DKLsl-";
	}

	public static void SetHiddenFolderUnlocked (bool unlock) {
		if (unlock) {
			PlayerPrefs.SetString ("dataHiddenFolderUnlocked", "298DKLsl-");
		} else {
			PlayerPrefs.DeleteKey ("dataHiddenFolderUnlocked");
		}
		if (OnUpdateSettings != null) {
			OnUpdateSettings();
		}
	}


	public static void DeleteAll () {
		// Wipes every key, including progress, the last level and both unlocks.
		PlayerPrefs.DeleteAll ();
		if (OnUpdateSettings != null) {
			OnUpdateSettings ();
		}
	}
}
