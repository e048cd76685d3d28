/*
 * Moves and sizes the main camera each frame while a level is playing or won, and copies the
 * drawing camera's texture to the screen after each render. Start keeps the first instance as the
 * static singleton, caches the components it needs and subscribes to level-load and target-hit
 * events, which OnDestroy removes. OnLoadLevel sets the level-fit size that Update eases toward,
 * and OnHitTarget and ScreenShake set the shake offset that Update fades out.
 */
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
		if (instance != null)
		{
			Destroy(this);
			return;
		}
		instance = this;
		origin = transform.position;
		player = FindObjectOfType<Player>();
		drawCamera = FindObjectOfType<DrawCamera>();
		camera = GetComponent<Camera>();
		orthoSize = camera.orthographicSize;
		defaultOrthographicSize = camera.orthographicSize;
		targets = FindObjectOfType<Targets>();
		screenDiagonal = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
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
		float targetWeight = 0.3f;
		Vector3 aimPosition = targetWeight * new Vector3(targetTransform.position.x, targetTransform.position.y + 0.5f, origin.z) + (1f - targetWeight) * origin;
		// Follow strength drops linearly with player speed: speed 0 gives 1, speed 10 gives 0.5,
		// and speed 20 or more gives 0, which stops following, zooming and rotating while the
		// player is fast.
		float followWeight = Mathf.Clamp01((20f - player.speed) / 20f);
		float followSpeed = followWeight * 5f;
		// Frame-rate-scaled lerp toward a point that is 30% target (raised 0.5) and 70% start
		// position; at 60 fps and weight 1 it closes 5/60, about 8%, of the gap each frame.
		position = (1f - Time.deltaTime * followSpeed) * transform.position + Time.deltaTime * followSpeed * aimPosition;
		transform.position = position + screenShakeVector * 0.01f;
		screenShakeVector *= 1f - Time.deltaTime * 20f;
		float magnitude = new Vector2(transform.position.x, transform.position.y).magnitude;
		// The farther the camera sits from the origin in x and y, the wider the view: at distance
		// 2 the goal size is the level size plus 0.8.
		magnitude = levelOrthographicSize + magnitude * 0.4f;
		camera.orthographicSize = (1f - Time.deltaTime * followWeight * 3f) * camera.orthographicSize + Time.deltaTime * followWeight * 3f * magnitude;
		Quaternion targetRotation = Quaternion.Euler(0f, 0f, -transform.position.x * transform.position.y * 1.5f);
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * followWeight);
	}
	public void ScreenShake(Vector3 offset)
	{
		screenShakeVector = offset;
		transform.up += offset * 0.002f;
	}
	private void OnPostrender()
	{
		Graphics.Blit(drawCamera.renderTexture, (RenderTexture)null);
	}
	private void OnLoadLevel(bool completed)
	{
		// Fits the level's half-width through the aspect ratio, with a floor of 4.5, or its
		// half-height, each padded by 7.2%, and the larger wins: extents (8,5) at 16:9 give 4.82
		// against 5.36, so 5.36.
		float widthSize = Mathf.Max(Level.instance.levelBounds.extents.x / camera.aspect * 1.072f, 4.5f);
		float heightSize = Level.instance.levelBounds.extents.y * 1.072f;
		levelOrthographicSize = Mathf.Max(widthSize, heightSize);
		transform.eulerAngles = new Vector3(0f, 0f, Random.Range(-5, 5));
		Vector3 offset = Random.onUnitSphere * 2f;
		transform.position = new Vector3(offset.x, offset.y, transform.position.z);
		camera.orthographicSize = 8f;
	}
	public void Zoom(float amount)
	{
		Debug.Log(amount);
		float targetSize = defaultOrthographicSize + amount;
		// Shrinking eases toward the smaller size at a rate of 2 per second, while growing jumps
		// straight to it.
		if (targetSize < orthoSize)
		{
			float easeSpeed = 2f;
			orthoSize = (1f - Time.deltaTime * easeSpeed) * orthoSize + Time.deltaTime * easeSpeed * targetSize;
		}
		else
		{
			orthoSize = targetSize;
		}
	}
	public void SetBounds(Bounds bounds)
	{
		float largestSide = Mathf.Max(bounds.size.x, bounds.size.y);
		float targetSize = 4f + largestSide * 0.1f;
		float easeSpeed = 2f;
		orthoSize = (1f - Time.deltaTime * easeSpeed) * orthoSize + Time.deltaTime * easeSpeed * targetSize;
	}
	private void OnDestroy()
	{
		Target.OnHitTarget -= OnHitTarget;
		Game.OnLoadLevel -= OnLoadLevel;
	}
}
