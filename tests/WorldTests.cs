/*
 * Tests of sounds, level tags, ball movement and screen layout, each built on a Session. They
 * check either printed "Sound: name on channel" lines or scene objects. To isolate what a single
 * action printed, a test records the length of s.Output before the action and then takes the
 * substring after that mark.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Looked up again on each read, so it always refers to the Player in the current scene, and it
    /// is null when there is none.
    /// </summary>
    static Player Ball { get { return Object.FindObjectOfType<Player>(); } }

    // Each action plays its sound; music plays and stops.
    [Fact]
    public void ActionsPlayTheirSoundsAndMusicPlaysAndStops()
    {
        using (Session s = Session.OneLevel())
        {
            Settings.SetLevelCompleted("Earlier");
            s.Begin();
            // The lines sound is expected as soon as the level has started.
            Assert.Contains("Sound: lines on SFX", s.Output);
            Vector2 ball = s.Look().Ball;
            // Selects the eraser, then presses and releases 200 pixels to the right of the ball.
            // The in and out sounds go to SFX, while the loop plays on its own Eraser Sound
            // channel.
            string erasing = s.Do("press Eraser", "down " + Session.Xy(ball + new Vector2(200, 0)), "up", "wait 0.5");
            Assert.Contains("Sound: tap on SFX", erasing);
            Assert.Contains("Sound: eraser_in on SFX", erasing);
            Assert.Contains("Sound: eraser_loop on Eraser Sound", erasing);
            Assert.Contains("Sound: eraser_out on SFX", erasing);

            // Everything printed after this mark belongs to the shot.
            int mark = s.Output.Length;
            s.ShootAtTarget(1);
            string shot = s.Output.Substring(mark);
            foreach (string sound in new[] { "click on SFX", "shot on SFX", "hit on SFX Pitched", "collide on SFX Pitched" })
                Assert.Contains("Sound: " + sound, shot);

            mark = s.Output.Length;
            SoundManager.instance.PlayMusic(0);
            s.Do("wait 1");
            Assert.Contains("Sound: music on Music", s.Output.Substring(mark));
            // The music's source is taken to be the first AudioSource child of the SoundManager,
            // and it must loop.
            AudioSource music = SoundManager.instance.GetComponentsInChildren<AudioSource>()[0];
            Assert.True(music.isPlaying && music.loop);
            SoundManager.instance.StopMusic();
            // Ten seconds are allowed after StopMusic before the source must have stopped.
            s.Do("wait 10");
            Assert.False(music.isPlaying);
        }
    }

    // NOEN spends no turns and hides the turns, the ball's ring and undo; NOER and INV hide the
    // eraser and its hint; INV hides the lines and HID the spots.
    [Fact]
    public void TagsSetTheLevelRules()
    {
        // Four single-tag levels loaded in turn. The first, Free, is the one played after Begin.
        using (Session s = new Session(("D/A/01 Free NOEN.png", Drawing.Simple()), ("D/A/02 Plain NOER.png", Drawing.Simple()),
            ("D/A/03 Ghost INV.png", Drawing.Simple()), ("D/A/04 Spots HID.png", Drawing.Simple())))
        {
            Settings.SetLevelCompleted("Earlier");
            s.Begin();
            Look free = s.Look();
            Assert.DoesNotContain("Undo", free.Buttons);
            Assert.DoesNotContain("energy circle", free.Images);
            Assert.DoesNotContain("energy ring", free.Images);
            s.Aim(free.Ball + new Vector2(300, 50));
            // Aiming on the NOEN level leaves the energy at 12.
            Assert.Equal(12, Energy.instance.energy);

            // Fetched once and reused, so each loaded level is checked on the same DrawCamera.
            DrawCamera drawCamera = Object.FindObjectOfType<DrawCamera>();
            foreach (string level in new[] { "Plain", "Ghost", "Spots" })
            {
                Game.instance.CallLoadLevel(FileHandler.instance.NameToFile(level));
                s.Do("wait 1");
                Look look = s.Look();
                // Only Spots, tagged HID, keeps the eraser button and shows the eraser hint.
                if (level != "Spots") Assert.DoesNotContain("Eraser", look.Buttons);
                Assert.Equal(level == "Spots", look.Images.Contains("eraser hint"));
                Assert.Contains("Undo", look.Buttons);
                // On Ghost (INV) the level sprite takes the invisible line color, and on Spots the
                // camera background takes the hidden spots color.
                Assert.Equal(level == "Ghost", drawCamera.levelSpriteRenderer.color.Equals(drawCamera.invisibleLineColor));
                Assert.Equal(level == "Spots", drawCamera.GetComponent<Camera>().backgroundColor.Equals(drawCamera.hiddenSpotsColor));
            }
            // The loop ends on Spots, so the eraser button is back.
            Assert.Contains("Eraser", s.Look().Buttons);
        }
    }

    // The ball's speed one second after a shot, and what that second printed.
    static float SpeedAfterOneSecond(string level, out string output)
    {
        // The ball's speed is read inside the using block, before the session is disposed. The
        // output holds only what was printed during the one-second wait after the aim.
        using (Session s = new Session(("D/A/01 " + level + ".png", Drawing.Simple())))
        {
            s.Begin();
            s.Aim(s.Look().Ball + new Vector2(300, 20));
            output = s.Do("wait 1");
            return Ball.speed;
        }
    }

    // LOWFR lets the ball roll on, PINB keeps it going at each bounce with the pinball
    // sound.
    [Fact]
    public void LowFrictionAndPinballKeepTheBallGoing()
    {
        string output;
        // The ranges are in speed units: Plain slows to between 0.3 and 5, LOWFR stays between 10
        // and 17, and PINB stays between 5 and 15.
        Assert.InRange(SpeedAfterOneSecond("Plain", out output), 0.3f, 5);
        Assert.InRange(SpeedAfterOneSecond("Slide LOWFR", out output), 10, 17);
        Assert.InRange(SpeedAfterOneSecond("Bumper PINB", out output), 5, 15);
        // The output is overwritten by each call, so only the Bumper run's output is checked.
        Assert.Contains("Sound: pinball on SFX", output);
    }

    // The camera fits and follows the level, the HUD sits over the ball, the eraser hint
    // follows the tool, the trail pauses on a win, the screens fill the safe area and a phone
    // stays portrait.
    [Fact]
    public void ScreenFollowsThePlay()
    {
        using (Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple())))
        {
            Settings.SetLevelCompleted("Earlier");
            s.Begin(seconds: 8);
            Camera camera = Camera.main;
            Vector3 ball = Ball.transform.position;
            // The camera's orthographic size is expected to fit the level at between 4.5 and 4.9.
            Assert.InRange(camera.orthographicSize, 4.5f, 4.9f);
            // The camera is expected at 0.3 times a point half a unit above the ball. For a ball
            // at (2, 1) that gives (0.6, 0.45).
            Assert.True(Vector2.Distance(camera.transform.position, 0.3f * (ball + Vector3.up * 0.5f)) < 0.1f);
            Vector2 hud = Object.FindObjectOfType<hudPosition>().GetComponent<RectTransform>().anchoredPosition;
            // This treats 1920 as the screen height and (540, 960) as the screen centre, so the
            // ball's screen point is raised by 115.2 pixels and made centre-relative before it is
            // compared with the HUD's anchored position.
            Vector2 overBall = Session.ScreenOf(ball) + new Vector2(0, 0.06f * 1920) - new Vector2(540, 960);
            Assert.True(Vector2.Distance(hud, overBall) < 2, hud + " " + overBall);

            // Switching away from the pen must hide the eraser hint. The pen is selected again
            // before the shot.
            Object.FindObjectOfType<Tools>().ToggleTool();
            s.Do("wait 0.5");
            Assert.False(Object.FindObjectOfType<EraserHint>().GetComponent<UnityEngine.UI.Image>().enabled);
            Object.FindObjectOfType<Tools>().SelectPen();
            s.Do("wait 0.5");

            TrailRenderer trail = Object.FindObjectOfType<Trail>().GetComponent<TrailRenderer>();
            // The trail must be off right after the winning hit and back on three seconds later.
            s.ShootAtTarget(0.5f);
            Assert.False(trail.enabled);
            s.Do("wait 3");
            Assert.True(trail.enabled);

            // Exactly one object is tagged ScreenRect, and its anchors span its whole parent.
            RectTransform screens = GameObject.FindGameObjectsWithTag("ScreenRect").Single().GetComponent<RectTransform>();
            Assert.Equal(new Vector2(0, 0), screens.anchorMin);
            Assert.Equal(new Vector2(1, 1), screens.anchorMax);
            Assert.True(UnityEngine.Screen.autorotateToPortrait && !UnityEngine.Screen.autorotateToLandscapeLeft);
        }
    }
}
