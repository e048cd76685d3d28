/*
 * Loads localized strings once from an XML resource chosen by the system language: German, or
 * English for all others. The content of each text element is stored in document order into a
 * fixed array. GetText and GetLanguage call Init lazily on first use.
 */
using System.Xml;
using UnityEngine;

public static class Language  {
	/// <summary>
	/// Index order follows the order of text elements in the file, with room for 80 entries.
	/// </summary>
	private static string[] text = new string[80];
	private static string language;
	private static bool isReady = false;

	public static void Init () {
		SystemLanguage systemLanguage = Application.systemLanguage;
		if (systemLanguage == SystemLanguage.German) { // German
			language = "german";
		} else { // Other languages
			language = "english";
		}
		string languagePath = "Languages/" + language;
		Debug.Log ("Reading language file: " + languagePath);
		TextAsset xmlText = Resources.Load (languagePath) as TextAsset;
		int i = 0;
		if (xmlText != null) {
			XmlTextReader reader = new XmlTextReader (new System.IO.StringReader (xmlText.text));
			reader.XmlResolver = null;
			while (reader.Read()) {
				if (reader.Name == "text") {
					text[i++] = reader.ReadString ();
					// Lets the XML carry rich-text tags in square brackets, so "[b]Hi[/b]" becomes
					// "<b>Hi</b>".
					text [i - 1] = text [i - 1].Replace ("[", "<");
					text [i - 1] = text [i - 1].Replace ("]", ">");
				}
			}
		} else {
			Debug.Log ("xmlText not found.");
		}
		// Set even when the resource is missing, so every slot stays null and Init is not retried.
		isReady = true;
	}

	public static string GetText (int index) {
		if (!isReady) {
			Init ();
		}
		return text [index];

	}

	public static string GetLanguage () {
		if (!isReady) {
			Init ();
		}
		return language;
	}

}
