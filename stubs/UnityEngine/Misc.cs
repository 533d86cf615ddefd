// Stand-in for the Unity engine: time, input, PlayerPrefs, logging, resources, animation,
// Application, SystemInfo and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameTime = 1f / 30f;
        /// <summary>
        /// Unity measures deltaTime from real frame durations, but here every frame advances time
        /// by 1/30 s, so Time.time is about 1 after 30 frames.
        /// </summary>
        public static float deltaTime { get { return FrameTime; } }
        public static float time { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Touch[] touches { get { return current; } }
        public static int touchCount { get { return current.Length; } }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        /// <summary>Player side: a touch seen during the next frame.</summary>
        public static void SetTouch(TouchPhase phase, Vector2 position) { current = new[] { new Touch { phase = phase, position = position } }; }
        /// <summary>Player side: a key released during the next frame.</summary>
        public static void SetKeyUp(KeyCode key) { keysUp.Add(key); }
        internal static void Clear() { current = new Touch[0]; keysUp.Clear(); }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        internal static string loadedPath;
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (loadedPath != FilePath)
                {
                    loadedPath = FilePath;
                    values = File.Exists(loadedPath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedPath))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Unity holds changes in memory until PlayerPrefs.Save or quitting, but this stub
            // rewrites the whole JSON file on each SetInt or SetString.
            File.WriteAllText(loadedPath, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key)
        {
            if (Values.Remove(key)) File.WriteAllText(loadedPath, JsonSerializer.Serialize(values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
    }

    public class Sprite : Object { }

    /// <summary>Art is missing: every sprite is a blank one named after its path.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new()
        {
            // Unity returns null when no asset exists at the path, but this never does.
            return new T { name = path };
        }
    }

    public class AnimationClip : Object
    {
        public bool legacy;
        public float length = 1f;
    }

    public class AnimationState
    {
        public float speed = 1;
        public float time;
        public float length;
    }

    /// <summary>Plays no frames: a clip is playing for its length, queued clips after it.</summary>
    public class Animation : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] float playingUntil = -1;

        public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { length = clip.length }; }
        public AnimationState this[string stateName] { get { return states[stateName]; } }
        public bool isPlaying { get { return Time.time < playingUntil; } }

        public bool Play(string animation)
        {
            // Unity's Play returns false for a name with no clip, but here an unknown name throws
            // KeyNotFoundException from the dictionary, and the return is always true.
            var s = states[animation];
            playingUntil = Time.time + s.length / Math.Max(Math.Abs(s.speed), 0.0001f);
            return true;
        }

        public void PlayQueued(string animation)
        {
            var s = states[animation];
            playingUntil = Math.Max(playingUntil, Time.time) + s.length / Math.Max(Math.Abs(s.speed), 0.0001f);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".welneza");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }
        public static string absoluteURL = string.Empty;
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void Quit() { PlayerLoop.QuitRequested = true; }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Unity gives a hardware-derived identifier, but this is the machine name.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Carried out at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) { PlayerLoop.sceneToLoad = sceneBuildIndex; }
        public static Scene GetActiveScene() { return new Scene { buildIndex = PlayerLoop.activeScene }; }
    }
}
