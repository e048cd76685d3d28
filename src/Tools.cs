/*
 * Holds the current drawing tool in the static toolType and tells listeners through OnSwitchTool
 * whenever it changes. Start stores the eraser button's color before calling SelectPen, which
 * resets the button to that color. The tool cannot be switched while the player is moving, and a
 * completed level load falls back to the pen. While the eraser is active, Update pulses the eraser
 * button's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tools : MonoBehaviour {

    public Button eraserButton;
    public Button penButton;
    public Image eraserIcon;


    public delegate void SwitchTool(ToolType newToolType);
    public static event SwitchTool OnSwitchTool;

    public enum ToolType { PEN, ERASER };

    Player player;

    /// <summary>
    /// Static, so every reader sees the same tool.
    /// </summary>
    public static ToolType toolType;

    public Sprite filledCircle;
    public Sprite outlinedCircle;

    public Sprite eraser;
    public Sprite eraserDesaturated;

    Color defaultButtonColor;

    void Start () {

        player = FindObjectOfType<Player>();

        // Must be captured before SelectPen, which writes this color back to the button.
        defaultButtonColor = eraserButton.image.color;
        
        SelectPen();

        Game.OnLoadLevel += OnLoadLevel;
    }

    void Update()
    {
        if(toolType == ToolType.ERASER) {
            // The alpha swings between the default and the default + 0.2, at a rate of 5 radians
            // per second.
            eraserButton.image.color = new Color(defaultButtonColor.r, defaultButtonColor.g, defaultButtonColor.b, defaultButtonColor.a + Mathf.Sin(Time.time * 5f) * 0.1f + 0.1f);
        }
    }

    void OnLoadLevel(bool completed)
    {
        if(completed)
        {
            SelectPen();
        }
    }

    public void SelectPen()
    {
        penButton.image.sprite = filledCircle;
        eraserButton.image.sprite = outlinedCircle;
        toolType = ToolType.PEN;

        eraserButton.image.color = defaultButtonColor;
        eraserIcon.sprite = eraserDesaturated;
        if(OnSwitchTool != null){
            OnSwitchTool(toolType);
        }
    }

    public void ToggleTool()
    {
        // Switching is refused while the player has any speed.
        if(player.speed > 0)
        {
            return;
        }
        toolType = toolType == ToolType.ERASER ? ToolType.PEN : ToolType.ERASER;

        penButton.image.sprite = toolType == ToolType.ERASER ? outlinedCircle : filledCircle;
        eraserButton.image.sprite = toolType != ToolType.ERASER ? outlinedCircle : filledCircle;

        eraserIcon.sprite = toolType == ToolType.ERASER ? eraser : eraserDesaturated;

        // Clears any pulse left on the button by Update.
        eraserButton.image.color = defaultButtonColor;

        SoundManager.instance.PlayTap();
        
        if (OnSwitchTool != null)
        {
            OnSwitchTool(toolType);
        }
    }

    private void OnDestroy()
    {
        Game.OnLoadLevel -= OnLoadLevel;
    }

}
