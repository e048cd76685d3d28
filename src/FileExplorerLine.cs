/*
 * Renders one row of the file explorer for a File. Init picks the label and icon once, then calls
 * UpdateLine, which sets the crown, the lock state and the highlight; UpdateLine can be called
 * again as progress changes. A file is locked when the file before it in the same parent is
 * unfinished, unless the parent's name contains "made@fumetto". A folder counts as done only when
 * every leaf below it is. ButtonHandler then opens the folder, shows a lock dialog or loads the
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FileExplorerLine : MonoBehaviour
{
    public File file;
    public Text lineText;
    public Image landscapeIcon;
    public Image portraitIcon;
    /// <summary>
    /// Kept from Init so ButtonHandler can ask it to load a folder.
    /// </summary>
    private FileExplorer fileExplorer;

    public Image background;

    public Image crownImage;
    public Sprite crownInactive;
    public Sprite crownActive;
    public Sprite lockIcon;
    public Sprite trashIcon;
    public Sprite fumettoIcon;
    public Sprite fileIcon;
    public Sprite folderIcon;
    public Sprite hiddenFolderIcon;
    public Sprite computerFolderIcon;

    /// <summary>
    /// Set by UpdateLine and read by ButtonHandler, so UpdateLine must have run before a tap is
    /// handled.
    /// </summary>
    private bool locked;

    public void Init(File file, FileExplorer fileExplorer, bool isCurrentlyLoaded)
    {
        this.fileExplorer = fileExplorer;
        this.file = file;

        // Folder names keep their case, while file names are shown in lower case.
        if (file.isFolder) {
            lineText.text = file.name;
        }
        else {
            lineText.text = file.name.ToLower();
        }
        
        // The checks run in this order, so a name match wins over the hidden flag. Only the last
        // branch looks at isFolder: it shows the landscape icon for folders and the portrait icon
        // for files.
        if (file.name.Equals("Trash"))
        {
            portraitIcon.gameObject.SetActive(true);
            landscapeIcon.gameObject.SetActive(false);

            portraitIcon.sprite = trashIcon;
        }
        else if (file.name.Contains("made@fumetto"))
        {
            portraitIcon.gameObject.SetActive(false);
            landscapeIcon.gameObject.SetActive(true);

            landscapeIcon.sprite = fumettoIcon;
        }
        else if (file.hiddenFolder)
        {
            portraitIcon.gameObject.SetActive(false);
            landscapeIcon.gameObject.SetActive(true);

            landscapeIcon.sprite = hiddenFolderIcon;
        }
        else if (file.name.Equals("Computerwelten"))
        {
            portraitIcon.gameObject.SetActive(false);
            landscapeIcon.gameObject.SetActive(true);

            landscapeIcon.sprite = computerFolderIcon;
        }
        else {
            landscapeIcon.gameObject.SetActive(file.isFolder);
            landscapeIcon.sprite = folderIcon;

            portraitIcon.gameObject.SetActive(!file.isFolder);
            portraitIcon.sprite = fileIcon;
        }

        UpdateLine(isCurrentlyLoaded);
    }

    public void UpdateLine(bool isCurrentlyLoaded)
    {
        if (!file.isFolder)
        {
            // A file with no predecessor is never locked.
            if (file.previousFile == null)
            {
                crownImage.sprite = file.isCompleted ? crownActive : crownInactive;
                locked = false;

            }
            else if (file.previousFile.isCompleted == false && file.previousFile.parent == file.parent && !file.parent.name.Contains("made@fumetto"))
            {
                // Locked only when the predecessor is unfinished, shares this file's parent, and
                // that parent's name lacks "made@fumetto". A predecessor in another folder never
                // locks it.
                crownImage.sprite = lockIcon;
                locked = true;
            }
            else
            {
                crownImage.sprite = file.isCompleted ? crownActive : crownInactive;
                locked = false;
            }
        }
        else {
            // The folder crown follows the recursive check, and the GameObject is renamed to
            // "Folder True" or "Folder False".
            bool fullCompleted = CheckFolderCompleted(file);
            crownImage.sprite = fullCompleted ? crownActive : crownInactive;
            name = "Folder " + fullCompleted.ToString(); 
        }


        // When GetCompletedNew reports a fresh completion, the crown plays its pop animation on
        // top of the sprite just set.
        if (file.GetCompletedNew())
        {
            StartCoroutine(ShowNewCompleted());
        }


        // Highlights the row of the file that is currently loaded.
        background.color = isCurrentlyLoaded ? MainColor.instance.selectColor : Color.white;
    }

    /// <summary>
    /// Recursive. An item with no children returns its own isCompleted, so an empty folder counts
    /// by its own flag. Otherwise every child is visited, and one unfinished descendant makes the
    /// result false.
    /// </summary>
    public static bool CheckFolderCompleted(File f)
    {
        if (f.children.Count == 0)
        {
            return f.isCompleted;
        }
        else
        {
            bool fullCompleted = true;
            foreach (File child in f.children)
            {
                if (!CheckFolderCompleted(child))
                {
                    fullCompleted = false;
                }
            }
            return fullCompleted;
        }
    }

    public void ButtonHandler()
    {
        if (file.isFolder)
        {
            if (file.hiddenFolder && !Settings.GetHiddenFolderUnlocked())
            {
                Dialog.instance.ShowDialog(Dialog.TYPE.LOCKED_FOLDER);
            }
            else
            {
                fileExplorer.CallLoadDirectory(file, false);
            }
        }
        else if (locked)
        {
            Dialog.instance.ShowDialog(Dialog.TYPE.DRAWING_LOCKED);
        }
        else {
            Game.instance.CallLoadLevel(file);

        }
        // The tap sound plays on every branch, including the locked dialogs.
        SoundManager.instance.PlayTap();
    }

    private IEnumerator ShowNewCompleted()
    {
        // Shows the crown inactive for half a second, then switches it to active and scales it.
        crownImage.sprite = crownInactive;
        yield return new WaitForSeconds(0.5f);

        float t = 0f;
        Vector3 originalScale = crownImage.transform.localScale;
        crownImage.sprite = crownActive;
        while (t < 1f)
        {
            t = Mathf.Clamp01(t + Time.deltaTime);
            // Scale is originalScale times 1 + 4v, so a curve value of 0 gives five times the size
            // and a value of 1 gives the original size. t reaches 1 after about one second of
            // frames.
            float v = 1 - EasingCurves.easeOutExpo(0f, 1f, t);
            crownImage.transform.localScale = originalScale * (1f + v * 4f);
            yield return 0;
        }

        // Sets the scale exactly, so no leftover from the last frame remains.
        crownImage.transform.localScale = originalScale;

    }


}
