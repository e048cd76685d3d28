// Stand-in for the Unity engine's device side: time, pointer input, screen, application, log,
// PlayerPrefs (a file in a per-user folder), Resources (files under the output's
// Assets/Resources) and audio (a source keeps its state and prints each clip it plays).
// Settings: PLAYERPREFS_DIR moves the saved state, STREAMING_ASSETS_PATH the level folder,
// UNITY_PLATFORM names the platform (Android when unset), LANG picks German when it starts with de.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale = 1;

        internal static void Advance()
        {
            // Every frame lasts a sixtieth of a second times timeScale in this stub. Unity
            // measures the real time between frames.
            deltaTime = timeScale / 60f;
            time += deltaTime;
        }

        internal static void Reset() { time = deltaTime = 0; timeScale = 1; }
    }

    public static class Input
    {
        static Vector2 pending;
        static bool pendingPressed, pressed, down, up;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 can ever read as pressed in this stub. Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && pressed; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void Set(Vector2 position, bool isPressed) { pending = position; pendingPressed = isPressed; }

        internal static void BeginFrame()
        {
            down = pendingPressed && !pressed;
            up = !pendingPressed && pressed;
            pressed = pendingPressed;
            mousePosition = pending;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size and dpi are fixed values in this stub, and the autorotate flags below have no
        /// effect. Unity reports the device's real screen and applies the flags.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 440; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static bool autorotateToPortrait, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { English = 10, German = 15 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static RuntimePlatform platform
        {
            get
            {
                RuntimePlatform p;
                return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out p) ? p : RuntimePlatform.Android;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get { return (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("de") ? SystemLanguage.German : SystemLanguage.English; }
        }

        /// <summary>
        /// This stub always reports a local network. Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

        public static string streamingAssetsPath
        {
            get { return Environment.GetEnvironmentVariable("STREAMING_ASSETS_PATH") ?? Path.Combine(dataPath, "StreamingAssets"); }
        }

        /// <summary>
        /// The address is only printed in this stub. Unity opens it in the device's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Open URL: " + url); }
    }

    public static class Debug
    {
        /// <summary>
        /// This stub always answers false, whatever build runs it.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string storePath;

        static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity-stand-in");
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        // Read again whenever the setting points at another folder.
        static Store Current
        {
            get
            {
                string path = FilePath;
                if (store == null || path != storePath)
                {
                    storePath = path;
                    store = System.IO.File.Exists(path) ? JsonSerializer.Deserialize<Store>(System.IO.File.ReadAllText(path)) : new Store();
                }
                return store;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(storePath));
            System.IO.File.WriteAllText(storePath, JsonSerializer.Serialize(store));
        }

        public static int GetInt(string key, int defaultValue = 0) { int v; return Current.ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { string v; return Current.strings.TryGetValue(key, out v) ? v : defaultValue; }
        public static bool HasKey(string key) { return Current.ints.ContainsKey(key) || Current.strings.ContainsKey(key); }

        /// <summary>
        /// Each set or delete writes the file at once in this stub. Unity keeps changes in memory
        /// until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Current.strings.Remove(key);
            Current.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Current.ints.Remove(key);
            Current.strings[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Current.ints.Remove(key);
            Current.strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Current.ints.Clear();
            Current.strings.Clear();
            Save();
        }
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Resources.LoadAsync has already loaded the asset synchronously, so this stub always
        /// answers true.
        /// </summary>
        public bool isDone { get { return true; } }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        // A .xml or .txt file is a TextAsset, a .wav file an AudioClip; anything else is not found.
        public static Object Load(string path)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path);
            string name = Path.GetFileName(path);
            if (System.IO.File.Exists(file + ".xml")) return new TextAsset { name = name, text = System.IO.File.ReadAllText(file + ".xml", Encoding.UTF8) };
            if (System.IO.File.Exists(file + ".txt")) return new TextAsset { name = name, text = System.IO.File.ReadAllText(file + ".txt", Encoding.UTF8) };
            if (System.IO.File.Exists(file + ".wav")) return new AudioClip { name = name, length = WaveLength(System.IO.File.ReadAllBytes(file + ".wav")) };
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }

        // Seconds of sound: the size of the "data" chunk over the bytes per second of the "fmt " chunk.
        static float WaveLength(byte[] wave)
        {
            int bytesPerSecond = 0;
            for (int i = 12; i + 8 <= wave.Length; i += 8 + BitConverter.ToInt32(wave, i + 4))
            {
                string id = Encoding.ASCII.GetString(wave, i, 4);
                if (id == "fmt ") bytesPerSecond = BitConverter.ToInt32(wave, i + 16);
                if (id == "data") return bytesPerSecond > 0 ? (float)BitConverter.ToInt32(wave, i + 4) / bytesPerSecond : 0;
            }
            return 0;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float pitch = 1, volume = 1, time;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Print(clip, volume);
        }

        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; time = 0; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { Print(oneShot, volume * volumeScale); }

        void Print(AudioClip played, float atVolume)
        {
            if (played != null && !mute) Debug.Log("Sound: " + played.name + " on " + name + " at volume " + atVolume.ToString("0.00"));
        }
    }
}
