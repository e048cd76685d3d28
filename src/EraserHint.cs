/*
 * Shows a bouncing hint image on each completed level load until the player has used the eraser on
 * a level they then win. Any tool switch, game over or win hides it. A release with the eraser
 * active hides it and sets a flag. That flag is saved to Settings only when the game state changes
 * to WIN.
 */
using UnityEngine;
using UnityEngine.UI;

public class EraserHint : MonoBehaviour {

    private Image image;
    private RectTransform rectTransform;

    /// <summary>
    /// Set by a release with the eraser active. It is persisted only on WIN, so an eraser use on a
    /// level that is not won does not count.
    /// </summary>
    private bool eraserUsed;

    // Use this for initialization
    void Start() {

        image = GetComponent<Image>();
        image.enabled = false;
        rectTransform = GetComponent<RectTransform>();

        Game.OnLoadLevel += OnLoadLevel;
        Game.OnGameOver += OnGameOver;
        Game.OnChangeState += OnChangeState;
        Tools.OnSwitchTool += OnSwitchTool;
        Controls.OnRelease += OnRelease;
    }



    void OnLoadLevel(bool completed) {
        if (completed) {
            eraserUsed = Settings.GetEraserHintCompleted();
            image.enabled = !eraserUsed;
        }
    }

    void OnSwitchTool(Tools.ToolType newToolType) {
        // This hides the hint on every tool switch, including a switch to the eraser.
        image.enabled = false;
    }

    void OnRelease(Vector3 direction) {
        if (!eraserUsed && Tools.toolType == Tools.ToolType.ERASER) {
            eraserUsed = true;
            image.enabled = false;
        }
    }

    void OnChangeState(Game.GameState newGameState) {
        if (newGameState == Game.GameState.WIN) {
            if (eraserUsed) {
                Settings.SetEraserHintCompleted();
            }

            image.enabled = false;

        }
    }

    void OnGameOver() {
        image.enabled = false;
    }


    void OnDestroy() {
        Game.OnLoadLevel -= OnLoadLevel;
        Game.OnGameOver -= OnGameOver;
        Game.OnChangeState -= OnChangeState;
        Controls.OnRelease -= OnRelease;
        Tools.OnSwitchTool -= OnSwitchTool;
    }

    void Update() {
        if (!image.enabled)
            return;

        // The offset runs from 0 down to -15 units and back. Its period is π/5, about 0.63
        // seconds.
        rectTransform.anchoredPosition = Vector2.up * -Mathf.Abs(Mathf.Sin(Time.time * 5)) * 15;
    }
}
