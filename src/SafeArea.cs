/*
 * Each frame compares Screen.safeArea with the last one applied. When it differs, every
 * RectTransform tagged "ScreenRect" is re-anchored to it.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
	RectTransform[] screenRects;

	/// <summary>
	/// Starts as an empty rect, so the first Update applies any non-empty safe area.
	/// </summary>
	Rect LastSafeArea = new Rect(0, 0, 0, 0);

	void Awake() {
		// Tagged objects are collected once in Awake, so objects created later are not adjusted.
		GameObject[] rects = GameObject.FindGameObjectsWithTag("ScreenRect");
		screenRects = new RectTransform[rects.Length];

		for(int i = 0; i < rects.Length; ++i) {
			screenRects[i] = rects[i].GetComponent<RectTransform>();
		}
	}
	void Update()
	{
		Refresh();
	}

	void Refresh()
	{
		Rect safeArea = GetSafeArea();

		if (safeArea != LastSafeArea)
			ApplySafeArea(safeArea);
	}
	Rect GetSafeArea()
	{
		return Screen.safeArea;
	}

	void ApplySafeArea(Rect r)
	{
		LastSafeArea = r;

		// Convert safe area rectangle from absolute pixels to normalised anchor coordinates
		Debug.Log("New safe area: " + r + "  resolution: " + Screen.width + "  " + Screen.height);
		Vector2 anchorMin = r.position;
		// The x anchor always runs to the right screen edge, while y spans the safe area. For
		// example, on 1080x2340 with a safe area at y 0 and height 2250, the anchors become (0, 0)
		// to (1, about 0.96).
		Vector2 anchorMax = new Vector2(Screen.width, r.position.y + r.size.y);
		anchorMin.x /= Screen.width;
		anchorMin.y /= Screen.height;
		anchorMax.x /= Screen.width;
		anchorMax.y /= Screen.height;
		foreach(RectTransform rect in screenRects) {
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
		}
	}

}
