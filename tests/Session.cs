using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A level image: 300 x 500, white, a black border, coordinates from the bottom left.</summary>
public sealed class Drawing
{
    public const int W = 300, H = 500;
    readonly byte[] rgb = Enumerable.Repeat((byte)255, W * H * 3).ToArray();

    public Drawing() { Wall(0, 0, W, 4).Wall(0, H - 4, W, H).Wall(0, 0, 4, H).Wall(W - 4, 0, W, H); }

    /// <summary>Start at the bottom, one target straight above.</summary>
    public static Drawing Simple() { return new Drawing().Start(150, 100).Target(150, 400); }

    public Drawing Start(int x, int y) { return Disc(x, y, 0, 0, 255); }
    public Drawing Target(int x, int y, int radius = 10) { return Disc(x, y, 255, 0, 0, radius); }

    public Drawing Wall(int x0, int y0, int x1, int y1)
    {
        for (int x = x0; x < x1; x++)
            for (int y = y0; y < y1; y++) Set(x, y, 0, 0, 0);
        return this;
    }

    Drawing Disc(int cx, int cy, byte r, byte g, byte b, int radius = 10)
    {
        for (int x = cx - radius; x <= cx + radius; x++)
            for (int y = cy - radius; y <= cy + radius; y++)
                if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= radius * radius) Set(x, y, r, g, b);
        return this;
    }

    void Set(int x, int y, byte r, byte g, byte b)
    {
        int i = 3 * (x + (H - 1 - y) * W);
        rgb[i] = r; rgb[i + 1] = g; rgb[i + 2] = b;
    }

    public void Save(string path)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (FileStream stream = System.IO.File.Create(path))
            new ImageWriter().WritePng(rgb, W, H, ColorComponents.RedGreenBlue, stream);
    }
}

/// <summary>What `look` printed.</summary>
public sealed class Look
{
    public readonly List<string> lines;
    public Look(List<string> lines) { this.lines = lines; }
    public IEnumerable<string> Texts { get { return Values("text"); } }
    public IEnumerable<string> Buttons { get { return Values("button"); } }
    public IEnumerable<string> Images { get { return Values("image"); } }
    public Vector2 Ball { get { return Values("ball").Select(Point).Single(); } }
    public List<Vector2> Targets { get { return Values("target").Select(Point).ToList(); } }

    IEnumerable<string> Values(string kind) { return lines.Where(l => l.StartsWith(kind + ": ")).Select(l => l.Substring(kind.Length + 2)); }
    static Vector2 Point(string s) { string[] p = s.Split(' '); return new Vector2(float.Parse(p[0]), float.Parse(p[1])); }
}

/// <summary>
/// The game run through the example's scenes and commands, on level images written to a folder of
/// the test's own, where the saved state is kept too.
/// </summary>
public sealed class Session : IDisposable
{
    public readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    Host host;

    public Session(params (string path, Drawing drawing)[] levels)
    {
        foreach (var level in levels) level.drawing.Save(Path.Combine(folder, "levels", level.path));
        Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", Path.Combine(folder, "levels"));
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(folder, "prefs"));
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        UnityEngine.Purchasing.UnityPurchasing.PayForTests(false);
        Game.LevelIndex = 0;
        Console.SetOut(log);
    }

    /// <summary>One level, "D/A/01 One.png", with a target straight above the start.</summary>
    public static Session OneLevel() { return new Session(("D/A/01 One.png", Drawing.Simple())); }

    /// <summary>Starts with the short splash and waits until the level is in view.</summary>
    public Session Begin(bool quickSplash = true, float seconds = 4)
    {
        host = Host.Start(quickSplash, log);
        Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));
        return this;
    }

    public string Output { get { return log.ToString(); } }

    /// <summary>Runs commands and gives what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = log.GetStringBuilder().Length;
        foreach (string command in commands) host.Execute(command);
        return log.ToString().Substring(start);
    }

    public Look Look() { return new Look(Do("look").Split('\n').Select(l => l.Trim()).ToList()); }

    /// <summary>Drags away from `at`, holds still, releases: the ball flies toward it.</summary>
    public void Aim(Vector2 at, bool release = true)
    {
        Vector2 ball = Look().Ball;
        Vector2 away = (ball - at) / (ball - at).magnitude;
        Do("down " + Xy(ball + away * 60), "move " + Xy(ball + away * 160), "wait 1");
        if (release) Do("up");
    }

    /// <summary>Shoots at the first target left and lets the ball fly.</summary>
    public void ShootAtTarget(float seconds = 3)
    {
        Aim(Look().Targets[0]);
        Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));
    }

    public static Vector2 ScreenOf(Vector3 world)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(world);
        return new Vector2(v.x * UnityEngine.Screen.width, v.y * UnityEngine.Screen.height);
    }

    public static string Xy(Vector2 p) { return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y); }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }
}
