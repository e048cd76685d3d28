/*
 * Runs a single modal dialog whose text and up to three buttons are chosen by a TYPE value or a
 * custom message. ShowDialog stores the type and a close callback, fills the text and buttons
 * through a SetupDialog overload, and starts FadeRoutine. After a fade-in, WriteText reveals the
 * text. A button press runs the HitButton method for that button, which acts on the stored type
 * and usually fades the dialog out. The fade-out then hides the panel and calls the stored
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Dialog : MonoBehaviour {

    /// <summary>
    /// Each value that has a case in ShowDialog maps to fixed Language text indices. CUSTOM_MESSAGE
    /// is set only by the string overload of ShowDialog.
    /// </summary>
    public enum TYPE { NONE, NPA, UNDO, DRAWING_LOCKED, PLEASE_WAIT, RATE, RESET, PAY_GATE, PURCHASE, PURCHASE_RESTORE, THANK_YOU_PURCHASE, CUSTOM_MESSAGE, LOCKED_FOLDER, LOCKED_FOLDER_UNLOCK }
    /// <summary>
    /// The HitButton handlers read this to decide what a press does, so it must match the dialog
    /// currently on screen.
    /// </summary>
    private TYPE currentDialogType;

    /// <summary>
    /// Captured once in Start. FadeRoutine tweens between this scale and a flattened copy of it.
    /// </summary>
    private Vector3 defaultScale;

    public Text dialogText;
    public Button button1;
    public Button button2;
    public Button button3;
    public Transform dialogParent;
    public Image backgroundImage;

    public static Dialog instance;
    /// <summary>
    /// Replaced by every ShowDialog call and invoked at the end of a fade-out. The PAY_GATE
    /// handlers for buttons 2 and 3 null it, so closing then calls nothing.
    /// </summary>
    Game.DefaultDelegate dialogCloseCallBack;

    /// <summary>
    /// Lets the SetupDialog overloads restore button 1 after the Color overload has tinted it.
    /// </summary>
    Color defaultButton1Color;

    /// <summary>
    /// Filled once in Start, including inactive children. FadeRoutine disables these graphics
    /// during the tween and re-enables them afterwards.
    /// </summary>
    private List<MaskableGraphic> allUIElements = new List<MaskableGraphic>();

    // Use this for initialization
    void Start() {
        // A second Dialog removes only this component, not its GameObject, and the first instance
        // stays registered.
        if (instance != null) {
            Destroy(this);
            return;
        }
        instance = this;

        defaultButton1Color = button1.GetComponent<Image>().color;

        defaultScale = dialogParent.localScale;

        // Get all joint ui elements. Used for disabeling them during the tween
        foreach (MaskableGraphic graphic in GetComponentsInChildren<MaskableGraphic>(true)) {
            // The dialogParent's own graphic is left out, so the fade never toggles it.
            if (graphic.transform != dialogParent) {
                allUIElements.Add(graphic);
            }
        }

    }

    /// <summary>
    /// The text must be set before the fade starts, because WriteText reads dialogText.text only
    /// when the fade-in ends. Types without a case here (NONE, RESET, CUSTOM_MESSAGE) still notify
    /// Game, but they set up no text and start no fade.
    /// </summary>
    public void ShowDialog(TYPE dialogType, Game.DefaultDelegate callBack) {
        dialogCloseCallBack = callBack;

        currentDialogType = dialogType;
        Debug.Log("Show dialog " + currentDialogType);

        Game.instance.ShowDialog();

        // Stops a running fade or text reveal from the previous dialog, so it cannot overwrite the
        // new text or scale or fire an old close callback.
        StopAllCoroutines();

        switch (currentDialogType) {
            case TYPE.NPA:
                SetupDialog(8, 9, 10);
                StartCoroutine(FadeRoutine(true, false));
                break;

            case TYPE.PLEASE_WAIT:
                SetupDialog(12);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.UNDO:
                SetupDialog(0, 1, 2);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.DRAWING_LOCKED:
                SetupDialog(4, 3);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.PAY_GATE:
                SetupDialog(26, 30, 31, 18);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.PURCHASE:
                SetupDialog(22, 23, 18);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.PURCHASE_RESTORE:
                SetupDialog(22, 23, 24, 18);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.THANK_YOU_PURCHASE:
                SetupDialog(29, 3);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.RATE:
                SetupDialog(15, 16, 17, 18);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.LOCKED_FOLDER:
                SetupDialog(33, 3);
                StartCoroutine(FadeRoutine(true, false));
                break;
            case TYPE.LOCKED_FOLDER_UNLOCK:
                SetupDialog(34, 3);
                Debug.Log("LOCKED_FOLDER_UNLOCK   " + Language.GetText(34));
                StartCoroutine(FadeRoutine(true, false));
                break;
        }
    }

    public void ShowDialog(TYPE dialogType) {
        // Without an explicit callback, closing hands control back to Game.CloseDialogCallback.
        ShowDialog(dialogType, DefaultCloseCallback);
    }

    /// <summary>
    /// Shows literal text instead of a Language index, with a single button whose label comes from
    /// index 3.
    /// </summary>
    public void ShowDialog(string message, Game.DefaultDelegate callBack) {
        dialogCloseCallBack = callBack;
        currentDialogType = TYPE.CUSTOM_MESSAGE;
        Debug.Log("Show dialog " + currentDialogType);
        Game.instance.ShowDialog();

        StopAllCoroutines();
        SetupDialog(message, 3);
        StartCoroutine(FadeRoutine(true, false));
    }

    /// <summary>
    /// All buttons are hidden, so no HitButton handler can close this dialog. PLEASE_WAIT stays up
    /// until another ShowDialog replaces it.
    /// </summary>
    protected void SetupDialog(int dialogTextIndex) {
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);

        dialogText.text = Language.GetText(dialogTextIndex);
    }

    protected void SetupDialog(int dialogTextIndex, int button1TextIndex) {
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);

        // This overload leaves button 1's color as the last setup left it.
        button1.GetComponentInChildren<Text>().text = Language.GetText(button1TextIndex);

        dialogText.text = Language.GetText(dialogTextIndex);
    }

    protected void SetupDialog(int dialogTextIndex, int button1TextIndex, int button2TextIndex) {
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(false);

        // Resets any tint that the Color overload left behind.
        button1.GetComponent<Image>().color = defaultButton1Color;

        dialogText.text = Language.GetText(dialogTextIndex);

        button1.GetComponentInChildren<Text>().text = Language.GetText(button1TextIndex);
        button2.GetComponentInChildren<Text>().text = Language.GetText(button2TextIndex);
    }

    /// <summary>
    /// Same as the three-index overload, except button 1 takes the given color instead of the
    /// cached default.
    /// </summary>
    protected void SetupDialog(int dialogTextIndex, int button1TextIndex, int button2TextIndex, Color button1Color) {
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(false);

        button1.GetComponent<Image>().color = button1Color;

        dialogText.text = Language.GetText(dialogTextIndex);

        button1.GetComponentInChildren<Text>().text = Language.GetText(button1TextIndex);
        button2.GetComponentInChildren<Text>().text = Language.GetText(button2TextIndex);
    }

    protected void SetupDialog(int dialogTextIndex, int button1TextIndex, int button2TextIndex, int button3TextIndex) {
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(true);

        button1.GetComponent<Image>().color = defaultButton1Color;

        dialogText.text = Language.GetText(dialogTextIndex);

        button1.GetComponentInChildren<Text>().text = Language.GetText(button1TextIndex);
        button2.GetComponentInChildren<Text>().text = Language.GetText(button2TextIndex);
        button3.GetComponentInChildren<Text>().text = Language.GetText(button3TextIndex);
    }

    /// <summary>
    /// Shows the message text as-is, so any placeholders in it are only substituted later by
    /// WriteText.
    /// </summary>
    protected void SetupDialog(string message, int button1TextIndex) {
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);

        button1.GetComponentInChildren<Text>().text = Language.GetText(button1TextIndex);

        dialogText.text = message; 
    }


    /// <summary>
    /// PlayTap runs both on entry and after the switch. Cases that return early skip the fade-out.
    /// </summary>
    public void HitButton1() {
        Debug.Log("Select button 1. " + currentDialogType);
        SoundManager.instance.PlayTap();
        switch (currentDialogType) {
            case TYPE.RATE:

                if(Application.platform == RuntimePlatform.Android) {
				    Application.OpenURL("market://details?id=com.example.paintshot");
				} else {
                    Application.OpenURL("http://itunes.com/apps/Paintshot");
				}

                Settings.SetRatedInStore();

                break;
            case TYPE.PURCHASE:
            case TYPE.PURCHASE_RESTORE:
                // Calling ShowDialog replaces the current type and callback with PLEASE_WAIT and
                // the default callback. The return skips the fade-out, so the wait dialog stays on
                // screen while the purchase runs.
                Dialog.instance.ShowDialog(TYPE.PLEASE_WAIT);
                InAppPurchases.instance.BuyNonConsumable();
                return;
            case TYPE.PAY_GATE:
                Dialog.instance.ShowDialog(TYPE.PLEASE_WAIT);
                InAppPurchases.instance.BuyNonConsumable();
                return;
            case TYPE.NPA:
                Settings.SetNPA(Settings.NPA_ALLOW);
                AnalyticsManager.instance.SetNPA(true);
                break;
            case TYPE.UNDO:
                Game.instance.RestartDrawing();
                break;
            case TYPE.THANK_YOU_PURCHASE:
                break;
        }

        StartCoroutine(FadeRoutine(false, false));
        SoundManager.instance.PlayTap();
    }

    public void HitButton2() {
        Debug.Log("Select button 2. " + currentDialogType);
        SoundManager.instance.PlayTap();
        switch (currentDialogType) {
            case TYPE.PURCHASE_RESTORE:
                InAppPurchases.instance.RestorePurchases();

                // This starts the fade-out and returns, so the shared fade after the switch does not
                // start a second one.
                StartCoroutine(FadeRoutine(false, false));

                return;
            case TYPE.NPA:
                Settings.SetNPA(Settings.NPA_DECLINE);
                AnalyticsManager.instance.SetNPA(false);
                break;
            case TYPE.RATE:
                Application.OpenURL("mailto:support@studio.example");
                break;
            case TYPE.PAY_GATE:
                Ads.instance.ShowAd();
                // Clearing the callback means the fade-out closes the dialog without calling
                // whoever opened the pay gate.
                dialogCloseCallBack = null;
                break;
        }

        StartCoroutine(FadeRoutine(false, false));
        SoundManager.instance.PlayTap();
    }

    public void HitButton3() {
        Debug.Log("Select button 3. " + currentDialogType);
        SoundManager.instance.PlayTap();
        switch (currentDialogType) {
            case TYPE.PAY_GATE:
                // Looks up the Menu at press time and toggles it. The callback is then cleared
                // just as for button 2.
                FindObjectOfType<Menu>().ToggleMenuHandler();
                dialogCloseCallBack = null;
                break;
        }

        StartCoroutine(FadeRoutine(false, false));
        SoundManager.instance.PlayTap();
    }

    /// <summary>
    /// Fade-in activates the panel and background, then grows the panel's scale and darkens the
    /// background. Fade-out runs in reverse, hides both, and then calls the close callback.
    /// </summary>
    protected IEnumerator FadeRoutine(bool fadeIn, bool instantaneous) {
        if (fadeIn) {
            dialogParent.gameObject.SetActive(true);
            backgroundImage.gameObject.SetActive(true);
        }

        // For example, with defaultScale (1,1,1) a fade-in goes from (1,0.05,0) to (1,1,1), and a
        // fade-out goes the other way.
        Vector3 originScale = fadeIn ? new Vector3(defaultScale.x, 0.05f, 0) : defaultScale;
        Vector3 targetScale = fadeIn ? defaultScale : new Vector3(defaultScale.x, 0.05f, 0);

        float originBackgroundAlpha = fadeIn ? 0 : 0.7f;
        float targetBackgroundAlpha = fadeIn ? 0.7f : 0;

        // When instantaneous, t starts at 1, the loop is skipped, and the target scale is applied
        // at once.
        float t = instantaneous ? 1 : 0;

        // The background stays enabled because its alpha is what animates. Every other child
        // graphic is hidden until the panel reaches full size.
        foreach (MaskableGraphic graphic in allUIElements) {
            if (graphic != backgroundImage)
                graphic.enabled = false;
        }

        while (t < 1) {
            // Advancing by three times deltaTime makes the tween last about a third of a second.
            // Clamp01 keeps the final step from overshooting the easing curve.
            t += Time.deltaTime * 3;
            float easeT = EasingCurves.easeInOutQuint(0, 1, Mathf.Clamp01(t));
            dialogParent.localScale = (1-easeT)*originScale + easeT*targetScale;

            float bgAlpha = (1 - easeT) * originBackgroundAlpha + easeT * targetBackgroundAlpha;
            // The background is always black. Only its alpha moves between 0 and 0.7.
            backgroundImage.color = new Color(0, 0, 0, bgAlpha);

            yield return 0;
        }

        // Ensure targetScale in any case
        dialogParent.localScale = targetScale;

        // This also re-enables the background, which was never disabled.
        foreach (MaskableGraphic graphic in allUIElements) {
            graphic.enabled = true;
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(dialogParent as RectTransform); // Ensures probably positions in any case (it triggered a bug before)

        if (!fadeIn) {
            dialogParent.gameObject.SetActive(false);
            backgroundImage.gameObject.SetActive(false);

            // The callback runs after the panel is deactivated, so it can open another dialog
            // straight away.
            if (dialogCloseCallBack != null)
                dialogCloseCallBack();
        } else if (!instantaneous) {
            // The text reveal starts only after an animated fade-in, never after a fade-out or an
            // instant one.
            StartCoroutine(WriteText());
        }
    }

    private void DefaultCloseCallback() {
        Game.instance.CloseDialogCallback();
    }

    /// <summary>
    /// Substitutes the placeholders, then reveals the text four characters at a time, one step
    /// every 3/90 seconds. Each step wraps the revealed part in black and the rest in white.
    /// </summary>
    IEnumerator WriteText() {
        string originalText = dialogText.text;

        if (originalText.Contains("$$$")) {
            // The price string comes from InAppPurchases at reveal time, not when the dialog was
            // set up.
            string priceString = InAppPurchases.instance.GetProductPriceString();
            originalText = originalText.Replace("$$$", priceString);
        }
        if (originalText.Contains("!!!")) {
            originalText = originalText.Replace("!!!", "" + Settings.FREE_LEVELS);
        }
        if (originalText.Contains("NUM")) {
            originalText = originalText.Replace("NUM", "" + Settings.GetCompletedLevelCount());
        }

        // For example, "Hello" gives i = 0 (all white), then i = 4 ("Hell" black, "o" white). The
        // loop ends at i = 8, and the line after it shows the whole text.
        for (int i = 0; i < originalText.Length; i += 4) {
            i = Mathf.Min(i, originalText.Length-1);

			string firstHalf = originalText.Substring(0, i);
            string secondHalf = originalText.Substring(i, originalText.Length - i);

            string newText = "<color=black>" + firstHalf + "</color><color=white>" + secondHalf + "</color>";

            dialogText.text = newText;
            yield return new WaitForSeconds(3.0f / 90);
        }
        // The final text carries no color tags, so it shows in the Text component's own color.
        dialogText.text = originalText;
        yield return 0;
    }

}
