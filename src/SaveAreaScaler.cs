/*
 * Anchors every "ScreenRect"-tagged RectTransform to the device safe area once, in Start. Pixels
 * become 0–1 anchors by dividing by the canvas pixel rect. lastSafeArea is static, so all
 * instances share it, and Update refreshes it whenever the safe area's size changes.
 */
using UnityEngine;


[RequireComponent(typeof(Canvas))]
public class SaveAreaScaler : MonoBehaviour
{
    private Canvas canvas;
    RectTransform[] screenRects;

    private static Vector2 lastResolution = Vector2.zero;
    /// <summary>
    /// Static, so one value is shared by every instance of this component.
    /// </summary>
    private static Vector2 lastSafeArea = Vector2.zero;

    private void Awake()
    {
        canvas = GetComponent<Canvas>();
        GameObject[] rects = GameObject.FindGameObjectsWithTag("ScreenRect");
        screenRects = new RectTransform[rects.Length];

        for(int i = 0; i < rects.Length; ++i) {
            screenRects[i] = rects[i].GetComponent<RectTransform>();
        }

        lastSafeArea = Screen.safeArea.size;
    }

    private void Start()
    {
        ApplySafeArea();
    }

    private void Update()
    {
        // Only the size is compared, so a change of position alone does not count.
        if (Screen.safeArea.size != lastSafeArea)
            SafeAreaChanged();
    }

    private void ApplySafeArea()
    {
        var safeArea = Screen.safeArea;
        var anchorMin = safeArea.position;
        // Example: a safe area at (0, 100) with size (1080, 2200) on a 1080x2400 canvas gives
        // anchors (0, about 0.042) to (1, about 0.958).
        var anchorMax = safeArea.position + safeArea.size;
        anchorMin.x /= canvas.pixelRect.width;
        anchorMin.y /= canvas.pixelRect.height;
        anchorMax.x /= canvas.pixelRect.width;
        anchorMax.y /= canvas.pixelRect.height;

        foreach(RectTransform rect in screenRects) {
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
        }
    }

    private static void SafeAreaChanged()
    {
        lastSafeArea = Screen.safeArea.size;
    }
}
