// Replacement for the BetterStreamingAssets library: reads the files under
// Application.streamingAssetsPath, with paths relative to that folder and '/' between the parts.
using System.IO;
using System.Linq;
using UnityEngine;

public static class BetterStreamingAssets
{
    static string root;

    public static void Initialize() { root = Path.GetFullPath(Application.streamingAssetsPath); }

    public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
    {
        string folder = Path.Combine(root, path.TrimStart('/'));
        if (!Directory.Exists(folder)) return new string[0];
        return Directory.GetFiles(folder, searchPattern, searchOption)
            .Select(f => Path.GetRelativePath(root, f).Replace(Path.DirectorySeparatorChar, '/')).ToArray();
    }

    public static byte[] ReadAllBytes(string path) { return System.IO.File.ReadAllBytes(Path.Combine(root, path.TrimStart('/'))); }
}
