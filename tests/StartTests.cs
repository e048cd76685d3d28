/*
 * Tests that drive the game's start through a Session built from named PNG drawings, then check
 * the result through scene queries, Look snapshots and the FileHandler's chain of files. Each
 * Session is wrapped in a using block so it is disposed when its test ends. Level paths follow
 * "folder/NN Name TAGS.png": the tests expect the name to be the word after the number, a trailing
 * number to be the turns ("05" gives 5) and NOEN to mean infinite turns. The language test also
 * starts the built game as a second process with its own environment and reads what it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    // The splash ends, "Main" loads and the level named One is played; a later start, with
    // the short splash, resumes the level played last.
    [Fact]
    public void StartLoadsOneThenResumesTheLastLevel()
    {
        // Two levels in one folder; "01 One" sorts first, so a fresh start is expected to play
        // One.
        using (Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple())))
        {
            // Eight seconds with the full splash is long enough here that no Loader is left in the
            // scene.
            s.Begin(quickSplash: false, seconds: 8);
            Assert.Null(UnityEngine.Object.FindObjectOfType<Loader>());
            Look look = s.Look();
            Assert.Contains("drawing: One", look.lines);
            Assert.Single(look.Targets);

            // Storing "Two" before the second Begin is what makes the quick start resume Two
            // rather than begin at One again.
            Settings.SetLastLevelPath("Two");
            s.Begin(quickSplash: true, seconds: 4);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LoaderTest>());
            Assert.Equal("Two", Game.instance.file.name);
            Assert.Equal(Game.GameState.PLAYING, Game.State);
        }
    }

    // Every PNG under the folder, folders and levels in path order, one chain of levels.
    [Fact]
    public void LevelsAreReadInPathOrderAsOneChain()
    {
        // The paths are listed out of order on purpose, so the assertions show that sorting comes
        // from the paths and not from the order given.
        using (Session s = new Session(("B/02 Second 05.png", Drawing.Simple()), ("A/01 One.png", Drawing.Simple()),
            ("B/01 First NOEN.png", Drawing.Simple()), ("A/Sub/03 Deep.png", Drawing.Simple())))
        {
            s.Begin();
            File root = FileHandler.instance.GetFiles();
            // Only the top folders A and B are root children; within A, "01 One.png" sorts before
            // "Sub" because a digit sorts before a letter.
            Assert.Equal(new[] { "A", "B" }, root.children.Select(f => f.name));
            Assert.Equal(new[] { "One", "Sub" }, root.children[0].children.Select(f => f.name));

            string chain = "";
            // Walks the nextFile links from the first file, which visits subfolders depth first,
            // and appends a space after each name, hence the trailing space expected below.
            for (File f = FileHandler.instance.GetFirstFile(); f != null; f = f.nextFile) chain += f.name + " ";
            Assert.Equal("One Deep First Second ", chain);
            File second = FileHandler.instance.NameToFile("Second");
            Assert.Equal(5, second.turns);
            Assert.Equal("First", second.previousFile.name);
            // The NOEN tag in "01 First NOEN" sets infiniteTurns.
            Assert.True(FileHandler.instance.NameToFile("First").infiniteTurns);
        }
    }

    // Walls, targets and the start spot come from the image's pixels.
    [Fact]
    public void LevelImageBecomesTheHitmap()
    {
        // Only two of the three targets are expected to count, and a wall crosses the column above
        // the start at x 60.
        Drawing drawing = new Drawing().Start(60, 80).Target(200, 300).Target(240, 420).Target(100, 400, 3).Wall(0, 250, 120, 260);
        using (Session s = new Session(("D/A/01 One.png", drawing)))
        {
            s.Begin();
            Level level = Level.instance;
            // A spot of fewer than 40 pixels is no target.
            Assert.Equal(2, s.Look().Targets.Count);
            Vector2 origin = level.originPositions.Single();
            // The origin is allowed to lie up to 2 pixels from the drawn start spot in each axis.
            Assert.InRange(origin.x, 58, 62);
            Assert.InRange(origin.y, 78, 82);
            Vector3 ball = UnityEngine.Object.FindObjectOfType<Player>().transform.position;
            Assert.True(Vector2.Distance(ball, level.HitmapToWorldCoordinate(60, 80)) < 0.05f);

            Vector3 normal, hit;
            float angle;
            // Upward in the world is increasing pixel y, so a ray from the start spot at y 80
            // meets the wall at y 250 and hits just before it; the normal faces back down.
            Assert.True(level.Raycast(level.HitmapToWorldCoordinate(60, 80), Vector3.up, 999, out normal, out hit, out angle));
            Assert.InRange(level.WorldToPixelCoordinate(hit).y, 240, 250);
            Assert.True(Vector3.Dot(normal, Vector3.up) < -0.9f);
            // The border is a wall too.
            Assert.True(level.Raycast(level.HitmapToWorldCoordinate(200, 80), Vector3.up, 999, out normal, out hit, out angle));
            // At x 200 the ray passes to the right of the wall, which spans x 0 to 120, and runs
            // on to the top border.
            Assert.InRange(level.WorldToPixelCoordinate(hit).y, 485, 496);
        }
    }

    // English texts, and German ones where the system language is German, through the
    // start itself as a player would run it.
    [Fact]
    public void TextsFollowTheSystemLanguage()
    {
        using (Session s = Session.OneLevel())
        {
            Settings.SetLevelCompleted("One");
            s.Begin();
            s.Do("press Menu", "wait 1");
            Assert.Contains("DRAWINGS", s.Look().Texts);

            // Runs the built game assembly under dotnet with --quick, redirecting input and output
            // so the test can script it.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\" --quick")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["LANG"] = "de_DE.UTF-8";
            // The child process shares this session's prefs and levels, so it sees the completed
            // level stored above.
            start.Environment["PLAYERPREFS_DIR"] = Path.Combine(s.folder, "prefs");
            start.Environment["STREAMING_ASSETS_PATH"] = Path.Combine(s.folder, "levels");
            using (Process game = Process.Start(start))
            {
                // One command per line. Input is closed after writing it, and the output is read
                // to its end before waiting for exit, so a full output pipe cannot block the game.
                game.StandardInput.Write("wait 4\npress Menu\nwait 1\nlook\n");
                game.StandardInput.Close();
                string output = game.StandardOutput.ReadToEnd();
                game.WaitForExit();
                Assert.Contains("text: ZEICHNUNGEN", output);
                Assert.Contains("text: OPTIONEN", output);
            }
        }
    }
}
