/*
 * Keeps a HUD element over a world object. Each LateUpdate projects the target through the camera
 * and places the element on the canvas, and the image and text are hidden while the player is
 * moving.
 */
using UnityEngine;
using UnityEngine.UI;

public class hudPosition : MonoBehaviour
{
    public Transform targetTransform;
    RectTransform rectTransform;
    RectTransform canvasRect;
    public Vector2 offset;
    Camera camera;
    Player player;
    Image image;
    Text text;

    void Start()
    {
        camera = FindObjectOfType<CameraManager>().GetComponent<Camera>();
        canvasRect = FindObjectOfType<Menu>().GetComponent<RectTransform>();
        image = GetComponent<Image>();
        text = GetComponentInChildren<Text>();
        player = FindObjectOfType<Player>();
        rectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the projection uses positions set during that frame.
    /// </summary>
    void LateUpdate()
    {
        if (player.speed > 0) {
            text.enabled = false;
            image.enabled = false;
            return;
        }

        text.enabled = true;
        image.enabled = true;
        // Delta from world position to canvas position
        Vector2 viewportPosition = camera.WorldToViewportPoint(targetTransform.position);
        // offset is in viewport units, that is, fractions of the screen.
        viewportPosition += offset;

        //compute position in canvas
        Vector2 hudPos = new Vector2(viewportPosition.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
            viewportPosition.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

        // Centred canvas coordinates: viewport (0.5, 0.5) maps to (0, 0). On a 1080x1920 canvas,
        // (0.75, 0.5) maps to (270, 0). This lines up when the element is anchored at the canvas
        // centre.
        rectTransform.anchoredPosition = hudPos;
    }


}
