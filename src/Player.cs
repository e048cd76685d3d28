/*
 * Moves the ball after a pen shot and bounces it off the level. OnRelease sets a unit velocity and
 * speed 17, and SetNextContact asks Level.Raycast for the next wall hit. Each Update decays speed
 * by friction and steps the position. Once a step stops getting closer to the contact point, the
 * ball snaps there, reflects, plays effects and raycasts again. Points along each step are passed
 * to the static DoCheckCollision delegate; below speed 0.3 the ball stops, and with no energy left
 * that ends the game.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    Vector3 origin;
    PaintParticles paintParticles;
    public Transform rotateParticlesParent;
    public ParticleSystem collisionParticleSystem;
    ParticleSystem.MainModule collisionParticleSystemMain;

    public delegate void CheckCollision(Vector3 interpolatedPlayerPosition, float playerSpeed);
    /// <summary>
    /// A plain static delegate invoked by Update for every sample; it must be assigned before a
    /// shot moves the ball, or the call throws.
    /// </summary>
    public static CheckCollision DoCheckCollision;

    // Color
    public SpriteRenderer colorDotSprite, colorDotOutline, eraserSprite;

    // Data
    public float speed
    {
        get;
        private set;
    }

    /// <summary>
    /// Unit length at launch; each bounce reflects it and scales it by 0.9, so the actual motion,
    /// velocity*speed, also shrinks per bounce.
    /// </summary>
    public Vector3 velocity
    {
        get;
        private set;
    }

    CameraManager cameraManager;

    bool gravity;
    float levelFriction = 1.75f;
    const float DEFAULT_FRICTION = 1.75f;
    const float LOW_FRICTION = 0.2f;
    bool pinballSFX;
    float lastHitTime;
    /// <summary>
    /// Set when a target is hit; the next moving Update returns early, so the ball pauses for one
    /// frame.
    /// </summary>
    bool waitOneFrame;
    Vector3 nextContactPoint, nextNormal;
    float nextNormalizedHitAngle;
    /// <summary>
    /// Smallest squared distance to nextContactPoint seen so far; a step that fails to lower it
    /// counts as reaching the contact.
    /// </summary>
    float lastSqrDistanceToContact;
    bool pinball;

    void Start()
    {
        velocity = Vector3.zero;
        origin = transform.position;

        Controls.OnRelease += OnRelease;
        Controls.OnTouch += OnTouch;
        Tools.OnSwitchTool += OnSwitchTool;
        Game.OnLoadLevel += OnLoadLevel;
        Target.OnHitTarget += OnHitTarget;
        Game.OnChangeState += OnChangeState;

        collisionParticleSystemMain = collisionParticleSystem.main;
        cameraManager = FindObjectOfType<CameraManager>();
        paintParticles = GetComponentInChildren<PaintParticles>();
    }

    void OnHitTarget()
    {
        waitOneFrame = true;
    }

    void OnSwitchTool(Tools.ToolType newToolType)
    {
        colorDotSprite.enabled = newToolType == Tools.ToolType.PEN;
        colorDotOutline.enabled = newToolType == Tools.ToolType.PEN;
        eraserSprite.enabled = newToolType != Tools.ToolType.PEN;
        eraserSprite.transform.eulerAngles = Vector3.zero;
    }

    void Update()
    {
        if (Game.State != Game.GameState.PLAYING && Game.State != Game.GameState.WIN)
            return;

        // Below 0.3 the ball counts as stopped. Update also runs during WIN, but game over is
        // called only while PLAYING.
        if (speed < 0.3f)
        {
            speed = 0;

            if (Game.State == Game.GameState.PLAYING)
            {
                if (Energy.instance.energy <= 0)
                {
                    Game.instance.CallGameOver();
                }
            }

            return;
        }

        if (waitOneFrame)
        {
            waitOneFrame = false;
            return;
        }

        // Raises the time scale toward 1 by 10 per second, clamped to 0..1.
        Time.timeScale = Mathf.Clamp01(Time.timeScale + Time.deltaTime * 10);
        rotateParticlesParent.RotateAround(Vector3.forward, Time.deltaTime * 10);

        // Exponential decay: at 60 fps with friction 1.75, speed is multiplied by about 0.971 per
        // frame, so 17 falls below 0.3 after roughly 136 frames if nothing adds speed.
        speed *= 1 - Time.deltaTime * levelFriction;

        Vector3 interpolatedPlayerPosition = transform.position + velocity * speed * Time.deltaTime;

        float currentSqrDistanceToContact = Vector2.SqrMagnitude(interpolatedPlayerPosition - nextContactPoint);

        // Still approaching the wall, so the step is kept and the new minimum is recorded.
        if (currentSqrDistanceToContact < lastSqrDistanceToContact)
        {
            lastSqrDistanceToContact = currentSqrDistanceToContact;
        }
        else
        {
            // Otherwise the step would pass the contact, so the ball is placed exactly on it.
            interpolatedPlayerPosition = nextContactPoint;

            // A bounce within 0.04 s of the last one is skipped, and the ball stays pinned to the
            // contact point.
            if (Time.time > lastHitTime + 0.04f)
            {
                if (speed > 1f)
                {
                    collisionParticleSystem.transform.up = Quaternion.Euler(0, 0, 30) * nextNormal;

                    Debug.DrawRay(collisionParticleSystem.transform.position, nextNormal, Color.black, 0.3f);
                    // Speed 10 with normalized angle 0.5 gives 10*(0.05+0.05) = 1, so particles
                    // start between 0.8 and 1.
                    float particleSpeed = Mathf.Max(5, speed) * (0.05f + 0.1f * nextNormalizedHitAngle);
                    collisionParticleSystem.transform.position = interpolatedPlayerPosition;
                    collisionParticleSystemMain.startSpeed = new ParticleSystem.MinMaxCurve(particleSpeed * 0.8f, particleSpeed);
                    // Integer Random.Range excludes the upper bound, so 2 or 3 particles are
                    // emitted.
                    collisionParticleSystem.Emit(Random.Range(2, 4));

                    cameraManager.ScreenShake(velocity * speed);

                    if (!pinballSFX)
                        SoundManager.instance.PlaySFXId((int)SoundId.COLLIDE, nextNormalizedHitAngle, true);
                    else
                        SoundManager.instance.PlaySFXId((int)SoundId.PINBALL, nextNormalizedHitAngle, false);
                }

                // In pinball levels each bounce adds 3 speed, capped at 15.
                if (pinball)
                    speed = Mathf.Min(speed + 3, 15);

                // Screen shake above still used the old velocity; the next raycast starts from the
                // contact point in the reflected direction.
                velocity = Vector3.Reflect(velocity, nextNormal) * 0.9f;
                lastHitTime = Time.time;
                SetNextContact(nextContactPoint, velocity);
            }
        }

        float distToTarget = Vector3.Distance(transform.position, interpolatedPlayerPosition);
        // About 30 samples per world unit moved, at least one: a 0.2-unit step gives 6 checks at t
        // = 1/6 up to 1, so the starting point is not re-checked.
        int steps = Mathf.RoundToInt(distToTarget * 30);
        steps = Mathf.Max(steps, 1);

        for (int n = 0; n < steps; n++)
        {
            float t = (n + 1f) / steps;
            Vector3 currentCheckpoint = (1 - t) * transform.position + t * interpolatedPlayerPosition;
            DoCheckCollision(currentCheckpoint, speed);
        }

        transform.position = interpolatedPlayerPosition;
    }

    void OnRelease(Vector3 v)
    {
        if (Tools.toolType != Tools.ToolType.PEN)
            return;

        // Negated so the ball flies away from the pointer, opposite to the player-to-pointer
        // vector from Controls.
        velocity = -v.normalized;
        speed = 17f;
        SetNextContact(transform.position, velocity);
    }

    /// <summary>
    /// If the raycast finds nothing, the previous contact data is left unchanged.
    /// </summary>
    void SetNextContact(Vector3 pos, Vector3 dir)
    {
        Vector3 normal, hitPos;
        float normalizedAngle;
        // Get nextContactPosition using Level's hitmap
        if (Level.instance.Raycast(pos, dir, 99999f, out normal, out hitPos, out normalizedAngle))
        {
            nextNormal = normal;
            nextContactPoint = hitPos;
            nextNormalizedHitAngle = normalizedAngle;
            lastSqrDistanceToContact = Vector2.SqrMagnitude(pos - nextContactPoint);
        }
    }

    void OnChangeState(Game.GameState newGameState)
    {

    }

    void OnTouch()
    {

    }

    void OnLoadLevel(bool completed)
    {
        speed = 0;

        if (completed)
        {
            // With no stored origins, the ball goes back to where it stood at Start; otherwise it
            // goes to the first origin, converted from hitmap coordinates.
            if(Level.instance.originPositions.Count == 0)
                transform.position = origin;
            else
                transform.position = Level.instance.HitmapToWorldCoordinate(Level.instance.originPositions[0].x, Level.instance.originPositions[0].y);
            gravity = FileHandler.instance.loadedFile.hasGravity;
            // Both the speed boost and the pinball sound come from the same file flag.
            pinball = FileHandler.instance.loadedFile.pinballSFX;
            pinballSFX = FileHandler.instance.loadedFile.pinballSFX;
            levelFriction = FileHandler.instance.loadedFile.lowFriction ? LOW_FRICTION : DEFAULT_FRICTION;
        }
    }

    void OnDestroy()
    {
        Game.OnLoadLevel -= OnLoadLevel;
        Controls.OnRelease -= OnRelease;
        Controls.OnTouch -= OnTouch;
        Tools.OnSwitchTool -= OnSwitchTool;
        Target.OnHitTarget -= OnHitTarget;
        Game.OnChangeState -= OnChangeState;
    }
}
