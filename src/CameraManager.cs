using UnityEngine;
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
	public MonoPInvokeCallbackAttribute(System.Type type)
	{
	}
}
public class CameraManager : MonoBehaviour
{
	private Vector3 screenShakeVector = Vector3.zero;
	private DrawCamera drawCamera;
	private Camera camera;
	public Transform targetTransform;
	private Vector3 origin;
	public static CameraManager instance;
	private float defaultOrthographicSize;
	private float screenDiagonal;
	private Player player;
	private Targets targets;
	private Vector3 position;
	private float levelOrthographicSize;
	private float orthoSize;
	private void Start()
	{
		// Only the first instance survives; a later duplicate removes just this component and
		// never subscribes to events.
		if (instance != null)
		{
			Destroy(this);
			return;
		}
		instance = this;
		origin = base.transform.position;
		player = Object.FindObjectOfType<Player>();
		drawCamera = Object.FindObjectOfType<DrawCamera>();
		camera = GetComponent<Camera>();
		orthoSize = camera.orthographicSize;
		defaultOrthographicSize = camera.orthographicSize;
		targets = Object.FindObjectOfType<Targets>();
		// Diagonal in inches (pixels over dots per inch); if Screen.dpi reports 0 the division
		// yields infinity or NaN.
		screenDiagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / (float)Screen.dpi;
		Game.OnLoadLevel += OnLoadLevel;
		Target.OnHitTarget += OnHitTarget;
	}
	private void OnHitTarget()
	{
		screenShakeVector = player.velocity * 0.5f;
	}
	private void Update()
	{
		if (Game.State != Game.GameState.PLAYING && Game.State != Game.GameState.WIN)
		{
			return;
		}
		float num = 0.3f;
		// Aim 30% of the way from the rest position toward the target, lifted 0.5 up; z stays at
		// origin so depth never changes.
		Vector3 vector = num * new Vector3(targetTransform.position.x, targetTransform.position.y + 0.5f, origin.z) + (1f - num) * origin;
		// Follow weight falls with player speed: 1 at rest, 0 at speed 20 or more, so fast motion
		// freezes the follow, zoom and tilt below.
		float num2 = Mathf.Clamp01((20f - player.speed) / 20f);
		float num3 = num2 * 5f;
		// Frame-rate-scaled lerp; at rest and 60 fps it moves about 8% (5/60) of the way per
		// frame.
		position = (1f - Time.deltaTime * num3) * base.transform.position + Time.deltaTime * num3 * vector;
		// Shake is layered on the eased position, which is stored without it, so it never
		// accumulates into the follow.
		base.transform.position = position + screenShakeVector * 0.01f;
		// Decays by a factor of (1 - 20*dt); with dt above 0.1 the factor turns negative and the
		// shake flips sign.
		screenShakeVector *= 1f - Time.deltaTime * 20f;
		float magnitude = new Vector2(base.transform.position.x, base.transform.position.y).magnitude;
		// Zoom widens with distance from the world origin, 0.4 units of size per unit of offset.
		magnitude = levelOrthographicSize + magnitude * 0.4f;
		camera.orthographicSize = (1f - Time.deltaTime * num2 * 3f) * camera.orthographicSize + Time.deltaTime * num2 * 3f * magnitude;
		Quaternion quaternion = Quaternion.Euler(0f, 0f, (0f - base.transform.position.x) * base.transform.position.y * 1.5f);
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, quaternion, Time.deltaTime * num2);
	}
	public void ScreenShake(Vector3 offset)
	{
		screenShakeVector = offset;
		base.transform.up += offset * 0.002f;
	}
	private void OnPostrender()
	{
		// Overlays the drawing texture onto the screen after this camera renders.
		Graphics.Blit(drawCamera.renderTexture, (RenderTexture)null);
	}
	private void OnLoadLevel(bool completed)
	{
		// Fit width through aspect with a 7.2% margin, but never narrower than 4.5; height gets
		// the same margin.
		float val = Mathf.Max(Level.instance.levelBounds.extents.x / camera.aspect * 1.072f, 4.5f);
		float val2 = Level.instance.levelBounds.extents.y * 1.072f;
		float num = Mathf.Max(val, val2);
		levelOrthographicSize = num;
		base.transform.eulerAngles = new Vector3(0f, 0f, Random.Range(-5, 5));
		Vector3 vector = Random.onUnitSphere * 2f;
		base.transform.position = new Vector3(vector.x, vector.y, base.transform.position.z);
		// Starts zoomed to 8 from a random offset and tilt so Update eases in toward the level
		// fit.
		camera.orthographicSize = 8f;
	}
	public void Zoom(float amount)
	{
		Debug.Log(amount);
		float num = defaultOrthographicSize + amount;
		// Zooming in eases at rate 2 per second; zooming out snaps at once.
		if (num < orthoSize)
		{
			float num2 = 2f;
			orthoSize = (1f - Time.deltaTime * num2) * orthoSize + Time.deltaTime * num2 * num;
		}
		else
		{
			orthoSize = num;
		}
	}
	public void SetBounds(Bounds bounds)
	{
		float val = Mathf.Max(bounds.size.x, bounds.size.y);
		float num = 4f + val * 0.1f;
		float num2 = 2f;
		orthoSize = (1f - Time.deltaTime * num2) * orthoSize + Time.deltaTime * num2 * num;
	}
	private void OnDestroy()
	{
		Target.OnHitTarget -= OnHitTarget;
		Game.OnLoadLevel -= OnLoadLevel;
	}
}
