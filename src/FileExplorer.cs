/*
 * Shows the children of a directory File as a pooled list of FileExplorerLine rows inside a
 * ScrollRect. It remembers the directory of the current level and reloads it at once whenever the
 * menu opens. MoveUp climbs to the parent with a slide animation. LoadDirectory reuses existing
 * rows, creates more only when needed, and hides the rest. It then scrolls so that a row for a
 * currently loaded file sits near the top.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class FileExplorer : MonoBehaviour {

    /// <summary>
    /// A row pool that grows as needed and never shrinks. Surplus rows are deactivated, not
    /// destroyed.
    /// </summary>
    public List<FileExplorerLine> fileLines = new List<FileExplorerLine>();

    private ScrollRect scrollRect;
    public GameObject fileLinePrefab;

    public RectTransform content;
    public RectTransform viewPort;
    private FileHandler fileHandler;
    File currentDirectory;
    private float defaultElasticity;

    public Transform contentParent;

    /// <summary>
    /// Enabled only while currentDirectoryHasParent is true, so the move-up control is hidden at
    /// the top level.
    /// </summary>
    public MaskableGraphic[] moveUpUIElements;
    public GameObject moveUpPlaceholder;

    bool currentDirectoryHasParent;

    // Use this for initialization
    void Start () {
        fileHandler = FindObjectOfType<FileHandler>();
        scrollRect = GetComponent<ScrollRect>();
        defaultElasticity = scrollRect.elasticity;

        Game.OnLoadLevel += OnLoadLevel;
        Menu.OnToggleMenu += OnToggleMenu;
    }

    void OnToggleMenu(bool menuOn) {
        if (menuOn) {
            CallLoadDirectory(currentDirectory, true);
        }
    }

    void OnLoadLevel(bool completed) {
        if (completed) {
            // The explorer opens in the folder that holds the level just loaded.
            currentDirectory = Game.instance.file.parent;
        }
    }

    public void SetCurrentDirectory(File directory) {
        currentDirectory = directory;
    }

    public void CallLoadDirectory(File file, bool immediate) {
        StopAllCoroutines();
        StartCoroutine(LoadDirectory(file, immediate));
    }

    IEnumerator LoadDirectory(File file, bool immediate) {
        if (!immediate) {
            // Slides left by 350 when the new directory is a child of the current one, and right
            // otherwise. MoveUp updates currentDirectory before calling, so going up slides right.
            float target = currentDirectory == file.parent ? -350 : 350;
            float t = 0f;
            while (t < 1f) {
                t = Mathf.Clamp01(t + Time.deltaTime * 5);
                float easeT = EasingCurves.easeInSine(0, 1, t);
                content.anchoredPosition = new Vector2(easeT * target, content.anchoredPosition.y);
                yield return 0;
            }
        }

        Debug.Log("Showing directory: " + file.path + "\n" + file.parent);
        // This is assigned only after the slide, since the slide direction compares against the
        // old directory.
        currentDirectory = file;

        // Outside Android, a directory whose parent is the root counts as the top level. On
        // Android, only a directory with no parent does.
        currentDirectoryHasParent = Application.platform == RuntimePlatform.Android ? currentDirectory.parent!=null : (currentDirectory.parent.parent != null);
        foreach(MaskableGraphic mg in moveUpUIElements) {
            mg.enabled = currentDirectoryHasParent;

        }

        int activeFileLines = 0;
        RectTransform scrollToTransform = null;
        List<File> currentLoaded = FileHandler.instance.GetCurrentlyLoadedWithFolders();

        for (int i = 0; i < currentDirectory.children.Count; i++) {

            // Creates a row only when the pool is shorter than the child list. Otherwise an
            // existing row is re-enabled.
            if (i >= fileLines.Count) {
                GameObject obj = Instantiate(fileLinePrefab);
                fileLines.Add(obj.GetComponent<FileExplorerLine>());
                obj.transform.SetParent(contentParent);
                obj.transform.localScale = Vector3.one;
            } else {
               fileLines[i].gameObject.SetActive(true);
            }

            bool current = false;
            foreach(File loadedFile in currentLoaded) {
                if(loadedFile == currentDirectory.children[i]) {
                    current = true;
                    // If several children are loaded, the last matching row decides where the list
                    // scrolls to.
                    scrollToTransform = fileLines[i].GetComponent<RectTransform>();
                    break;
                }
            }

            fileLines[i].Init(currentDirectory.children[i], this, current);
            activeFileLines++;
        }

        for (int i = activeFileLines; i < fileLines.Count; i++) {
            fileLines[i].gameObject.SetActive(false);
        }

        // Updates the layout so the rows' anchoredPosition values are current before the scroll
        // target is read.
        Canvas.ForceUpdateCanvases();

        // Elasticity is turned off while the position is set directly, then restored.
        scrollRect.elasticity = 0f;
        if (scrollToTransform != null) {
            // Places the loaded row about 300 units below the top edge. Setting x to 0 also undoes
            // the slide offset.
            content.anchoredPosition = new Vector2(0, -scrollToTransform.anchoredPosition.y - 300);
        } else {
            content.anchoredPosition = new Vector2(0, content.sizeDelta.y * 0.5f);
        }
        scrollRect.elasticity = defaultElasticity;

        yield return 0;
    }

    public void MoveUp() {
        if (currentDirectoryHasParent) {
            SoundManager.instance.PlayTap();
            currentDirectory = currentDirectory.parent;
            CallLoadDirectory(currentDirectory, false);
        }
    }

    public void OnDestroy() {
        Menu.OnToggleMenu -= OnToggleMenu;
        Game.OnLoadLevel -= OnLoadLevel;
    }
}
