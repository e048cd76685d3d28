/*
 * Builds the level tree from every PNG under streaming assets and loads the chosen level's image.
 * Start sorts the paths with string.Compare and walks each path's folder segments through
 * GetDirectory, which reuses or creates folder nodes. It then adds the level to its folder and
 * links it to the level before it, so allLevelFiles and the next/previous chain share one order.
 * The lookup methods read that list or the tree, and LoadImage replaces loadedFile and
 * loadedTexture, destroying the prior texture.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class FileHandler : MonoBehaviour
{
	public static FileHandler instance;
	private bool init;
	private File root;
	private List<string> texturePaths = new List<string>();
	private List<File> directories = new List<File>();
	private List<File> allLevelFiles = new List<File>();
	public File loadedFile;
	public Texture2D loadedTexture;
	private File previousFile;
	private void Start()
	{
		// Stops a second build when GetFiles has already run Start.
		if (init) return;
		instance = this;
		BetterStreamingAssets.Initialize();
		root = new File(null, "", "", isFolder: true);
		string[] paths = BetterStreamingAssets.GetFiles("/", "*.png", SearchOption.AllDirectories);
		System.Array.Sort(paths, (string x, string y) => string.Compare(x, y));
		Debug.Log("Found files: " + paths.Length);
		for (int i = 0; i < paths.Length; i++)
		{
			string[] segments = paths[i].Split('/');
			File parent = root;
			// Only segments before the last become folders: "A/B/x.png" nests x under A, then B.
			for (int j = 0; j < segments.Length - 1; j++)
			{
				parent = GetDirectory(parent, segments[j]);
			}
			File file = new File(parent, paths[i], segments[segments.Length - 1], isFolder: false);
			parent.children.Add(file);
			if (previousFile != null)
			{
				file.previousFile = previousFile;
				previousFile.nextFile = file;
			}
			previousFile = file;
			allLevelFiles.Add(file);
		}
		init = true;
		Debug.Log("File initialized");
	}
	private File GetDirectory(File parent, string path)
	{
		// Folders are matched by segment name under their parent, so equal names under different
		// parents stay apart.
		foreach (File directory in directories)
		{
			if (path.Equals(directory.path) && directory.parent == parent)
			{
				return directory;
			}
		}
		Debug.Log("New directory: " + path);
		// On a miss the segment serves as both path and file name; the folder is registered for
		// later lookups and attached to its parent.
		File file = new File(parent, path, path, isFolder: true);
		directories.Add(file);
		parent.children.Add(file);
		return file;
	}
	private void ReadFolder(File parent)
	{
		try
		{
			// Walks the device file system depth-first, unlike Start; it sets only nextFile links,
			// and an IOException ends reading of that folder's remaining entries.
			string[] files = Directory.GetFiles(parent.path);
			Debug.Log("Read folder " + parent.path + " –– file count: " + files.Length);
			if (files.Length != 0)
			{
				for (int i = 0; i < files.Length; i++)
				{
					if (Path.GetExtension(files[i]) == ".png")
					{
						File file = new File(parent, files[i], Path.GetFileName(files[i]), isFolder: false);
						parent.children.Add(file);
						allLevelFiles.Add(file);
						if (previousFile != null)
						{
							previousFile.nextFile = file;
						}
						previousFile = file;
					}
				}
			}
			string[] directories = Directory.GetDirectories(parent.path);
			if (directories.Length == 0)
			{
				return;
			}
			for (int j = 0; j < directories.Length; j++)
			{
				File folder = new File(parent, directories[j], Path.GetFileName(directories[j]), isFolder: true);
				parent.children.Add(folder);
				ReadFolder(folder);
			}
		}
		catch (IOException)
		{
			Debug.LogError("Error reading folder: " + parent);
		}
	}
	public File GetFiles()
	{
		// Lets callers read the tree before Start has run; when Start then runs normally, it keeps
		// the tree already built.
		if (!init)
		{
			Start();
		}
		return root;
	}
	public List<File> GetCurrentlyLoadedWithFolders()
	{
		List<File> list = new List<File>();
		list.Add(loadedFile);
		GetParents(list);
		return list;
	}
	private List<File> GetParents(List<File> f)
	{
		// The root's parent is null, so the list runs from the loaded level up to the root.
		if (f[f.Count - 1].parent == null)
		{
			return f;
		}
		f.Add(f[f.Count - 1].parent);
		GetParents(f);
		return f;
	}
	public File GetRandomFile()
	{
		// Past the last level the index is capped, so the last level keeps being returned.
		int index = Mathf.Min(Game.LevelIndex, allLevelFiles.Count - 1);
		return allLevelFiles[index];
	}
	public File GetFirstFile()
	{
		return allLevelFiles[0];
	}
	public File NameToFile(string name)
	{
		foreach (File levelFile in allLevelFiles)
		{
			if (levelFile.name.Equals(name))
			{
				return levelFile;
			}
		}
		Debug.LogError("File not found.");
		// An unknown name falls back to the first level.
		return allLevelFiles[0];
	}
	public IEnumerator LoadImage(File file)
	{
		byte[] bytes = BetterStreamingAssets.ReadAllBytes(file.path);
		loadedFile = file;
		if (loadedTexture != null) Destroy(loadedTexture);
		// LoadImage resizes the texture to the image's own dimensions.
		loadedTexture = new Texture2D(730, 1200);
		loadedTexture.LoadImage(bytes);
		yield return 0;
		Debug.Log("Texture loaded: " + file.path);
	}
}
