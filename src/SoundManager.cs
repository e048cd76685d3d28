/*
 * Central sound effect player, derived from Sound, kept alive across scene loads as a single
 * instance. It plays effects on target hits, pen releases, taps and throttled clicks, and bends
 * the pitch of the pitched source each frame with the player's speed.
 */
using UnityEngine;

public class SoundManager : Sound {

    public static SoundManager instance;

	Controls controls;
	
	Player player;
	
	float lastClickTime;
	
	
	// Use this for initialization
	void Awake () {
        // base.Awake runs before the singleton check, so it also runs on duplicates that are about
        // to be destroyed.
        base.Awake();

	    // singleton pattern
		if(instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
			// A duplicate destroys its whole GameObject and returns before subscribing to any
			// events.
			Destroy(gameObject);
			return;
		}
		
		player = FindObjectOfType<Player>();
		
		Target.OnHitTarget += OnHitTarget;
		Controls.OnRelease += OnRelease;
		Controls.OnTouch   += OnTouch;
	}
	
	void OnHitTarget() {
        PlaySFXId(0, 1, true);
	}
	
	void OnRelease(Vector3 v) {
		
		// Releases play a sound only while the pen is the active tool.
		if(Tools.toolType == Tools.ToolType.PEN)
            PlaySFXId(1, 0.3f, false);
	}
	
	void OnTouch() {
	}
    
    public void PlayClick() {
        // Clicks less than 0.1 seconds after the last played one are dropped.
        if (Time.time - lastClickTime > 0.1f) {
            lastClickTime = Time.time;
            PlaySFXId(3, 0.1f, false);
        }
    }

    public void PlayTap() {
        PlaySFXId(11, 0.1f, false);
    }
  
	// Update is called once per frame
	void Update () {
        // For example, a player speed of 6 gives a pitch of 0.7 + 0.3 = 1.0.
        sfxSourcePitched.pitch = 0.7f + player.speed * 0.05f;
	}
	
	void OnDisable() {
        Target.OnHitTarget -= OnHitTarget;
		Controls.OnRelease -= OnRelease;
		Controls.OnTouch   -= OnTouch;
		base.OnDisable();
	}
}
