/*
 * Checks the rules other code leans on: how a level file name yields its name, turn count and
 * tags, how Settings stores completions, unlocks and the share-data choice, which explorer lines
 * are locked, the bounds of Energy and when the paywall shows on a load. Tests that only need
 * saved state open a Session without Begin, which still points the saved state at the test's own
 * folder. StateOnLoad builds a fresh session for each paywall case and returns the state after
 * loading Two.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The rules the jobs rest on.
public class RuleTests
{
    [Fact]
    public void FileNamesGiveTurnsOrderAndTags()
    {
        using (Session s = new Session())
        {
            // A leading number orders the level and a trailing one sets its turns: 03 Loop 07 is
            // the level Loop with 7 turns, and with no number the turns are 12.
            File loop = new File(null, "A/03 Loop 07.png", "03 Loop 07.png", false);
            Assert.Equal("Loop", loop.name);
            Assert.Equal(7, loop.turns);
            File plain = new File(null, "A/Plain.png", "Plain.png", false);
            Assert.Equal(12, plain.turns);
            Assert.Equal("Plain", plain.name);
            // The tags PINB, LOWFR and INV are stripped from the name wherever they stand and set
            // only their own three flags.
            File tagged = new File(null, "", "02 PINB Ball LOWFR INV 05.png", false);
            Assert.Equal("Ball", tagged.name);
            Assert.True(tagged.pinballSFX && tagged.lowFriction && tagged.invisibleLines);
            Assert.False(tagged.infiniteTurns || tagged.noEraser || tagged.hiddenSpots || tagged.hasGravity || tagged.hiddenFolder || tagged.pathToHiddenFolder);
            // A name that is only a number stays as the name.
            Assert.Equal("07", new File(null, "", "07.png", false).name);

            // Completion is kept under the cleaned name, once.
            tagged.Complete();
            // GetCompletedNew is true only on the first read after Complete.
            Assert.True(tagged.GetCompletedNew());
            Assert.False(tagged.GetCompletedNew());
            // A fresh File for Ball.png reads the same completion, and a second Complete still
            // counts one level.
            Assert.True(new File(null, "", "Ball.png", false).isCompleted);
            tagged.Complete();
            Assert.Equal(1, Settings.GetCompletedLevelCount());
        }
    }

    [Fact]
    public void SettingsKeepUnlocksAndCountsExactly()
    {
        using (Session s = new Session())
        {
            PlayerPrefs.SetString("dataUnlocked", "yes");
            Assert.False(Settings.GetUnlocked());
            Settings.SetHiddenFolderUnlocked(true);

            Settings.SetLevelCompleted("A");
            Settings.SetLevelCompleted("A");
            Settings.SetLevelCompleted("B");
            // Completing A twice counts once, so two levels in all; the share-data choice defaults
            // to NPA_ALLOW.
            Assert.Equal(2, Settings.GetCompletedLevelCount());
            Assert.Equal(Settings.NPA_ALLOW, Settings.GetNPA());
            // DeleteAll also clears the hidden-folder unlock set above.
            Settings.DeleteAll();
            Assert.Equal(0, Settings.GetCompletedLevelCount());
            Assert.False(Settings.GetHiddenFolderUnlocked() || Settings.GetLevelCompleted("A"));
        }
    }

    static string Crown(string text)
    {
        // Gives the crown sprite's name on the one active line with this text.
        return Object.FindObjectOfType<FileExplorer>().fileLines.Single(l => l.gameObject.activeSelf && l.lineText.text == text).crownImage.sprite.name;
    }

    // A level is locked only behind an unfinished one of the same folder, never in a folder named
    // made@fumetto; a folder is complete when all that is in it is.
    [Fact]
    public void LinesLockBehindUnfinishedLevelsOfTheirFolder()
    {
        using (Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple()),
            ("D/B/01 Three.png", Drawing.Simple()), ("D/made@fumetto/01 Four.png", Drawing.Simple()), ("D/made@fumetto/02 Five.png", Drawing.Simple())))
        {
            s.Begin();
            Object.FindObjectOfType<Menu>().ToggleMenuHandler();
            s.Do("wait 1");
            s.Do("press ..", "wait 1");
            // Folder D holds A, B and made@fumetto; the festival image is asserted among the lines
            // there.
            Assert.Contains("festival", s.Look().Images);
            s.Do("press B", "wait 1");
            // Three is first in B, so A's unfinished levels don't lock it.
            Assert.Equal("crown inactive", Crown("three"));
            s.Do("press ..", "wait 1", "press made@fumetto", "wait 1");
            // Five follows the unfinished Four but is not locked, since made@fumetto never locks.
            Assert.Equal("crown inactive", Crown("five"));

            File folder = FileHandler.instance.NameToFile("One").parent;
            Assert.False(FileExplorerLine.CheckFolderCompleted(folder));
            foreach (File f in folder.children) f.Complete();
            Assert.True(FileExplorerLine.CheckFolderCompleted(folder));
            // An added child with no children of its own, made with true as the last argument, is
            // not complete, so it makes A incomplete again.
            folder.children.Add(new File(folder, "D/A/Empty", "Empty", true));
            Assert.False(FileExplorerLine.CheckFolderCompleted(folder));
        }
    }

    [Fact]
    public void EnergyStaysWithinItsBounds()
    {
        using (Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Free NOEN.png", Drawing.Simple())))
        {
            s.Begin();
            Energy energy = Energy.instance;
            // 12 - 2.6 = 9.4 turns: the text shows 9 and Round sets the count to 9.
            energy.Substract(2.6f);
            Assert.Equal("9", energy.text.text);
            energy.Round();
            Assert.Equal(9, energy.energy);
            // A negative cost adds turns but stops at the full 12, and a cost past zero stops at 0
            // with the circle turned red.
            energy.Substract(-30);
            Assert.Equal(12, energy.energy);
            energy.Substract(20);
            Assert.Equal(0, energy.energy);
            Assert.Equal(energy.redColor, energy.energyCircleFull.color);

            Game.instance.CallLoadLevel(FileHandler.instance.NameToFile("Free"));
            s.Do("wait 1");
            // On a NOEN level no cost is taken.
            energy.Substract(5);
            Assert.Equal(12, energy.energy);
        }
    }

    static Game.GameState StateOnLoad(int completed, bool bought, int levelIndex)
    {
        using (Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple())))
        {
            // Set before Begin so the first load already sees the count.
            Settings.DebugSetCompletedLevelCount(completed);
            s.Begin();
            if (bought)
            {
                // PayForTests(true) lets the purchase succeed; the wait and OK close its dialog
                // before the load.
                UnityPurchasing.PayForTests(true);
                InAppPurchases.instance.BuyNonConsumable();
                s.Do("wait 2", "press OK", "wait 1");
            }
            // The load index is set just before the load that the paywall check runs on.
            Game.LevelIndex = levelIndex;
            Game.instance.CallLoadLevel(FileHandler.instance.NameToFile("Two"));
            s.Do("wait 1");
            return Game.State;
        }
    }

    // The paywall needs 20 completed levels, the game locked (a paid purchase unlocks it) and a
    // fifth load; its third button opens the menu.
    [Fact]
    public void PaywallShowsOnlyWhenItsConditionsHold()
    {
        // Each case misses one condition (19 levels, a paid purchase, or index 9), and the load
        // goes on to play.
        Assert.Equal(Game.GameState.PLAYING, StateOnLoad(19, false, 10));
        Assert.Equal(Game.GameState.PLAYING, StateOnLoad(20, true, 10));
        Assert.Equal(Game.GameState.PLAYING, StateOnLoad(20, false, 9));
        using (Session s = Session.OneLevel())
        {
            // 25 completed, nothing bought and index 5 meet every condition; Back closes the
            // paywall into the pause menu of folder A.
            Settings.DebugSetCompletedLevelCount(25);
            s.Begin();
            Game.LevelIndex = 5;
            Game.instance.CallLoadLevel(FileHandler.instance.NameToFile("One"));
            s.Do("wait 1", "press Back", "wait 1");
            Assert.Equal(Game.GameState.PAUSE_MENU, Game.State);
            Assert.Contains("one", s.Look().Texts);
        }
    }
}
