/*
 * Holds the level texture, derives a per-pixel hitmap of solid and target pixels from its colors,
 * and answers erase, collision and raycast queries against it. Game.OnLoadLevel with completed
 * false loads the file handler's texture, and Menu undo restores the snapshot taken at load time.
 * Both paths go through TextureLoadCompleted, which swaps the sprite, refits the collider that
 * sets levelBounds, takes a new snapshot, rebuilds the hitmap and fades the lines in. Coordinate
 * helpers map world points through levelBounds, so queries need a loaded texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(FileHandler))]
public class Level : MonoBehaviour
{
    private FileHandler fileHandler;
    public static Level instance;
    private List<Color[]> brushPixels = new List<Color[]>();

    private new Camera camera;

    /// <summary>
    /// Texture currently shown and painted by Erase; textureBackup is the snapshot from load time
    /// that undo returns to.
    /// </summary>
    private Texture2D texture;
    private Texture2D textureBackup;

    public Texture2D eraserTexture;
    public Texture2D[] brushTextures;
    private Color[] eraserPixels;

    public const int ERASER_X_RES = 38;
    public const int ERASER_Y_RES = 68;

    /// <summary>
    /// Indexed [x, y] in texture pixels and resized to match the texture; solid pixels stop
    /// raycasts.
    /// </summary>
    private HitmapPixel[,] hitmap;
    private Targets targets;

    public Bounds levelBounds { get; private set; }

    private void Start()
    {
        if (instance != null) { Destroy(this); return; }
        instance = this;

        targets = FindObjectOfType<Targets>();

        fileHandler = GetComponent<FileHandler>();
        camera = FindObjectOfType<Camera>();

        for (int i = 0; i < brushTextures.Length; i++)
            brushPixels.Add(brushTextures[i].GetPixels());

        eraserPixels = eraserTexture.GetPixels();

        Controls.OnTouch += OnTouch;
        Menu.OnUndo += OnUndo;
        Game.OnLoadLevel += OnLoadLevel;
    }

    public void LoadLevel(bool loadNew)
    {        
        Texture2D oldTexture = texture;
        if (loadNew)
        {
            Texture2D t = fileHandler.loadedTexture;
            if (t != null)
            {
                TextureLoadCompleted(t, true);
            }
        }
        else
        {
            // Undo shows a fresh clone of the snapshot, so later erasing never changes the
            // snapshot itself.
            texture = Instantiate(textureBackup);
            TextureLoadCompleted(texture, true);
        }
        // The file handler's texture is its own; a copy made here goes once it is replaced.
        if (oldTexture != null && oldTexture != texture && oldTexture != fileHandler.loadedTexture) Destroy(oldTexture);
    }

    

    public void TextureLoadCompleted(Texture2D texture, bool resetTargets)
    {
        this.texture = texture;
        // On the first load there is no snapshot, so nothing is destroyed; later loads free the
        // previous sprite and snapshot before making new ones.
        if (textureBackup != null) { Destroy(GetComponent<SpriteRenderer>().sprite); Destroy(textureBackup); }
        
        Sprite s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
        GetComponent<SpriteRenderer>().sprite = s;
        // The old collider is removed so a new one is sized to the new sprite, and levelBounds is
        // read from it once here.
        if (GetComponent<BoxCollider2D>() != null) Destroy(GetComponent<BoxCollider2D>());
        levelBounds = gameObject.AddComponent<BoxCollider2D>().bounds;        
        
        // The snapshot is taken before any erasing, so undo returns to the loaded state.
        textureBackup = Instantiate(texture);
        
        UpdateHitMap(resetTargets);
        StartCoroutine(FadeInLines());

        Game.instance.CallLoadLevelCompleted();

    }

    /// <summary>
    /// Centers of clusters of blue pixels, in texture pixel coordinates; refreshed only when
    /// targets are reset.
    /// </summary>
    public List<Vector2> originPositions { get; private set; }
    private void UpdateHitMap(bool resetTargets)
    {
        List<Vector2> targetPositionsRaw = new List<Vector2>();
        List<Vector2> originPositionsRaw = new List<Vector2>();

        int textureWidth = texture.width;
        int textureHeight = texture.height;

        // Texture diagonal in pixels, used as the step limit for raycasts; a 300 by 400 texture
        // gives 500.
        maxWidth = Mathf.Sqrt(textureWidth*textureWidth + texture.height * texture.height);

        Debug.Log("Max with " + maxWidth);

        Color[] colors = texture.GetPixels(0, 0, textureWidth, textureHeight);
        
        if (hitmap == null) InitHitmap(textureWidth, textureHeight);
        if (hitmap.GetLength(0) != textureWidth || hitmap.GetLength(1) != textureHeight) InitHitmap(textureWidth, textureHeight);

        for (int x = 0; x < textureWidth; x++)
        {
            for (int y = 0; y < textureHeight; y++)
            {
                // GetPixels lists rows from the bottom up, so pixel (x, y) is at x + y * width;
                // with width 100, (3, 2) is index 203.
                int c = x + y * textureWidth;

                // Pixels with red and blue both under 0.2 are solid, and every border pixel is
                // solid too, so the texture edge always blocks.
                bool s = (colors[c].b < 0.2f && colors[c].r < 0.2f) || (x == 0 || x == textureWidth - 1 || y == 0 || y == textureHeight - 1);
                // Strong red with little green marks a target and strong blue with little green an
                // origin; only solid and target are stored in the hitmap.
                bool t = colors[c].r > 0.9f && colors[c].g < 0.2f;
                bool o = colors[c].b > 0.9f && colors[c].g < 0.2f;

                hitmap[x, y].solid = s;
                hitmap[x, y].target = t;
                if (t && resetTargets)
                    targetPositionsRaw.Add(new Vector2(x, y));
                if (o && resetTargets)
                    originPositionsRaw.Add(new Vector2(x, y));
            }
        }

        if(resetTargets) {
            // A cluster must contain more than 40 target pixels, or more than 100 origin pixels,
            // to count.
            List<Vector2> targetPositions = SortList(targetPositionsRaw, 40);
            Debug.Log("Target count: " + targetPositions.Count);
            targets.SetTargets(targetPositions, FileHandler.instance.loadedFile);

            originPositions = SortList(originPositionsRaw, 100);
            Debug.Log("Origin position count: " + originPositions.Count);
        }

        Debug.Log("Hitmap updated.");
    }

    private void InitHitmap(int textureWidth, int textureHeight)
    {
        hitmap = new HitmapPixel[textureWidth, textureHeight];
        for (int x = 0; x < textureWidth; x++)
        {
            for (int y = 0; y < textureHeight; y++)
            {
                hitmap[x, y] = new HitmapPixel(false, false);
            }
        }
    }

    /// <summary>
    /// Greedy clustering in scan order. Each point joins the first cluster whose center lies within
    /// 25 pixels on both axes and moves that center to the running mean; otherwise it starts a new
    /// cluster. Clusters with at most minAreaSize points are dropped. Example: a center at (10, 10)
    /// holding one point takes (20, 10), its count becomes 2, n is 0.5 and the center moves to (15,
    /// 10). An empty input gives an empty list.
    /// </summary>
    private List<Vector2> SortList(List<Vector2> positionsRaw, int minAreaSize)
    {
        List<Vector2> positionsMinimized = new List<Vector2>();
        List<int> nPositionsInPositionsMinimized = new List<int>();
        for (int p = 0; p < positionsRaw.Count; p++)
        {
            if (p == 0)
            {
                positionsMinimized.Add(positionsRaw[p]);
                nPositionsInPositionsMinimized.Add(1);
            }
            else
            {
                // Check if added already
                bool added = true;
                for (int i = 0; i < positionsMinimized.Count; i++)
                {
                    if (Mathf.Abs(positionsRaw[p].x - positionsMinimized[i].x) < 25 && Mathf.Abs(positionsRaw[p].y - positionsMinimized[i].y) < 25)
                    {
                        // Do not add but edit the current one
                        nPositionsInPositionsMinimized[i]++;
                        float n = 1.0f / nPositionsInPositionsMinimized[i];
                        positionsMinimized[i] = n * positionsRaw[p] + (1 - n) * positionsMinimized[i];
                        added = false;
                        break;
                    }
                }

                if (added)
                {
                    positionsMinimized.Add(positionsRaw[p]);
                    nPositionsInPositionsMinimized.Add(1);
                }
            }
        }

        List<Vector2> positions = new List<Vector2>();
        for (int b = 0; b < positionsMinimized.Count; b++)
        {
            if (nPositionsInPositionsMinimized[b] > minAreaSize)
                positions.Add(positionsMinimized[b]);
        }
        return positions;
    }

    private void OnTouch()
    {
    }

    float maxWidth;

	public void Erase(Vector3 worldPos) {
		Erase(worldPos, true);
	}
    /// <summary>
    /// Stamps the eraser centered on the point. Each eraser pixel with alpha above 0.5 replaces the
    /// texture pixel, with no blending. Example: at the center of a 200-pixel-wide texture, a
    /// 38-pixel-wide eraser starts at x = 81.
    /// </summary>
    public void Erase(Vector3 worldPos, bool updateNow)
    {
        Vector2 normalizedPosition = WorldToNormalizedCoordinate(worldPos);

        int textureWidth = texture.width;
        int textureHeight = texture.height;

		int x = Mathf.RoundToInt(normalizedPosition.x*textureWidth - eraserTexture.width*0.5f);
        int y = Mathf.RoundToInt(normalizedPosition.y*textureHeight - eraserTexture.height*0.5f);

        for (int xr = 0; xr < eraserTexture.width; xr++)
        {
            for (int yr = 0; yr < eraserTexture.height; yr++)
            {
                if (eraserPixels[xr + yr * eraserTexture.width].a > 0.5f)
                    texture.SetPixel(x + xr, y + yr, eraserPixels[xr + yr * eraserTexture.width]);
            }
        }

        texture.Apply();

        // Passing false lets a caller stamp several times and rebuild the hitmap once; targets and
        // origins are kept either way.
        if(updateNow)
            UpdateHitMap(false);
    }

    /// <summary>
    /// Checks texture colors rather than the hitmap. It reads a w by h block centered on the point,
    /// clamped to stay inside the texture, and reports a hit if any pixel has red above 0.8.
    /// Example: on a 200-wide texture with w 10, normalized x 0.99 gives 193, which is clamped to
    /// 190.
    /// </summary>
    public bool CheckCollision(Vector3 worldPos, int w, int h)
    {
        Vector2 normalizedPosition = WorldToNormalizedCoordinate(worldPos);
        int x = Mathf.Clamp(Mathf.RoundToInt(normalizedPosition.x * texture.width - 0.5f * w), 0, texture.width - w);
        int y = Mathf.Clamp(Mathf.RoundToInt(normalizedPosition.y * texture.height - 0.5f * h), 0, texture.height - h);
        Color[] pixels = texture.GetPixels(x, y, w, h);

        foreach (Color c in pixels)
        {
            if (c.r > 0.8f) return true;
        }

        return false;
    }

    /// <summary>
    /// Marches one pixel per step along dir, for fewer than both maxWidth and distance steps, until
    /// it reaches a solid or out-of-range pixel. The last free pixel is the hit, and 30 parallel
    /// side rays sample the nearby surface to estimate the normal. Without a hit it returns false,
    /// with worldHitPosition zero, normal -dir and normalizedHitAngle 0.5.
    /// </summary>
    public bool Raycast(Vector3 worldPos, Vector3 direction, float distance, out Vector3 normal, out Vector3 worldHitPosition, out float normalizedHitAngle)
    {
        worldHitPosition = Vector3.zero;
        Vector3 dir = direction.normalized;

        Vector2 normalized = WorldToNormalizedCoordinate(worldPos);

        List<RaycastHit> hitPosList = new List<RaycastHit>();
        normalizedHitAngle = 0.5f;
        
        int hitStep = int.MaxValue;

        Vector2 startPos = Vector3.Scale(normalized, new Vector2(texture.width, texture.height));

        int xGridPosition = Mathf.RoundToInt(startPos.x);
        int yGridPosition = Mathf.RoundToInt(startPos.y);

        RaycastHit hit = null;

        bool hitObstacle = false;
        for (int j = 0; j < maxWidth && j < distance; j++)
        {
            int x = Mathf.RoundToInt(startPos.x + j * dir.x);
            int y = Mathf.RoundToInt(startPos.y + j * dir.y);

            if (x < 0 || x >= texture.width || y < 0 || y >= texture.height)
            {
                hitObstacle = true;
            }
            else
            {
                if (hitmap[x, y].solid)
                {
                    hitObstacle = true;
                }
            }

            if (hitObstacle)
            {

                // Stores the last free pixel before the obstacle, or the rounded start when the
                // first step is blocked.
                hit = new RaycastHit(new Vector3(xGridPosition, yGridPosition, 0), 0);
                
                hitStep = Mathf.Min(j, hitStep);
                break;
            }

            xGridPosition = x;
            yGridPosition = y;
        }

        if (hit == null)
        {
            normal = -dir;
            return false;
        }

        // Step hitStep - 1 is the last free step; when the start itself is blocked, this lands one
        // step behind the start.
        int xHit = Mathf.RoundToInt(startPos.x + (hitStep - 1) * dir.x);
        int yHit = Mathf.RoundToInt(startPos.y + (hitStep - 1) * dir.y);

        worldHitPosition = HitmapToWorldCoordinate(xHit, yHit);

        
        for (int o = -15; o <= 15; o++)
        {
            if (o == 0)
            {
                hitPosList.Add(hit);
            }
            else
            {
                // Offsets run along (dir.y, -dir.x), perpendicular to the ray; these side rays
                // have no distance limit.
                Vector2 modifiedStart = startPos + o * new Vector2(dir.y, -dir.x);

                xGridPosition = Mathf.RoundToInt(startPos.x);
                yGridPosition = Mathf.RoundToInt(startPos.y);

                hitObstacle = false;
                for (int j = 0; j < maxWidth; j++)
                {
                    int x = Mathf.RoundToInt(modifiedStart.x + j * dir.x);
                    int y = Mathf.RoundToInt(modifiedStart.y + j * dir.y);

                    if (x < 0 || x >= texture.width || y < 0 || y >= texture.height)
                    {
                        hitObstacle = true;
                    }
                    else
                    {
                        if (hitmap[x, y].solid)
                        {
                            hitObstacle = true;
                        }
                    }

                    if (hitObstacle)
                    {
                        // Only side hits within 40 pixels of the central hit on both axes are
                        // kept; reference stores the step difference from the central ray.
                        if ((Mathf.Abs(xGridPosition - hit.hitPos.x) < 40) && (Mathf.Abs(yGridPosition - hit.hitPos.y) < 40))
                            hitPosList.Add(new RaycastHit(new Vector3(xGridPosition, yGridPosition, 0), j - hitStep));

                        break;
                    }

                    xGridPosition = x;
                    yGridPosition = y;
                }

            }
        }
        

        if (hitPosList.Count == 1)
        {
            normal = -dir;
        }
        else
        {
            normal = Vector3.zero;
            // The differences telescope to the last hit minus the first, a tangent ordered by
            // offset, and rotating (x, y) to (y, -x) gives the normal. For a flat wall square to
            // the ray, the tangent is (dir.y, -dir.x) and the normal comes out as -dir.
            for (int i = 1; i < hitPosList.Count; i++)
            {
                normal += (hitPosList[i].hitPos - hitPosList[i - 1].hitPos);
            }
            normal.Normalize();

            Debug.DrawRay(worldHitPosition - normal * 0.25f, normal * 0.5f, Color.magenta, 0.3f);
            normal = new Vector3(normal.y, -normal.x, 0);
        }


        // The angle runs from 0 to 180 degrees and maps to 1 head-on (180) and 0 grazing (90);
        // angles under 90 give negative values.
        normalizedHitAngle = Vector2.Angle(dir, normal);
        normalizedHitAngle = 1 - Mathf.Abs(180 - normalizedHitAngle) / 90;


        // Pulls the hit point back 0.05 along the ray so it sits off the surface.
        worldHitPosition = worldHitPosition - dir * 0.05f;

        return true;

    }

    // Find normal by tracing
    Vector3 GetLocalNormal(int xCenter, int yCenter, Vector3 direction)
    {
        // Rounds the direction to an axis step and collects boundary cells by walking both ways.
        // It returns the normalized sum of consecutive boundary differences, which equals the last
        // boundary point minus the first.
        Vector2 walkDirection = RoundVectorToWalkDirection(direction);
        List<Vector3> boundary = new List<Vector3>();
        Vector3 walkDirection3 = walkDirection;
        Debug.DrawRay(HitmapToWorldCoordinate(xCenter, yCenter) - walkDirection3 * 1.5f, walkDirection3 * 3f, Color.blue, 1f);

        Walker(xCenter, yCenter, walkDirection, true, ref boundary);
        Walker(xCenter, yCenter, walkDirection, false, ref boundary);

        Vector3 nSum = Vector3.zero;
        for (int i = 1; i < boundary.Count; i++)
        {
            nSum += boundary[i] - boundary[i - 1];
        }
        nSum.Normalize();

        for (int i = 1; i < boundary.Count; i++)
        {
            Debug.DrawRay(HitmapToWorldCoordinate(boundary[i].x, boundary[i].y), nSum * 0.05f, Color.red, 1f);
        }

        return nSum;
    }

    /// <summary>
    /// Takes 20 one-cell steps. The position advances before the check, so a blocked or
    /// out-of-range step leaves the walker on that cell and only turns it a quarter turn; a turn
    /// that would point along avoidDirection is turned once more. The first free cell after a turn
    /// adds the previous cell to boundary.
    /// </summary>
    void Walker(int xPos, int yPos, Vector2 walkDirection, bool cw, ref List<Vector3> boundary)
    {
        bool startFind = true;
        Vector2 avoidDirection = Rotate(walkDirection, !cw);
        for (int i = 0; i < 20; i++)
        {
            xPos += (int)walkDirection.x;
            yPos += (int)walkDirection.y;
            if (xPos < 0 || xPos >= texture.width || yPos < 0 || yPos >= texture.height)
            {
                Vector2 n = Rotate(walkDirection, cw);
                if (n.Equals(avoidDirection)) // Avoid infinite loop
                {
                    n = Rotate(n, cw);
                }
                walkDirection = n;
                startFind = true;
            }
            else if (hitmap[xPos, yPos].solid)
            {
                Vector2 n = Rotate(walkDirection, cw);
                if (n.Equals(avoidDirection)) // Avoid infinite loop
                {
                    n = Rotate(n, cw);
                }
                walkDirection = n;
                startFind = true;
            }
            else
            {
                if (startFind)
                    boundary.Add(new Vector3(xPos - walkDirection.x, yPos - walkDirection.y, 0));
                startFind = false;
            }
        }
    }




    /// <summary>
    /// Keeps hits whose reference is below 0.7 times the mean absolute deviation of all references,
    /// or every hit when that deviation is under 20. An empty list yields NaN values whose
    /// comparisons fail, so the result is empty.
    /// </summary>
    List<RaycastHit> DiscardDistantHits(List<RaycastHit> hitPosList)
    {
        Debug.Log("- - - - - -");
        // Find mean value of reference

        float mean = 0;
        for (int i = 0; i < hitPosList.Count; i++)
        {
            mean += hitPosList[i].reference;
        }
        mean = mean / hitPosList.Count;

        // Find std
        float std = 0;
        for (int i = 0; i < hitPosList.Count; i++)
        {
            std += Mathf.Abs(hitPosList[i].reference - mean);
        }
        std = std / hitPosList.Count;

        // Cut values
        List<RaycastHit> hitPosListNew = new List<RaycastHit>();
        for (int i = 0; i < hitPosList.Count; i++)
        {
            if (Mathf.Abs(hitPosList[i].reference) < std * 0.7f || std < 20)
                hitPosListNew.Add(hitPosList[i]);

            Debug.Log(std + "   " + hitPosList[i].reference);
        }

        return hitPosListNew;
    }

    /// <summary>
    /// InverseTransformPoint divides out localScale, so multiplying it back gives world-sized
    /// offsets comparable with the levelBounds extents; offsets from -extents to +extents map to
    /// 0..1.
    /// </summary>
    public Vector2 WorldToNormalizedCoordinate(Vector3 worldPos)
    {
        Vector3 objectPos = transform.InverseTransformPoint(worldPos);

        // Take scaling into account
        Vector3 scale = transform.localScale;
        objectPos = Vector3.Scale(objectPos, scale);
        
        Vector2 lerpedPosition = Vector2.zero;
        lerpedPosition.x = (objectPos.x / (levelBounds.extents.x)) * 0.5f + 0.5f;
        lerpedPosition.y = (objectPos.y / (levelBounds.extents.y)) * 0.5f + 0.5f;
        
        return lerpedPosition;
    }

    /// <summary>
    /// Snaps the point to the ERASER_X_RES by ERASER_Y_RES grid, clamped to valid indices, outputs
    /// those indices and returns the world position of the grid point. Example: normalized x 0.5
    /// gives 19, which maps back to 0.5; x 1.0 clamps to 37, or 37/38 of the width.
    /// </summary>
    public Vector2 WorldToGridPosition(Vector3 worldPos, out int gridXPos, out int gridYPos)
    {
        Vector3 objectPos = transform.InverseTransformPoint(worldPos);

        // Take scaling into account
        Vector3 scale = transform.localScale;
        objectPos = Vector3.Scale(objectPos, scale);

        float x = (objectPos.x / (levelBounds.extents.x)) * 0.5f + 0.5f;
        float y = (objectPos.y / (levelBounds.extents.y)) * 0.5f + 0.5f;

        x = Mathf.Clamp(x * ERASER_X_RES, 0, ERASER_X_RES - 1);
        y = Mathf.Clamp(y * ERASER_Y_RES, 0, ERASER_Y_RES - 1);

        x = Mathf.Round(x);
        y = Mathf.Round(y);
        
        gridXPos = (int)x;
        gridYPos = (int)y;

        x = x / ERASER_X_RES;
        y = y / ERASER_Y_RES;

        x = (x - 0.5f) * 2 * levelBounds.extents.x;
        y = (y - 0.5f) * 2 * levelBounds.extents.y;

        return transform.TransformPoint(new Vector3(x / transform.localScale.x, y / transform.localScale.y, 0));
    }

    public Vector2 WorldToPixelCoordinate(Vector3 worldPos)
    {
        Vector3 objectPos = transform.InverseTransformPoint(worldPos);
        Vector3 scale = transform.localScale;
        objectPos = Vector3.Scale(objectPos, scale);

        Vector2 lerpedPosition = Vector2.zero;
        lerpedPosition.x = (objectPos.x / (levelBounds.extents.x)) * 0.5f + 0.5f;
        lerpedPosition.y = (objectPos.y / (levelBounds.extents.y)) * 0.5f + 0.5f;
        lerpedPosition = Vector2.Scale(lerpedPosition, new Vector2(texture.width, texture.height));

        return lerpedPosition;
    }

    /// <summary>
    /// Directions skip the 0.5 offset because they carry no translation; a vector as long as
    /// extents.x gives 0.5.
    /// </summary>
    public Vector2 WorldToNormalizedVector(Vector3 worldVector)
    {
        Vector3 objectVector = transform.InverseTransformDirection(worldVector);

        // Take scaling into account
        Vector3 scale = transform.localScale;
        objectVector = Vector3.Scale(objectVector, scale);

        Vector2 lerpedVector = Vector2.zero;
        lerpedVector.x = (objectVector.x / (levelBounds.extents.x)) * 0.5f;
        lerpedVector.y = (objectVector.y / (levelBounds.extents.y)) * 0.5f;

        return lerpedVector;
    }

    /// <summary>
    /// The inverse of WorldToPixelCoordinate: the pixel at half the width and height maps to the
    /// transform's position.
    /// </summary>
    public Vector3 HitmapToWorldCoordinate(float x, float y)
    {
        x/= texture.width;
        y /= texture.height;

        x = (x - 0.5f) * 2 * levelBounds.extents.x;
        y = (y - 0.5f) * 2 * levelBounds.extents.y;
        return transform.TransformPoint(new Vector3(x / transform.localScale.x, y / transform.localScale.y, 0));
    }

    /// <summary>
    /// Hides the lines and waits frame by frame while any Loader object exists. It then plays a
    /// sound and raises _Fade from 0 to 1 at 0.4 per second, about 2.5 seconds.
    /// </summary>
    private IEnumerator FadeInLines() {
        Material material = GetComponent<SpriteRenderer>().material;
        material.SetFloat("_Fade", 0);

        while (FindObjectOfType<Loader>() != null) {
            yield return 0;
        }

        float fade = 0;
        SoundManager.instance.PlaySFXId(5);
        while (fade < 1) {
            fade = Mathf.Clamp01(fade + Time.deltaTime * 0.4f);
            material.SetFloat("_Fade", fade);
            yield return 0;
        }
    }

    private void OnLoadLevel(bool completed) {
        // Only the start-of-load notification loads the texture; the completed one is ignored
        // here.
        if (!completed) {
            LoadLevel(true);
            Debug.Log("Load level. Completed: " + completed);
            return;
        }
    }

    private void OnUndo()
    {
        LoadLevel(false);
    }

    private void OnDestroy()
    {
        Controls.OnTouch -= OnTouch;
        Menu.OnUndo -= OnUndo;
        Game.OnLoadLevel -= OnLoadLevel;
    }



    /// <summary>
    /// Picks the dominant axis; ties and the zero vector fall to the y branch, so zero gives (0,
    /// -1).
    /// </summary>
    private Vector2 RoundVectorToWalkDirection(Vector3 v)
    {
        if (Mathf.Abs(v.x) > Mathf.Abs(v.y))
        {
            if (v.x > 0)
            {
                return new Vector2(1, 0);
            }
            else
            {
                return new Vector2(-1, 0);
            }
        }
        else
        {
            if (v.y > 0)
            {
                return new Vector2(0, 1);
            }
            else
            {
                return new Vector2(0, -1);
            }
        }
    }
    /// <summary>
    /// A quarter turn: clockwise maps (0, 1) to (1, 0), and counterclockwise maps it to (-1, 0).
    /// </summary>
    Vector2 Rotate(Vector2 v, bool cw)
    {
        if (cw)
        {
            return new Vector2(v.y, -v.x);
        }
        else
        {
            return new Vector2(-v.y, v.x);
        }
    }
}

struct HitmapPixel
{
    public bool solid;
    public bool target;

    public HitmapPixel(bool solid, bool target)
    {
        this.solid = solid;
        this.target = target;
    }
}

/// <summary>
/// Declared in the global namespace, so in these files it takes precedence over
/// UnityEngine.RaycastHit; hitPos is in texture pixels.
/// </summary>
public class RaycastHit
{
    public Vector3 hitPos;
    public float reference;

    public RaycastHit(Vector3 hitPos, float reference)
    {
        this.hitPos = hitPos;
        this.reference = reference;
    }
}
