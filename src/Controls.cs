/*
 * Turns mouse or touch input into aiming, erasing and shooting, but only while the game is playing
 * and energy remains. Each frame, Update reads the pointer in world space. A press records the
 * drag start, checks the UI raycaster and raises OnTouch. Holding either moves the Eraser or, with
 * the pen, draws the ShotPreview trajectory and the DragCircle. Release raises OnRelease with the
 * aim vector, except for a pen drag that moved fast within the last FAST_DRAG_DURATION seconds.
 * Game-over and level-load events set resetInput, so a held drag stops acting until the next
 * press.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Controls : MonoBehaviour
{
    private Camera camera;
    public Transform arrowHeadTransform, arrowBodyFrontTransform, arrowBodyBackTransform, arrowTailTransform, backgroundTransform, arrowLine;
    public Material arrowMaterial;
    private GraphicRaycaster graphicRaycaster;
    private Transform playerTransform;
    private Eraser eraser;
    private DragCircle dragCircle;
    /// <summary>
    /// Set on each press when the pointer starts over a UI graphic; while true, hold and release do
    /// nothing until the next press.
    /// </summary>
    private bool uiTouched;
    private ShotPreview shotPreview;
    private Player player;
    /// <summary>
    /// Set by game-over and level-load events and cleared on the next press, so a drag that is in
    /// progress when they fire is dropped.
    /// </summary>
    private bool resetInput;
    /// <summary>
    /// dragStart is in screen pixels and is refreshed only on a press while the player is still.
    /// The other vectors are world points taken 10 units in front of the camera, and shootDirection
    /// runs from the player toward the pointer.
    /// </summary>
    private Vector3 dragStart, dragStartWorldPosition, currentWorldPosition, lastWorldPosition, shootDirection;
    private bool dragging;
    private Vector3 eraserOriginalScale;
    /// <summary>
    /// Time.time of the last frame whose eased drag speed passed the threshold, reset to 0 on each
    /// press; ShotPreview fades its line in from this moment.
    /// </summary>
    public float lastFastDragTime
    {
        get;
        private set;
    }

    // Touch release events
    public delegate void Release(Vector3 direction);
    /// <summary>
    /// Raised on release with shootDirection, which points from the player to the pointer; Player
    /// negates it so the shot flies away from the pointer.
    /// </summary>
    public static event Release OnRelease;

    // Touch events
    public delegate void Touch();
    public static event Touch OnTouch;

    void Start()
    {
        camera = Camera.main;
        graphicRaycaster = FindObjectOfType<GraphicRaycaster>();
        shotPreview = FindObjectOfType<ShotPreview>();
        dragCircle = GetComponentInChildren<DragCircle>();
        player = FindObjectOfType<Player>();
        playerTransform = player.transform;
        eraser = FindObjectOfType<Eraser>();

        Game.OnGameOver += OnGameOver;
        Game.OnLoadLevel += OnLoadLevel;
    }

    /// <summary>
    /// Squared per-frame pointer movement, smoothed so it rises gradually but drops at once.
    /// </summary>
    private float easedDragSpeed;
    public const float FAST_DRAG_DURATION = 0.5f;
    void Update()
    {
        // Input is ignored entirely outside PLAYING or once energy is spent, including the release
        // of a drag that began earlier.
        if (Game.State != Game.GameState.PLAYING || Energy.instance.energy <= 0)
            return;

        currentWorldPosition = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));

        if (Input.GetMouseButtonDown(0))
        {
            // Only a press while the player is still moves the screen-space anchor; otherwise the
            // anchor from an earlier press is kept and used for the drag-start test below.
            if (player.speed == 0)
            {
                dragStart = Input.mousePosition;
            }

            dragStartWorldPosition = currentWorldPosition;
            dragging = false;
            resetInput = false;
            lastFastDragTime = 0;
            easedDragSpeed = 0;
            uiTouched = CheckUITouched();

            if (uiTouched)
                return;

            if (OnTouch != null)
                OnTouch();

            if (Tools.toolType == Tools.ToolType.ERASER)
            {
                eraser.Activate(currentWorldPosition);
                eraser.UpdatePosition(currentWorldPosition);
                SoundManager.instance.PlaySFXId((int)SoundId.ERASER_IN);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // Squared world distance since lastWorldPosition; that position is updated only in
            // some branches, so this can cover several frames of movement.
            float dragSpeed = Vector3.SqrMagnitude(lastWorldPosition - currentWorldPosition);

            // Drops straight to a smaller value but rises by blending in 5*deltaTime of the new
            // one: at 60 fps a jump from 0 to 0.01 gives 0.9167*0 + 0.0833*0.01 ≈ 0.00083.
            easedDragSpeed = dragSpeed < easedDragSpeed
                ? dragSpeed
                : (1 - Time.deltaTime * 5) * easedDragSpeed + Time.deltaTime * 5 * dragSpeed;

            // The threshold scales with frame time: at 60 fps it is 0.2*0.0167 ≈ 0.0033 squared
            // units.
            if (easedDragSpeed > Time.deltaTime * 0.2f)
                lastFastDragTime = Time.time;

            if (!uiTouched && !resetInput)
            {
                if (Tools.toolType == Tools.ToolType.ERASER)
                {
                    Vector3 clampedFingerPos = dragStartWorldPosition + Vector3.ClampMagnitude(currentWorldPosition - dragStartWorldPosition, 0.6f); // clamp it to some distance from the first place we touched
                    eraser.UpdatePosition(clampedFingerPos);

                    // Sound
                    float distance = Vector2.Distance(lastWorldPosition, currentWorldPosition) * Time.deltaTime;
                    // Distance is multiplied by deltaTime, so the amount passed on grows with both
                    // pointer speed and frame length.
                    SoundManager.instance.SetEraserAmount(distance * 10);

                    lastWorldPosition = currentWorldPosition;
                }
                else if (dragging)
                {
                    if (Tools.toolType == Tools.ToolType.PEN)
                    {
                        if (uiTouched)
                        {
                            dragCircle.RemoveCircle(false);
                            shotPreview.ClearPreview();
                        }
                        else
                        {
                            // The preview is redrawn only after the pointer moves more than 1e-6
                            // squared units since the last redraw; the click sound needs ten times
                            // that.
                            if (dragSpeed > 0.000001f)
                            {
                                lastWorldPosition = currentWorldPosition;
                                // Z is zeroed to keep the aim in the 2D plane; ShotPreview gets
                                // the negated vector, which is the direction the shot will take.
                                shootDirection = currentWorldPosition - playerTransform.position;
                                shootDirection.z = 0;

                                // Draw preview
                                Transform playerTr = FindObjectOfType<Player>().transform;
                                shotPreview.DrawPreview(playerTr.position, -shootDirection, Vector2.Distance(dragStartWorldPosition, currentWorldPosition), playerTransform.position);

                                if (dragSpeed > 0.00001f)
                                    SoundManager.instance.PlayClick();
                            }
                        }   
                        // Called on every held frame even when the pointer is still, so the circle
                        // keeps easing to full size.
                        dragCircle.UpdateCircle(playerTransform.position, shootDirection);
                    }
                }
                else if (Vector2.Distance(dragStart, Input.mousePosition) > 0)
                {
                    // Dragging starts on the first held frame whose screen position differs at all
                    // from dragStart; seeding lastWorldPosition makes the next speed measure start
                    // here.
                    lastWorldPosition = currentWorldPosition;
                    dragging = true;
                }
            }
        }
        else if (Input.GetMouseButtonUp(0) && !uiTouched && !resetInput)
        {
            // The eraser always reports a release, with whatever shootDirection was last set, and
            // Deactivate hands control back to the pen.
            if (Tools.toolType == Tools.ToolType.ERASER)
            {
                if (OnRelease != null)
                    OnRelease(shootDirection);

                eraser.Deactivate();
                SoundManager.instance.PlaySFXId((int)SoundId.ERASER_OUT);
            }
            else if (dragging)
            {
                if (Tools.toolType == Tools.ToolType.PEN)
                {
                    // A pen release fires only after the pointer has been slow for
                    // FAST_DRAG_DURATION: with the last fast frame at 2.0 s, a release at 2.3 s
                    // fails 2.3 > 2.5, so the circle shrinks and no shot fires.
                    if (Time.time > lastFastDragTime + FAST_DRAG_DURATION)
                    {
                        if (OnRelease != null)
                            OnRelease(shootDirection);

                        dragCircle.RemoveCircle(true);
                    }
                    else
                    {
                        dragCircle.RemoveCircle(false);
                    }
                }

                // The preview is cleared whether or not the shot fired.
                shotPreview.ClearPreview();
            }
        }
    }

    void OnGameOver()
    {
        shotPreview.ClearPreview();
        dragCircle.RemoveCircle(false);
        resetInput = true;
    }

    void OnLoadLevel(bool completed)
    {
        resetInput = true;
    }

    /// <summary>
    /// Stretches arrowLine between the press point and the pointer. For points 2 units apart,
    /// distance is 1, so the line sits at the midpoint, faces the press point, gets x-scale 1 and a
    /// texture repeat of 5.
    /// </summary>
    void UpdateArrow()
    {
        Vector3 clickDown = dragStartWorldPosition;
        Vector3 clickUp = currentWorldPosition;

        float distance = Vector2.Distance(clickDown, clickUp) * 0.5f;

        transform.position = new Vector3(clickDown.x, clickDown.y, transform.position.z);
        arrowLine.position = clickDown * 0.5f + clickUp * 0.5f;
        arrowLine.right = clickDown - clickUp;
        arrowLine.localScale = new Vector3(distance, arrowLine.localScale.y, arrowLine.localScale.z);
        arrowMaterial.SetTextureScale("_MainTex", new Vector2(distance * 5, 1));
    }

    /// <summary>
    /// True when the raycaster reports any UI graphic under the current pointer position.
    /// </summary>
    public bool CheckUITouched()
    {
        PointerEventData p = new PointerEventData(null);
        p.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        graphicRaycaster.Raycast(p, results);
        return (results.Count > 0);
    }

    /// <summary>
    /// The handlers are removed here so Game's static events stop calling this component after it
    /// is destroyed.
    /// </summary>
    void OnDestroy()
    {
        Game.OnGameOver -= OnGameOver;
        Game.OnLoadLevel -= OnLoadLevel;
    }
}
