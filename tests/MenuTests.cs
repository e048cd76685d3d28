/*
 * Drives the pause menu's file explorer through pressed buttons and reads the result back from
 * look output and the explorer's lines. Explorer builds folder A with three levels and a hidden
 * folder B tagged HFOL. Line picks the single active explorer line whose text matches, which is
 * the lowercase level name. The last test flips the options toggles and checks both the stored
 * settings and whether presses still print sounds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static Session Explorer()
    {
        Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple()),
            ("D/A/03 Three.png", Drawing.Simple()), ("D/B HFOL/01 Secret.png", Drawing.Simple()));
        // Set after the Session constructor points the saved state at this test's folder and
        // before Begin starts the game, so the menu is built with One already completed.
        Settings.SetLevelCompleted("One");
        return s.Begin();
    }

    static FileExplorerLine Line(string text)
    {
        return Object.FindObjectOfType<FileExplorer>().fileLines.Single(l => l.gameObject.activeSelf && l.lineText.text == text);
    }

    // The menu lists the folder with crowns, locks and the current line; folders open and
    // close, a level opens, and locked levels and the locked hidden folder say so.
    [Fact]
    public void MenuBrowsesFoldersAndLevels()
    {
        using (Session s = Explorer())
        {
            s.Do("press Menu", "wait 1");
            Assert.Equal(Game.GameState.PAUSE_MENU, Game.State);
            Look menu = s.Look();
            Assert.Equal(new[] { "DRAWINGS", "one", "two", "three", "..", "OPTIONS" }, menu.Texts);
            // One is completed, so it wears the crown; Two follows a completed level, so it is
            // open but uncrowned; Three follows the unfinished Two, so it is locked.
            Assert.Equal(new[] { "crown", "crown inactive", "lock" }, new[] { "one", "two", "three" }.Select(t => Line(t).crownImage.sprite.name));
            // The line of the level in play, One, takes the menu's select color; the others stay
            // white.
            Assert.Equal(MainColor.instance.selectColor, Line("one").background.color);
            Assert.Equal(Color.white, Line("two").background.color);

            s.Do("press three", "wait 1");
            Assert.Contains("This drawing is still locked. Finish the one before it first.", s.Look().Texts);
            s.Do("press OK", "wait 1", "press ..", "wait 1");
            // Going up reaches D, where the folders are listed as A and B: the HFOL tag is not
            // shown, only the hidden-folder image.
            Assert.Equal(new[] { "A", "B" }, s.Look().Texts.Where(t => t.Length == 1));
            Assert.Contains("hidden folder", s.Look().Images);
            s.Do("press B", "wait 1");
            Assert.Contains("This folder is hidden. Find the drawing that leads to it.", s.Look().Texts);
            // Each dialog is closed with OK before the next press; opening Two from the menu loads
            // it and returns to play.
            s.Do("press OK", "wait 1", "press A", "wait 1", "press two", "wait 1");
            Assert.Equal("Two", Game.instance.file.name);
            Assert.Equal(Game.GameState.PLAYING, Game.State);
        }
    }

    // Winning the level that leads to the hidden folder unlocks it, and the next load
    // shows the unlock dialog.
    [Fact]
    public void PathToHiddenFolderUnlocksIt()
    {
        using (Session s = new Session(("D/A/01 Gate PATHTO.png", Drawing.Simple()), ("D/B HFOL/01 Secret.png", Drawing.Simple())))
        {
            s.Begin();
            Assert.False(Settings.GetHiddenFolderUnlocked());
            // Secret in the hidden folder is the level after Gate, so winning Gate both sets the
            // unlock and loads Secret with the dialog on top.
            s.ShootAtTarget(4);
            Assert.True(Settings.GetHiddenFolderUnlocked());
            Assert.Equal("Secret", Game.instance.file.name);
            Assert.Contains("You found the way! A hidden folder is now open in the menu.", s.Look().Texts);
        }
    }

    // The sound and share-data toggles store their choice, and sound off silences.
    [Fact]
    public void OptionsToggleSoundAndSharing()
    {
        using (Session s = Explorer())
        {
            s.Do("press Menu", "wait 1", "press Options", "wait 1");
            Assert.Equal(Game.GameState.OPTIONS, Game.State);
            // Do returns only what these presses printed, so with sound switched off even the
            // press of Sound itself prints no sound line.
            string toggled = s.Do("press Sound", "wait 1");
            Assert.False(Settings.GetSFXOn());
            Assert.DoesNotContain("Sound:", toggled);
            // The setting stays off across leaving and reopening the options.
            Assert.DoesNotContain("Sound:", s.Do("press Back", "wait 1", "press Options", "wait 1"));
            // Three presses leave the share setting at NPA_DECLINE, and the toggle's image is then
            // asserted at x = -40.
            s.Do("press Share Data", "wait 0.1", "press Share Data", "wait 0.1", "press Share Data", "wait 1");
            Assert.Equal(Settings.NPA_DECLINE, Settings.GetNPA());
            UIToggle share = Object.FindObjectOfType<Menu>().GetComponentsInChildren<UIToggle>(true).Single(t => t.toggleType == UIToggle.ToggleType.SHARE_DATA);
            Assert.Equal(-40, share.toggleImage.rectTransform.anchoredPosition.x);
            s.Do("press Sound", "wait 1");
            // With sound back on, the Back press is heard again as a tap.
            Assert.Contains("Sound: tap", s.Do("press Back", "wait 1"));
        }
    }
}
