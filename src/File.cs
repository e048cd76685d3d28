/*
 * Describes one level image or folder, parsed from its file name. The constructor strips an
 * optional trailing two-digit turn count and a leading two-digit order prefix. It then removes
 * each tag that GetFileProperties finds, turning it into a flag, and looks up saved completion by
 * the cleaned name. Complete and GetCompletedNew together report a first-time completion once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
public class File
{
	public File parent;
	public string path;
	public string name;
	public string filename;
	public bool isCompleted;
	public bool downloaded;
	public int turns = 12;
	public File nextFile;
	public File previousFile;
	public Texture2D texture;
	public bool isFolder;
	public List<File> children = new List<File>();
	private bool isCompletedNew;
	public bool infiniteTurns { get; private set; }
	public bool noEraser { get; private set; }
	public bool hasGravity { get; private set; }
	public bool invisibleLines { get; private set; }
	public bool lowFriction { get; private set; }
	public bool pinballSFX { get; private set; }
	public bool hiddenSpots { get; private set; }
	public bool hiddenFolder { get; private set; }
	public bool pathToHiddenFolder { get; private set; }
	public File(File parent, string path, string filename, bool isFolder)
	{
		this.parent = parent;
		this.path = path;
		this.filename = filename;
		this.isFolder = isFolder;
		string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
		if (fileNameWithoutExtension.Length > 3)
		{
			string nameWithoutTurns = fileNameWithoutExtension.Substring(0, fileNameWithoutExtension.Length - 3);
			string turnsSuffix = fileNameWithoutExtension.Substring(fileNameWithoutExtension.Length - 3, 3);
			// The suffix must be a space and two digits: "Loop 07.png" gives the name "Loop" and 7
			// turns; without it, turns stays 12.
			if (Regex.Match(turnsSuffix, " [0-9]{2}$").Success)
			{
				int.TryParse(turnsSuffix, out var parsedTurns);
				name = nameWithoutTurns;
				turns = parsedTurns;
			}
			else
			{
				name = fileNameWithoutExtension;
			}
		}
		else
		{
			name = fileNameWithoutExtension;
		}
		if (name.Length > 3)
		{
			string prefix = name.Substring(0, 3);
			string nameWithoutPrefix = name.Substring(3, name.Length - 3);
			// A two-digit-and-space prefix is dropped, so "03 Loop" becomes "Loop".
			if (Regex.Match(prefix, "[0-9]{2} ").Success)
			{
				name = nameWithoutPrefix;
			}
		}
		// Each tag match anywhere in the name, case-sensitive, becomes one space: "Loop GRAV INV"
		// loses " INV", then " GRAV ", and the trim leaves "Loop".
		infiniteTurns = GetFileProperties("\\s*NOEN\\s*", ref name);
		noEraser = GetFileProperties("\\s*NOER\\s*", ref name);
		invisibleLines = GetFileProperties("\\s*INV\\s*", ref name);
		hasGravity = GetFileProperties("\\s*GRAV\\s*", ref name);
		lowFriction = GetFileProperties("\\s*LOWFR\\s*", ref name);
		pinballSFX = GetFileProperties("\\s*PINB\\s*", ref name);
		hiddenSpots = GetFileProperties("\\s*HID\\s*", ref name);
		hiddenFolder = GetFileProperties("\\s*HFOL\\s*", ref name);
		pathToHiddenFolder = GetFileProperties("\\s*PATHTO\\s*", ref name);
		// Trims the spaces left by tag removal.
		name = name.TrimStart();
		name = name.TrimEnd();
		// Completion is keyed by the cleaned name, so files with equal cleaned names share it.
		isCompleted = Settings.GetLevelCompleted(name);
	}
	private bool GetFileProperties(string pattern, ref string name)
	{
		if (new Regex(pattern).Match(name).Success)
		{
			name = Regex.Replace(name, pattern, " ");
			return true;
		}
		return false;
	}
	public void Complete()
	{
		Settings.SetLevelCompleted(name);
		if (!isCompleted)
		{
			isCompletedNew = true;
		}
		isCompleted = true;
	}
	public bool GetCompletedNew()
	{
		bool result = isCompletedNew;
		isCompletedNew = false;
		return result;
	}
}
