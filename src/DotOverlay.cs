/*
 * Fades the float shader property _DotGrid up to 0.5 while the eraser tool is active and back to 0
 * for any other tool, reacting to Tools.OnSwitchTool.
 */
using UnityEngine;

public class DotOverlay : MonoBehaviour {

    public Material material;
    /// <summary>
    /// Holds the last value written to the shader, so an interrupted fade resumes from where it
    /// stopped instead of jumping.
    /// </summary>
    float dotGrid;


    // Use this for initialization
    void Start() {

        Tools.OnSwitchTool += OnSwitchTool;
    }

    void OnSwitchTool(Tools.ToolType newToolType) {
        // Stops any fade still running, so two fades never write to the property at the same time.
        StopAllCoroutines();
        StartCoroutine(Fade(newToolType == Tools.ToolType.ERASER));
    }



    System.Collections.IEnumerator Fade(bool fadeIn) {
        float origin = dotGrid;
        float target = fadeIn ? 0.5f : 0f;

        // sharedMaterial is the material asset itself, so the change shows on every renderer that
        // uses it.
        material = GetComponent<Renderer>().sharedMaterial;

        float t = 0f;
        while (t < 1f) {
            // Clamping to 1 makes the last frame land exactly on the target. At five times
            // deltaTime, a fade lasts about 0.2 seconds.
            t = Mathf.Clamp01(t + 5.0f * Time.deltaTime);

            float a = (1 - t) * origin + t * target;
            dotGrid = a;
            material.SetFloat("_DotGrid", a);

            yield return 0;
        }
    }


    void OnDestroy() {

        Tools.OnSwitchTool -= OnSwitchTool;
    }
}
