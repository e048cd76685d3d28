/*
 * Maintains the render texture that the drawing camera builds strokes into and that both canvas
 * materials display. On a completed level load, Init fits the camera's height to the level bounds
 * and sizes the texture from the screen width and the level's proportions. It creates a new
 * texture only when the size changes and otherwise just clears the old one. Clear paints one
 * solid-color frame chosen by the loaded file's flags, then sets the camera to keep earlier
 * pixels, and sets the line color, noise amount and global NOISE_OFF keyword to match.
 */
using UnityEngine;
public class DrawCamera : MonoBehaviour
{
	public RenderTexture renderTexture;
	private Camera camera;
	public Transform drawCanvasTransform;
	public Transform drawCanvasForegroundTransform;
	public Renderer clearRenderer;
	public SpriteRenderer levelSpriteRenderer;
	public Material canvasBackgroundMaterial;
	public Material canvasForegroundMaterial;
	private Color defaultLineColor;
	public Color defaultClearColor;
	public Color invisibleLineColor;
	public Color hiddenSpotsColor;
	private void Start()
	{
		camera = GetComponent<Camera>();
		defaultLineColor = levelSpriteRenderer.color;
		Game.OnLoadLevel += OnLoadLevel;
	}
	private void Init()
	{
		float resolutionScale = 1f;
		float heightToWidth = Level.instance.levelBounds.extents.y / Level.instance.levelBounds.extents.x;
		camera.orthographicSize = Level.instance.levelBounds.extents.y;
		int width = Mathf.RoundToInt(Screen.width * resolutionScale);
		// Height follows the level's proportions, not the screen's: a 1080-wide screen with
		// extents (8,6) gives a 1080x810 texture.
		int height = Mathf.RoundToInt(Screen.width * heightToWidth * resolutionScale);
		if (renderTexture == null)
		{
			CreateNewRenderTexture(width, height);
		}
		else if (renderTexture.width != width || renderTexture.height != height)
		{
			CreateNewRenderTexture(width, height);
		}
		else
		{
			Clear();
		}
	}
	private void CreateNewRenderTexture(int width, int height)
	{
		Debug.Log("Creating new render texture.");
		if (renderTexture != null) renderTexture.Release();
		renderTexture = new RenderTexture(width, height, 0);
		camera.targetTexture = renderTexture;
		// Both materials are shared, so every renderer using them shows the new texture.
		drawCanvasTransform.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", camera.targetTexture);
		drawCanvasForegroundTransform.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", camera.targetTexture);
		drawCanvasTransform.localScale = new Vector3(camera.orthographicSize * 2f * camera.aspect, camera.orthographicSize * 2f, 1f);
		drawCanvasForegroundTransform.localScale = new Vector3(camera.orthographicSize * 2f * camera.aspect, camera.orthographicSize * 2f, 1f);
		Clear();
	}
	private void Clear()
	{
		// The camera is disabled so that the manual Render below is the only frame drawn with the
		// solid clear.
		camera.enabled = false;
		camera.clearFlags = CameraClearFlags.SolidColor;
		if (FileHandler.instance.loadedFile.hiddenSpots)
		{
			camera.backgroundColor = hiddenSpotsColor;
		}
		else if (FileHandler.instance.loadedFile.invisibleLines)
		{
			camera.backgroundColor = invisibleLineColor;
		}
		else
		{
			camera.backgroundColor = defaultClearColor;
		}
		camera.Render();
		// From here on the camera keeps earlier pixels, so drawn strokes stay until the next
		// Clear.
		camera.clearFlags = CameraClearFlags.Nothing;
		camera.enabled = true;
		float noiseAmount = FileHandler.instance.loadedFile.invisibleLines ? 0 : 1;
		levelSpriteRenderer.color = FileHandler.instance.loadedFile.invisibleLines ? invisibleLineColor : defaultLineColor;
		levelSpriteRenderer.sharedMaterial.SetFloat("_NoiseAmount", noiseAmount);
		if (FileHandler.instance.loadedFile.invisibleLines || FileHandler.instance.loadedFile.hiddenSpots)
		{
			Shader.EnableKeyword("NOISE_OFF");
		}
		else
		{
			Shader.DisableKeyword("NOISE_OFF");
		}
	}
	private void OnLoadLevel(bool completed)
	{
		if (!completed)
		{
			// An incomplete load only stops the camera and leaves the texture as it is.
			camera.enabled = false;
		}
		else
		{
			Init();
		}
	}
	private void OnDestroy()
	{
		Game.OnLoadLevel -= OnLoadLevel;
	}
}
