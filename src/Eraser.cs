/*
 * Shows and drives the eraser brush. Controls calls Activate on press, UpdatePosition on each held
 * frame and Deactivate on release. UpdatePosition maps the point to a Level grid cell, marks that
 * cell in eraserGrid and has Level erase there. Deactivate erases once more at the cursor and
 * switches back to the pen. The grid is built only on a completed level load, so one must happen
 * before UpdatePosition runs.
 */
using UnityEngine;

public class Eraser : MonoBehaviour
{
    public Renderer sphereBrushRenderer;
    public GameObject cursor;
    public SpriteRenderer areaRenderer;
    public Transform cursorTransform;
    new ParticleSystem particleSystem;
    Tools tools;

    bool[,] eraserGrid;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
        tools = FindObjectOfType<Tools>();
        sphereBrushRenderer.enabled = false;
        cursor.SetActive(false);

        Game.OnGameOver += OnGameOver;
        Game.OnLoadLevel += OnLoadLevel;
    }

    /// <summary>
    /// While the cursor is shown, the whole object spins slowly about the view axis.
    /// </summary>
    void Update()
    {
        if (cursor.activeInHierarchy)
        {
            transform.RotateAround(Vector3.forward, Time.deltaTime * 0.5f);
        }
    }

    void OnGameOver()
    {
        sphereBrushRenderer.enabled = false;
        cursor.SetActive(false);
    }

    void OnLoadLevel(bool completed)
    {
        if (completed)
        {
            // Indexed [gridX, gridY], so WorldToGridPosition must return x below ERASER_X_RES and y
            // below ERASER_Y_RES, or the access throws.
            eraserGrid = new bool[Level.ERASER_X_RES, Level.ERASER_Y_RES];
        }
    }

    public void UpdatePosition(Vector3 worldPosition)
    {
        int gridY, gridX;
        Vector3 cursorGridPos = Level.instance.WorldToGridPosition(worldPosition, out gridX, out gridY);
        
        // Each visited cell is marked once and stays marked until the next completed level load.
        if (!eraserGrid[gridX, gridY])
        {
            eraserGrid[gridX, gridY] = true;
        }

        cursorTransform.position = worldPosition;
        Level.instance.Erase(cursorGridPos, false);
    }

    public void Activate(Vector3 startPosition)
    {
        sphereBrushRenderer.enabled = true;
        cursor.SetActive(true);
        areaRenderer.enabled = true;
        transform.position = startPosition;
    }

    public void Deactivate()
    {
        // Erase a last time.
        Level.instance.Erase(cursorTransform.position, true);
        sphereBrushRenderer.enabled = false;
        areaRenderer.enabled = false;
        cursor.SetActive(false);

        // Every release returns to the pen tool.
        tools.SelectPen();
    }

    public void Emit()
    {
        Debug.Log("Emit erase particles");
        // Emits 300 particles in one burst.
        particleSystem.Emit(300);
    }

    void OnDestroy()
    {
        Game.OnGameOver -= OnGameOver;
        Game.OnLoadLevel -= OnLoadLevel;
    }
}
