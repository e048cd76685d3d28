/*
 * Plays shots, a win, a loss, the eraser and undo through input commands and then reads engine
 * state directly: the Player's velocity and speed, Energy.instance, the Level's raycast and, by
 * reflection, private fields of ShotPreview and Level. A trailing number in a level file name
 * gives its turns (One 04 gives four, One 01 one, none gives twelve). WallAbove, WallLevel and
 * EraseWall set up and measure a horizontal wall between the start and the target.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Vectrosity;
using Xunit;

public class PlayTests
{
    static Player Ball { get { return Object.FindObjectOfType<Player>(); } }

    // A target walled in: no shot reaches it.
    static Drawing Boxed() { return Drawing.Simple().Wall(110, 360, 190, 366).Wall(110, 434, 190, 440).Wall(110, 360, 116, 440).Wall(184, 360, 190, 440); }

    // The preview shows the path with two bounces; the ball flies opposite the drag,
    // bounces, slows and stops; the shot costs one turn.
    [Fact]
    public void ShotFliesOppositeTheDragBouncesAndCostsATurn()
    {
        using (Session s = new Session(("D/A/01 One 04.png", Boxed())))
        {
            s.Begin();
            Vector2 ball = s.Look().Ball;
            // Aiming at ball + (100, 100) drags down and left, so the flight goes up and right;
            // without release the preview stays on screen.
            s.Aim(ball + new Vector2(100, 100), release: false);
            // Read by reflection from the private field vectorLine; three points are the start and
            // two bounce points, and the first leg must head up and right.
            VectorLine preview = (VectorLine)typeof(ShotPreview).GetField("vectorLine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<ShotPreview>());
            Assert.Equal(3, preview.points3.Count);
            Assert.True(preview.points3[1].x > preview.points3[0].x && preview.points3[1].y > preview.points3[0].y);

            s.Do("up", "wait 0.1");
            // Within 0.1 s of release the velocity is within about 8 degrees of (1, 1) (cosine
            // above 0.99), and the four turns of One 04 are down to three.
            Assert.True(Vector3.Dot(Ball.velocity.normalized, new Vector3(1, 1, 0).normalized) > 0.99f);
            Assert.Equal(3, Energy.instance.energy);
            string flight = s.Do("wait 0.5");
            // Going up-right at 45° from (150, 100), the ball reaches the border wall at x 296
            // near y 246, below the box, so the first bounce is off the right edge.
            Assert.True(Ball.velocity.x < 0, "bounced off the right wall");
            Assert.Contains("Sound: collide", flight);
            s.Do("wait 8");
            // Eight seconds later the ball has stopped with turns left, so the state is still
            // PLAYING rather than a game over.
            Assert.Equal(0, Ball.speed);
            Assert.Equal(Game.GameState.PLAYING, Game.State);
        }
    }

    // A quick flick only removes the circle; nothing is fired and no turn is spent.
    [Fact]
    public void QuickFlickFiresNothing()
    {
        using (Session s = Session.OneLevel())
        {
            s.Begin();
            Vector2 ball = s.Look().Ball;
            // Down, move and up run in one Do with no wait between them, unlike Aim, which holds
            // for a second before releasing.
            s.Do("down " + Session.Xy(ball + new Vector2(0, -60)), "move " + Session.Xy(ball + new Vector2(0, -200)), "up", "wait 1");
            Assert.Equal(0, Ball.speed);
            // Twelve is the full count for a name without a turn number.
            Assert.Equal(12, Energy.instance.energy);
        }
    }

    // A win needs every target; it stores the completion and loads the next level; after
    // the last level its folder completes and the menu opens on the folder above.
    [Fact]
    public void HittingEveryTargetWinsAndGoesOn()
    {
        // Two targets at the height of the usual one, left and right of the start.
        Drawing two = new Drawing().Start(150, 100).Target(60, 400).Target(240, 400);
        using (Session s = new Session(("D/A/01 One.png", two), ("D/A/02 Two.png", Drawing.Simple())))
        {
            s.Begin();
            // Kept to show later that loading the next level destroys the old image; a destroyed
            // engine object compares equal to null.
            Texture2D first = FileHandler.instance.loadedTexture;
            Object.FindObjectOfType<Menu>().UndoHandler();
            s.Do("wait 4");
            // ShootAtTarget aims at the first target that look lists, so this takes one of the
            // two; the level stays and nothing is stored yet.
            s.ShootAtTarget(6);
            Assert.Single(s.Look().Targets);
            Assert.Equal("One", Game.instance.file.name);
            Assert.False(Settings.GetLevelCompleted("One"));

            s.ShootAtTarget(4);
            Assert.True(Settings.GetLevelCompleted("One"));
            Assert.Equal(1, Settings.GetCompletedLevelCount());
            Assert.Equal("Two", Game.instance.file.name);
            Assert.True(first == null, "the image of the level before is gone");

            // Two is the last level of A, so winning it completes folder A and opens the menu on
            // D, where A now shows a crown.
            s.ShootAtTarget(4);
            Assert.True(Settings.GetLevelCompleted("A"));
            Assert.Equal(Game.GameState.PAUSE_MENU, Game.State);
            Look menu = s.Look();
            Assert.Contains("A", menu.Texts);
            Assert.Contains("crown", menu.Images);
        }
    }

    // When the ball stops with no turn left the game is over and the level starts again.
    [Fact]
    public void OutOfTurnsRestartsTheLevel()
    {
        using (Session s = new Session(("D/A/01 One 01.png", Drawing.Simple())))
        {
            s.Begin();
            Vector2 ball = s.Look().Ball;
            // With one turn, this single shot spends it, nearly level to the right and away from
            // the target, so it does not win.
            s.Aim(ball + new Vector2(300, 40));
            Assert.Equal(0, Energy.instance.energy);
            string output = s.Do("wait 6");
            // Once the ball stops at zero turns the game prints Game over and reloads: one turn
            // again and the ball back within 3 px of the start.
            Assert.Contains("Game over", output);
            Assert.Equal(1, Energy.instance.energy);
            Assert.Equal(Game.GameState.PLAYING, Game.State);
            Assert.True(Vector2.Distance(s.Look().Ball, ball) < 3);
        }
    }

    /// <summary>
    /// Casts straight up from a world point for up to 999 units and converts the hit to hitmap
    /// pixels, so the result is the y where the ray first meets a wall.
    /// </summary>
    static float WallAbove(Vector3 from)
    {
        Vector3 normal, hit;
        float angle;
        Level.instance.Raycast(from, Vector3.up, 999, out normal, out hit, out angle);
        return Level.instance.WorldToPixelCoordinate(hit).y;
    }

    static Session WallLevel()
    {
        // A wall across x 100 to 200 at y 240 to 250, between the start at y 100 and the target at
        // y 400.
        Session s = new Session(("D/A/01 One.png", Drawing.Simple().Wall(100, 240, 200, 250)));
        Settings.SetLevelCompleted("Earlier");
        return s.Begin();
    }

    static void EraseWall(Session s)
    {
        // The wall's middle, hitmap (150, 245), on screen; the 2 px drag there is the eraser
        // stroke.
        Vector2 wall = Session.ScreenOf(Level.instance.HitmapToWorldCoordinate(150, 245));
        s.Do("press Eraser", "down " + Session.Xy(wall), "move " + Session.Xy(wall + new Vector2(2, 0)), "up", "wait 0.5");
    }

    // The eraser rubs the wall out of the hitmap, costs a turn and hands back the pen.
    [Fact]
    public void EraserRubsOutAWallForATurn()
    {
        using (Session s = WallLevel())
        {
            Vector3 start = Level.instance.HitmapToWorldCoordinate(150, 100);
            // From the start the ray first meets this wall, whose lower edge is y 240; once it is
            // erased the ray runs on to the top border at y 496 to 500.
            Assert.InRange(WallAbove(start), 225, 240);
            Assert.Contains("eraser desaturated", s.Look().Images);
            EraseWall(s);
            Assert.InRange(WallAbove(start), 480, 500);
            Assert.Equal(11, Energy.instance.energy);
            Assert.Equal(Tools.ToolType.PEN, Tools.toolType);
        }
    }

    // The undo dialog starts the drawing again, and Menu.UndoHandler restores the image.
    [Fact]
    public void UndoRestoresTheDrawing()
    {
        using (Session s = WallLevel())
        {
            Vector3 start = Level.instance.HitmapToWorldCoordinate(150, 100);
            EraseWall(s);
            s.Do("press Undo", "wait 1");
            Assert.Contains("Start this drawing again? The strokes and turns of this try will be lost.", s.Look().Texts);
            // Taken before Restart so its destruction can be checked after.
            Sprite erased = Level.instance.GetComponent<SpriteRenderer>().sprite;
            s.Do("press Restart", "wait 1");
            Assert.InRange(WallAbove(start), 225, 240);
            Assert.Equal(12, Energy.instance.energy);
            Assert.True(erased == null, "the sprite of the erased drawing is gone");

            EraseWall(s);
            // The private texture field holds the erased copy; Restore Drawing, with no wait after
            // it, must at once bring the wall back, destroy this copy and refill the turns to 12.
            Texture2D copy = (Texture2D)typeof(Level).GetField("texture", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Level.instance);
            s.Do("press Restore Drawing");
            Assert.InRange(WallAbove(start), 225, 240);
            Assert.True(copy == null, "the erased copy is gone");
            Assert.Equal(12, Energy.instance.energy);
            Assert.Contains("12", s.Look().Texts);
        }
    }
}
