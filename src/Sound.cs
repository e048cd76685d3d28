/*
 * Plays sound effects, music and the looping eraser sound from four child AudioSources, taken by
 * order as music, sfx, pitched sfx and eraser. Effects load by name from Resources under SFX/ in a
 * coroutine started in Awake, and PlaySFXId loads any slot still empty synchronously. Music loads
 * under Music/ inside the fade coroutine, which only one of PlayMusic and StopMusic runs at a
 * time. Settings updates set the on flags and mute, while Controls touch and release events start
 * and pause the eraser source.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Sound : MonoBehaviour
{
    public string[] sfxClipNames;
    AudioClip[] sfxClips;
    public string[] musicClipNames;
    AudioClip[] musicClips;
    protected AudioSource sfxSource, sfxSourcePitched, musicSource, eraserSource;
    const string SFX_PATH = "SFX/";
    int activeMusicId;
    public bool sfxOn = true, musicOn = true;

    IEnumerator musicFadeRoutine;

    protected virtual void Awake()
    {
        // Needs at least four AudioSources among the children, in this order, or the indexing
        // throws.
        AudioSource[] sources = GetComponentsInChildren<AudioSource>();

        eraserSource = sources[3];
        sfxSourcePitched = sources[2];
        sfxSource = sources[1];  
        musicSource = sources[0];

        musicSource.loop = true;
        musicClips = new AudioClip[musicClipNames.Length];

        StartCoroutine(LoadAllSFXClips());

        Settings.OnUpdateSettings += OnUpdateSettings;
        Controls.OnTouch += OnTouch;
        Controls.OnRelease += OnRelease;

        OnUpdateSettings();
    }

    void OnUpdateSettings()
    {
        sfxOn = Settings.GetSFXOn();
        musicOn = Settings.GetSFXOn();

        musicSource.mute = !musicOn;       
    }

    void OnTouch()
    {
        if (!sfxOn)
            return;

        if (Tools.toolType == Tools.ToolType.ERASER)
        {
            eraserSource.Play();
            Debug.Log(eraserSource.name);
        }
    }

    void OnRelease(Vector3 direction)
    {
        // Pauses on every release, whatever the tool, so the next eraser touch resumes from there.
        eraserSource.Pause();
    }

    public void SetEraserAmount(float d)
    {
        // Pitch follows d directly, so d of 0.05 gives 0.85. Volume eases toward 10*d at 5 per
        // second and is clamped to 0..1.
        eraserSource.pitch = 0.8f + d;

        float easeSpeed = 5;
        float target = d * 10;
        float volume = (1 - Time.deltaTime * easeSpeed) * eraserSource.volume + Time.deltaTime * easeSpeed * target;
        volume = Mathf.Clamp01(volume);
        eraserSource.volume = volume;
    }

    IEnumerator LoadAllSFXClips()
    {      
        // Clips load one after another, each waiting frames until done; indexes match sfxClipNames
        // and the SoundId values cast to int.
        sfxClips = new AudioClip[sfxClipNames.Length];
        for (int i = 0; i < sfxClips.Length; i++)
        {
            string path = SFX_PATH + sfxClipNames[i];
            if (path.Length > 0)
            {
                ResourceRequest loadAsync = Resources.LoadAsync(path);

                while (!loadAsync.isDone)
                {
                    yield return null;
                }

                sfxClips[i] = loadAsync.asset as AudioClip;
            }
        }
    }

    /// <summary>
    /// Play a SFX sound at specified volume.
    /// </summary>
    public void PlaySFXId(int id, float volume, bool pitched)
    {
        if (!sfxOn)
            return;

        // A null slot, including one the coroutine has not reached yet, is loaded synchronously
        // before playing.
        if (sfxClips[id] != null)
        {
            if(pitched)
                sfxSourcePitched.PlayOneShot(sfxClips[id], volume);
            else
                sfxSource.PlayOneShot(sfxClips[id], volume);
        }
        else // load sound manually
        {
            sfxClips[id] = Resources.Load(SFX_PATH + sfxClipNames[id]) as AudioClip;

            if(pitched)
                sfxSourcePitched.PlayOneShot(sfxClips[id], volume);
            else
                sfxSource.PlayOneShot(sfxClips[id], volume);
        }
    }

    /// <summary>
    /// Play a SFX with id at normal volume.
    /// </summary>
    public void PlaySFXId(int id)
    {
        PlaySFXId(id, 1, false);
    }

    /// <summary>
    /// Any running fade is stopped first, so only one coroutine changes musicSource.volume.
    /// </summary>
    public void PlayMusic(int id, float fadeInSpeed, float startPosition)
    {
        activeMusicId = id;

        if (musicFadeRoutine != null)
            StopCoroutine(musicFadeRoutine);

        musicFadeRoutine = FadeMusicRoutine(fadeInSpeed, startPosition);
        StartCoroutine(musicFadeRoutine);
    }

    public void PlayMusic(int id)
    {
        PlayMusic(id, 0.05f, 0);
    }

    public void StopMusic()
    {
        if (musicFadeRoutine != null)
            StopCoroutine(musicFadeRoutine);

        musicFadeRoutine = FadeOutMusicRoutine();
        StartCoroutine(musicFadeRoutine);
    }

    IEnumerator FadeMusicRoutine(float fadeInSpeed, float startPosition)
    {
        // A playing track fades out at 0.2 per second before the switch, which takes 3.5 s from
        // 0.7.
        if (musicSource.isPlaying)
        {
            while (musicSource.volume > 0)
            {
                musicSource.volume -= Time.deltaTime * 0.2f;
                yield return 0;
            }
        }

        musicSource.volume = 0f;

        if (musicClips[activeMusicId] == null)
        {
            string path = "Music/" + musicClipNames[activeMusicId];
            Debug.Log("Loading sound " + path);
            ResourceRequest loadAsync = Resources.LoadAsync(path);

            while (!loadAsync.isDone)
            {
                yield return null;
            }

            musicClips[activeMusicId] = loadAsync.asset as AudioClip;
        }

        Debug.Log("Music ready to play.");

        musicSource.clip = musicClips[activeMusicId];
        musicSource.Play();

        // startPosition is a fraction of the clip length, so 0.5 on a 120 s clip starts at 60 s.
        musicSource.time = musicSource.clip.length * startPosition;

        // Fades in up to 0.7; at the default speed of 0.05 that takes 14 s.
        while (musicSource.volume < 0.7f)
        {
            musicSource.volume += Time.deltaTime * fadeInSpeed;
            yield return 0;
        }
    }

    IEnumerator FadeOutMusicRoutine()
    {
        while (musicSource.volume > 0)
        {
            // Fades out at 0.1 per second, which takes 7 s from 0.7, and then stops.
            musicSource.volume -= Time.deltaTime * 0.1f;
            yield return 0;
        }

        musicSource.Stop();
    }

    /// <summary>
    /// Handlers are removed here but added only in Awake, so a component that is disabled and
    /// enabled again no longer receives these events.
    /// </summary>
    protected void OnDisable()
    {
        Controls.OnTouch -= OnTouch;
        Controls.OnRelease -= OnRelease;
        Settings.OnUpdateSettings -= OnUpdateSettings;
    }
}
