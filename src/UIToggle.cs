/*
 * Switch control bound to one setting, either sound effects or the data-sharing choice. OnEnable
 * reads the stored value and snaps the knob and colors to it. Toggle is accepted only in the
 * options state: it flips and saves the value, then animates. A disabled toggle is greyed out and
 * ignores taps, and subclasses can react through ToggleHandler after the value is saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIToggle : MonoBehaviour
{
	public bool disabled = false;

	public enum ToggleType {  SFX, SHARE_DATA }

	public Image toggleImage;
	public Color activeColor;
	public Color inactiveColor;

	public ToggleType toggleType;
	public bool isOn;
	float knobX;

	void OnEnable()
	{
		// A disabled toggle skips reading the setting, and its knob stays where it is.
		if (disabled) {
			Disable();
			return;
		}


		switch (toggleType)
		{
			case ToggleType.SFX:
				isOn = Settings.GetSFXOn();
				break;

			case ToggleType.SHARE_DATA:
				// On only for NPA_ALLOW, so both the unset and the declined choice show as off.
				isOn = Settings.GetNPA() == Settings.NPA_ALLOW;
				break;
		}

        // With animate false, t starts at 1 and the loop is skipped, so the knob and colors jump
        // straight to the end state.
        StartCoroutine(UpdateGraphics(false));
	}

    void Disable()
    {
        // set hitbox clickable == false
        Button button = GetComponent<Button>();
        button.interactable = false;
        // set text color == disabled
        GetComponentInParent<Text>().color = button.colors.disabledColor;
        // set toggle image color == disabled
        toggleImage.color = button.colors.disabledColor;
    }

    /// <summary>
    /// Empty hook, called after the setting is saved.
    /// </summary>
    protected virtual void ToggleHandler() { }

	public void Toggle()
	{
        if( Game.State == Game.GameState.OPTIONS && !disabled)
		{
			isOn = !isOn;

            switch (toggleType)
            {
                case ToggleType.SFX:
                    Settings.SetSFXOn(isOn);
                    break;

                case ToggleType.SHARE_DATA:
                    // On saves NPA_ALLOW and off saves NPA_DECLINE, so a toggle never sets the
                    // choice back to unset.
                    Settings.SetNPA(isOn ? Settings.NPA_ALLOW : Settings.NPA_DECLINE);
                    break;
            }


			SoundManager.instance.PlaySFXId(2, 0.3f, false);

            // Stops any animation still running, so two coroutines don't write the same knob and
            // colors.
            StopAllCoroutines();
            StartCoroutine(UpdateGraphics(true));

            ToggleHandler();
            SoundManager.instance.PlayTap();
        }
	}

	IEnumerator UpdateGraphics(bool animate)
	{
        // The knob sits at +x when on and -x when off, reusing the size of its x when first read. A
        // knob starting at x = 0 never moves.
        if (knobX == 0) knobX = Mathf.Abs(toggleImage.rectTransform.anchoredPosition.x);
        float posX = knobX;
        if (!isOn) posX = -posX;

        Vector2 origin = toggleImage.rectTransform.anchoredPosition;
        Vector2 destination = new Vector2(posX, toggleImage.rectTransform.anchoredPosition.y);
        // The colors run from the opposite state's color to the new state's color.
        Color originColor = isOn ? inactiveColor : activeColor;
        Color destinationColor = !isOn ? inactiveColor : activeColor;


        float t = animate ? 0 : 1;
        // Includes inactive children. Every graphic except one named "hitbox" is recolored.
        MaskableGraphic[] allElements = GetComponentsInChildren<MaskableGraphic>(true);
        while (t < 1f) {

            // A rate of 4 makes the animation last about a quarter of a second.
            t = Mathf.Clamp01(t + Time.deltaTime * 4);
            float v = Menu.DefaultEase(t);
            

            toggleImage.rectTransform.anchoredPosition = (1-v) * origin + v * destination;
            foreach(MaskableGraphic g in allElements) {
                if (g.name != "hitbox")
                {
                    g.color = (1 - v) * originColor + v * destinationColor;
                }
            }
            yield return 0;
        }

        toggleImage.rectTransform.anchoredPosition = destination;
        foreach (MaskableGraphic g in allElements)
        {
            if (g.name != "hitbox")
            {
                g.color = destinationColor;
            }
        }
	}

}
