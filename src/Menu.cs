/*
 * Drives the menu screens, which are stacked vertically one canvas height apart. SlideToScreenPos
 * eases the whole stack so the chosen screen lands at y = 0, then hides the others. The button
 * handlers choose a target screen from Game.State before asking Game to change state, and they
 * raise the static OnUndo and OnToggleMenu events. When a level load reports not completed, it
 * decides which play tools are shown. It then slides to screen 0, or moves every screen off view
 * if no level has been completed yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Menu : MonoBehaviour
{
    public delegate void Undo();
    public static event Undo OnUndo;

    public delegate void ToggleMenu(bool menuOn);
    public static event ToggleMenu OnToggleMenu;

    public RectTransform[] screens;

    public GameObject penButtonObject;
    public GameObject eraseButtonObject;
    public GameObject undoButtonObject;
    public GameObject energyObject;

    public GameObject closeMenuButtonObject;

    FileExplorer fileExplorer;
    RectTransform canvasRectTransform;

   

    void Start()
    {
        canvasRectTransform = GetComponent<RectTransform>();
        fileExplorer = GetComponentInChildren<FileExplorer>();

        // Paired with the removal in OnDestroy.
        Game.OnLoadLevel += OnLoadLevel;
    }
    

    #region Buttons
    public void UndoHandler()
    {
        OnUndo();
    }

    public void ToggleMenuHandler(File newDir) {
        fileExplorer.SetCurrentDirectory(newDir);
        ToggleMenuHandler();
    }
    /// <summary>
    /// Acts only in the pause menu, options, playing or dialog states. The target screen is read
    /// before ToggleMenuCallback changes the state: screen 0 when leaving the pause menu, screen 1
    /// otherwise.
    /// </summary>
    public void ToggleMenuHandler()
    {
        if(Game.State != Game.GameState.PAUSE_MENU &&  Game.State != Game.GameState.OPTIONS && Game.State != Game.GameState.PLAYING && Game.State != Game.GameState.DIALOG)
        {
            return;
        }
        int screenID = Game.State == Game.GameState.PAUSE_MENU ? 0 : 1;

        StartCoroutine(SlideToScreenPos(screenID));

        Game.instance.ToggleMenuCallback();
        SoundManager.instance.PlayTap();

        Debug.Log("toggle menu " + ((OnToggleMenu == null).ToString()));
        if(OnToggleMenu != null) {
            // Listeners get true when the state after ToggleMenuCallback is the pause menu or
            // options.
            OnToggleMenu(Game.State == Game.GameState.PAUSE_MENU || Game.State == Game.GameState.OPTIONS);
        }
    }

    public void ToggleOptionsHandler()
    {
        SoundManager.instance.PlayTap();
        // Leaving options returns to screen 1, and entering them slides to screen 2.
        int screenID = Game.State == Game.GameState.OPTIONS ? 1 : 2;

        StartCoroutine(SlideToScreenPos(screenID));
        Game.instance.ToggleOptions();
    }


#endregion


    /// <summary>
    /// Places screen i at (normalizedYPosition + i) canvas heights. With -1, screen 1 sits at 0 and
    /// screen 0 sits one height below.
    /// </summary>
    public void SetScreenPosition(float normalizedYPosition) {
        for(int i = 0; i < screens.Length; ++i)
        {
            screens[i].anchoredPosition = new Vector2(0f, ((normalizedYPosition + i) * canvasRectTransform.sizeDelta.y));
        }
    }

    IEnumerator SlideToScreenPos(int targetScreen)
    {
        float t = 0f;
        // The close button is shown only once a level is ready.
        closeMenuButtonObject.SetActive(Game.instance.levelReady);

        // A negative target, used on a first load, activates no screen.
        if (targetScreen >= 0)
        {
            screens[targetScreen].gameObject.SetActive(true);
        }

        // Current offset of the stack in canvas heights, read from screen 0, so a slide starts
        // wherever the last one stopped.
        float originPos = screens[0].anchoredPosition.y / canvasRectTransform.sizeDelta.y;

        while (t < 1f)
        {
            // The speed factor of 3 makes the slide last about a third of a second.
            t = Mathf.Clamp01(t + Time.deltaTime * 3f);
            float v = EasingCurves.easeInOutQuart(0f, 1f, t);

            // Ends at -targetScreen. For a target of -1 that is +1, which pushes every screen
            // above the view.
            SetScreenPosition((1 - v) * originPos + v * -targetScreen);
            yield return 0;
        }

        // Only the target stays active, so with -1 every screen is hidden.
        for(int i = 0; i < screens.Length; ++i)
        {
            if(i != targetScreen)
                screens[i].gameObject.SetActive(false);
        }

        //show NPA dialog
        if (targetScreen == 1 && Settings.GetNPA() == Settings.NPA_NOT_SET)
        {
            Dialog.instance.ShowDialog(Dialog.TYPE.NPA);
        }

    }


    public void ShowUndoDialog()
    {
        SoundManager.instance.PlayTap();
        if (Game.State == Game.GameState.PLAYING)
        {
            Dialog.instance.ShowDialog(Dialog.TYPE.UNDO);
        }

    }
#region events
    void OnLoadLevel(bool completed)
    {
        if(completed) {
            return;
        }

        int screenID = Settings.GetCompletedLevelCount() > 0 ? 0 : -1;

        // The eraser is hidden for levels with noEraser or invisibleLines, and energy and undo are
        // hidden when turns are infinite.
        eraseButtonObject.SetActive(!Game.instance.file.noEraser && !Game.instance.file.invisibleLines);
        energyObject.SetActive(!Game.instance.file.infiniteTurns);
        undoButtonObject.SetActive(!Game.instance.file.infiniteTurns);

        StartCoroutine(SlideToScreenPos(screenID));
    }

    private void OnDestroy()
    {
        Game.OnLoadLevel -= OnLoadLevel;
    }
    #endregion

    /// <summary>
    /// Shared easing, also used by UIToggle for its animation.
    /// </summary>
    public static float DefaultEase(float v)
    {
        return EasingCurves.easeInOutCirc(0f, 1f, v);
    }

}
