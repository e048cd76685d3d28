/*
 * Shows one of two localized strings depending on whether the game is unlocked, and refreshes it
 * whenever the menu toggles or the settings change.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuStatusText : MonoBehaviour
{
    Text text;

    public int textID;
    public int textIDUnlocked;
    

    void Start()
    {
        text = GetComponent<Text>();


        Menu.OnToggleMenu += OnToggleMenu;
        Settings.OnUpdateSettings += OnUpdateSettings;

        UpdateText();

    }


    void UpdateText() {
        // textIDUnlocked is used while Settings.GetUnlocked() is true, and textID otherwise.
        text.text = Settings.GetUnlocked() ? Language.GetText(textIDUnlocked) : Language.GetText(textID);
    }

    void OnUpdateSettings()
    {
        UpdateText();
    }

    private void OnToggleMenu(bool menuOn)
    {
        UpdateText();
    }


    private void OnDestroy()
    {
        Menu.OnToggleMenu -= OnToggleMenu;
        Settings.OnUpdateSettings -= OnUpdateSettings;
    }

}
