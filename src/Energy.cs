/*
 * Tracks the player's remaining turns as a float between 0 and MAX_ENERGY and shows it as two fill
 * circles and two number labels. A level load resets it to the file's turn count and animates the
 * bar slowly. Each Controls release costs one turn and animates the bar quickly, unless the level
 * has infinite turns. Undo restores the file's turns. Substract and Round adjust the value from
 * outside and redraw at once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Energy : MonoBehaviour {

    public Color redColor;
    public Color originalColor;

    public static Energy instance;

    /// <summary>
    /// The text displayed in the end
    /// </summary>
    public Text text;

    public Text hudText;

    public Image energyCircle;
    public Image energyCircleFull;
    public Image energyCircleHUD;

    /// <summary>
    /// The fill amount is energy divided by this value, so 6 turns fill half the circle.
    /// </summary>
    private const float MAX_ENERGY = 12;

    public float energy { get; private set; }

    void Start () {
        if(instance != null) {
            Destroy(this);
            return;
        }

		instance = this;
	    // This is only the starting value. The first completed level load overwrites it.
	    energy = 8;

        originalColor = energyCircleFull.color;

        Controls.OnRelease += OnRelease;
        Controls.OnTouch += OnTouch;

        Game.OnLoadLevel += OnLoadLevel;
        Menu.OnUndo += OnUndo;
	}

    void OnLoadLevel(bool completed) {
        // Loads with completed false leave energy and the bar untouched.
        if (completed) { // Happens when starting a new level (completed = true)
            energy = FileHandler.instance.loadedFile.turns;

            // The label stays blank until UpdateEnergyBar finishes and calls UpdateUI.
            text.text = "";
            StopAllCoroutines();
            StartCoroutine(UpdateEnergyBar(1));
        }
    }

    /// <summary>
    /// Eases the fill from its current amount to energy / MAX_ENERGY. Speed 1 takes about a second,
    /// and speed 10 about a tenth of one.
    /// </summary>
    IEnumerator UpdateEnergyBar(float speed) {
        float t = 0f;
        float originWidth = energyCircle.fillAmount;
        float targetWidth = energy / MAX_ENERGY;
        // The full circle turns redColor once energy is 1 or lower.
        energyCircleFull.color = energy > 1 ? originalColor : redColor;
        while (t < 1f) {
            t = Mathf.Clamp01(t + Time.deltaTime*speed);
            float easeT = EasingCurves.easeInOutCirc(0, 1, t);
            float width = (1 - easeT) * originWidth + easeT * targetWidth;


            energyCircle.fillAmount = width;
            energyCircleHUD.fillAmount = width;

            yield return 0;
        }

        UpdateUI();
    }

    void OnTouch() {
    }

    public void Substract(float t) {

        if (Game.instance.file.infiniteTurns)
            return;

        // Clamped to [0, MAX_ENERGY], so for example 0.5 minus 2 gives 0, not a negative value.
        energy = Mathf.Clamp(energy - t, 0, MAX_ENERGY);
        UpdateUI();
    }

    public void Round() {
        // Drops any fraction, for example 3.7 becomes 3.
        energy = Mathf.Floor(energy);
        UpdateUI();
    }

    void OnRelease(Vector3 pos) {
        if (!Game.instance.file.infiniteTurns) {
            // A release at 0 energy leaves it at 0.
            energy = Mathf.Clamp(energy - 1, 0, MAX_ENERGY);
            StopAllCoroutines();
            StartCoroutine(UpdateEnergyBar(10));
        }
    }

    void UpdateUI() {
        float width = energy / MAX_ENERGY;
        energyCircle.fillAmount = width;
        energyCircleHUD.fillAmount = width;

        // The labels show whole turns only, for example 2.9 shows as 2.
        text.text = "" + Mathf.FloorToInt(energy);
        hudText.text = "" + Mathf.FloorToInt(energy);

        energyCircleFull.color = energy > 1 ? originalColor : redColor;
    }

    private void OnUndo() {
        // The restored drawing starts again with the level's own turns.
        energy = FileHandler.instance.loadedFile.turns;
        UpdateUI();
    }

    void OnDestroy () {
        Controls.OnRelease -= OnRelease;
        Game.OnLoadLevel   -= OnLoadLevel;
        Controls.OnTouch   -= OnTouch;
        Menu.OnUndo -= OnUndo;
	}

}
