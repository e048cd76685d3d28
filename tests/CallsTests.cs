/*
 * Exercises the calls that other code makes into the game: the RANSAC line fit, the level's
 * conversions between world, hitmap, normalized and grid coordinates, the file handler's lookups,
 * an accelerated win, a debug box and a file handler read before its Start. Each test that needs
 * the engine opens a Session, calls Begin to load the first level and disposes it at the end, so
 * the shared world is reset between tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The calls the scripts offer to other code.
public class CallsTests
{
    [Fact]
    public void RansacFindsTheLineMostPointsLieOn()
    {
        // Eight points on the line through (10, 5) with slope 2, so with direction (1, 2); one far
        // point is then inserted among them at index 3.
        List<RaycastHit> points = Enumerable.Range(0, 8).Select(i => new RaycastHit(new Vector3(10 + i, 5 + 2 * i, 0), 0)).ToList();
        points.Insert(3, new RaycastHit(new Vector3(40, -20, 0), 0));
        Vector2 direction = LevelOperations.Ransac(points);
        // Only the axis is checked: the absolute cosine against (1, 2)/√5 must exceed 0.999, so
        // either sign of the direction passes.
        Assert.True(Mathf.Abs(Vector2.Dot(direction, new Vector2(1, 2)) / Mathf.Sqrt(5)) > 0.999f, direction.ToString());
        // A single point gives Vector2.right.
        Assert.Equal(Vector2.right, LevelOperations.Ransac(points.Take(1).ToList()));
    }

    [Fact]
    public void LevelConvertsBetweenWorldAndHitmap()
    {
        using (Session s = Session.OneLevel())
        {
            s.Begin();
            Level level = Level.instance;
            // The hitmap is the 300 x 500 drawing, so pixel (75, 400) normalizes to 75/300 = 0.25
            // and 400/500 = 0.8, and converting back must give (75, 400).
            Vector3 world = level.HitmapToWorldCoordinate(75, 400);
            Vector2 normalized = level.WorldToNormalizedCoordinate(world);
            Assert.True(Vector2.Distance(normalized, new Vector2(0.25f, 0.8f)) < 0.001f);
            Assert.True(Vector2.Distance(level.WorldToPixelCoordinate(world), new Vector2(75, 400)) < 0.01f);
            // A world offset of 1.5 along x is half the image width, so the level is asserted to
            // be 3 world units wide.
            Assert.True(Vector2.Distance(level.WorldToNormalizedVector(new Vector3(1.5f, 0, 0)), new Vector2(0.5f, 0)) < 0.001f);
            int gridX, gridY;
            level.WorldToGridPosition(world, out gridX, out gridY);
            Assert.Equal(new[] { 10, 54 }, new[] { gridX, gridY });
            Assert.True(level.CheckCollision(level.HitmapToWorldCoordinate(1, 1), 10, 10), "a block at the corner stays inside the image");
        }
    }

    [Fact]
    public void GameFilesAndToolsOfferTheirCalls()
    {
        using (Session s = new Session(("D/A/01 One.png", Drawing.Simple()), ("D/A/02 Two.png", Drawing.Simple())))
        {
            s.Begin();
            // With One in play at start, the random pick is asserted to be the other level, and an
            // unknown name falls back to the first level.
            Assert.Equal("Two", FileHandler.instance.GetRandomFile().name);
            Assert.Equal("One", FileHandler.instance.NameToFile("Missing").name);

            Game.instance.CallWinAccelerated();
            // The accelerated win needs only 0.2 s of stepping to load the next level.
            s.Do("wait 0.2");
            Assert.Equal("Two", Game.instance.file.name);

            DevelopmentTools.CreateBox(new Vector3(1, 2, 0), "Box");
            s.Do("wait 0.1");
            GameObject box = GameObject.FindGameObjectsWithTag("Untagged").Single(g => g.name == "Box");
            Assert.Equal(new Vector3(1, 2, 0), box.transform.position);
            Assert.Null(box.GetComponent<Collider>());

            // Read before its Start has run, the tree stays whole when Start comes.
            FileHandler early = new GameObject("Files").AddComponent<FileHandler>();
            early.GetFiles();
            s.Do("wait 0.1");
            // The second call, after Start has run, must still give root, D, A and the two levels,
            // and GetFirstFile must return the very File object listed first.
            List<File> levels = early.GetFiles().children.Single().children.Single().children;
            Assert.Equal(new[] { "One", "Two" }, levels.Select(f => f.name));
            Assert.Same(levels[0], early.GetFirstFile());
        }
    }
}
