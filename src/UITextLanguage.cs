/*
 * Sets its Text to the localized string for ID once, in Start, upper-cased unless upperCase is
 * cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextLanguage : MonoBehaviour
{
	public int ID;
	public bool upperCase = true;
	// Use this for initialization
	void Start()
	{
		GetComponent<Text>().text = upperCase ? Language.GetText(ID).ToUpper() : Language.GetText(ID);
	}
}
