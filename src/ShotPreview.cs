/*
 * Draws the aiming line for the pen. Controls calls DrawPreview with the player position and shot
 * direction whenever the pointer moves. It raycasts through Level for up to two bounces, stores
 * the points and redraws a Vectrosity line; ClearPreview empties the line and hides the object.
 * While the line is visible, Update bobs the UI marker and fades the material in by the time since
 * Controls' last fast drag.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using System.Linq;

public class ShotPreview : MonoBehaviour
{
    private LineRenderer lineRenderer;
    VectorLine vectorLine;
    Transform playerTransform;
    List<Vector3> trajectory = new List<Vector3>();
    public Material material;
    public Texture2D texture;
    public Transform uiTransform;
    public Transform circle;
    Bounds bounds;
    bool visible;
    Controls controls;

    // Use this for initialization
    void Start()
    {
        controls = FindObjectOfType<Controls>();
        lineRenderer = GetComponent<LineRenderer>();
        List<Vector3> lines = new List<Vector3>();
        playerTransform = FindObjectOfType<Player>().transform;
        vectorLine = new VectorLine("Line", lines, texture, 1.0f, LineType.Continuous);
        vectorLine.textureScale = 1;
        vectorLine.material = material;
    }

    void Update()
    {
        if (!visible)
            return;

        uiTransform.localPosition = new Vector3(-Mathf.Abs(Mathf.Sin(Time.time * 6)) * 0.05f - 0.16f, 0, 0);
        // Goes from 0 to 1 over FAST_DRAG_DURATION after the last fast drag, so 0.25 s later it is
        // 0.5, reaching full when a release would fire.
        float fade = Mathf.Clamp01((Time.time - controls.lastFastDragTime) / Controls.FAST_DRAG_DURATION);
        material.SetFloat("_Fade", fade);
    }

    public void DrawPreview(Vector3 startPos, Vector3 velocity, float dragDistance, Vector3 playerPos)
    {
        startPos.z = 0;

        transform.position = playerPos;
        transform.right = velocity;
        // Moved 0.01 along the direction so the first raycast starts just ahead of the player
        // position.
        startPos += (velocity.normalized * 0.01f);
        trajectory.Clear();

        // At most two bounces, so trajectory holds the start plus up to two hit points.
        const int checks = 2;
        Vector3 lastPositionChecked = startPos;

        playerTransform.right = velocity;

        trajectory.Add(startPos);

        for (int i = 0; i < checks; i++)
        {
            Vector3 normal, hitPos;
            float angle;

            if (!Level.instance.Raycast(lastPositionChecked, velocity, 9999f, out normal, out hitPos, out angle))
                break;

            trajectory.Add(hitPos);
            velocity = Vector3.Reflect(velocity, normal);
            lastPositionChecked = hitPos;
        }

        DrawPreview();
    }

    void DrawPreview()
    {
        float easeSpeed = 10;
        // Eases the circle's scale toward 0.2 at 10 per second.
        circle.localScale = (1 - Time.deltaTime * easeSpeed) * circle.localScale + Time.deltaTime * easeSpeed * Vector3.one * 0.2f;

        // Pixels per world width of 0.03 units: a 1920-pixel screen with orthographic size 5 gives
        // 11.52.
        float unitDist = Mathf.Max(Screen.width, Screen.height) * 0.03f / Camera.main.orthographicSize;
        vectorLine.SetWidth(unitDist);

        vectorLine.points3.Clear();
        int trCount = trajectory.Count;

        Vector3 lastDrawnPoint = Vector3.zero;
        for (int i = 0; i < trCount && i < trajectory.Count; i++)
        {
            if (i < trCount - 1)
            {
                vectorLine.points3.Add(trajectory[i]);
            }
            else
            {
                // The last segment is capped at 1 unit: from (0,0) toward (3,4) it ends at
                // (0.6,0.8). With only the start point, the cap is measured from the world origin.
                Vector3 toAdd = Vector3.ClampMagnitude(trajectory[i] - lastDrawnPoint, 1);

                vectorLine.points3.Add(lastDrawnPoint + toAdd);
            }

            lastDrawnPoint = trajectory[i];
        }

        vectorLine.Draw3D();

        visible = true;
    }

    public void ClearPreview()
    {
        visible = false;
        circle.localScale = Vector3.zero;
        vectorLine.points3.Clear();
        vectorLine.Draw3D();
        // The object is moved far away rather than disabled; Update still runs but returns early
        // because visible is false.
        transform.position = new Vector3(1000, 1000, 1000);
    }
}
