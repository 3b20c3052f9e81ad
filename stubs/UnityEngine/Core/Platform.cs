// Stand-in of Unity's platform services (Debug, Application, Time, PlayerPrefs, Screen, SystemInfo, QualitySettings,
// Resources, SceneManager): the console, a settable clock, a JSON prefs file under persistentDataPath, this machine's facts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Unknown }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message, "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message, "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// Nothing is drawn in this stub; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static bool writing;
        static void Write(LogType type, object message, string stack)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text + (stack.Length > 0 ? "\n" + stack : ""));
            if (writing) return;
            writing = true;
            try { Application.Raise(text, stack, type); } catch (Exception) { } finally { writing = false; }
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback handler;
        public static event LogCallback logMessageReceived;
        public static void RegisterLogCallback(LogCallback callback) => handler = callback;
        internal static void Raise(string condition, string stack, LogType type) { handler?.Invoke(condition, stack, type); logMessageReceived?.Invoke(condition, stack, type); }
        internal static void ClearCallbacks() { handler = null; logMessageReceived = null; }

        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; } }
        /// <summary>
        /// These are fixed answers here, always mobile and always English, while Unity reports the
        /// running platform and the device's language.
        /// </summary>
        public static bool isMobilePlatform => true;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// This stub only logs the URL, while Unity passes it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => Engine.QuitRequested = true;
        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);
        public static void LoadLevel(string name) => SceneManagement.SceneManager.LoadScene(name);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This returns the raw deltaTime with no smoothing, unlike Unity, which smooths it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)Engine.time;
        public static float realtimeSinceStartup => (float)Engine.realtime;
        public static int frameCount => Engine.frameCount;
        public static float timeScale { get; set; } = 1f;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                string f = FilePath;
                if (data == null || loadedFrom != f)
                {
                    data = File.Exists(f) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(f)) : null;
                    data = data ?? new Dictionary<string, object>();
                    loadedFrom = f;
                }
                return data;
            }
        }
        internal static void Forget() { data = null; }

        public static int GetInt(string key, int defaultValue = 0) =>
            Data.TryGetValue(key, out var v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Data.TryGetValue(key, out var v) && (v is double || v is float) ? Convert.ToSingle(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        /// <summary>
        /// Each setter here writes the whole JSON file at once, while Unity keeps changes in memory
        /// and writes them to disk on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Data[key] = value; Save(); }
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data));
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.PersistentDataPath)))).ToLowerInvariant();
        public static string deviceModel => RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription;
        public static string deviceName => Environment.MachineName;
        /// <summary>
        /// The device type is fixed as Handheld here, and processorFrequency and the graphics facts
        /// below are fixed zeros, "None" or false, where Unity reports the values of the device it
        /// runs on.
        /// </summary>
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);
        public static string graphicsDeviceName => "None";
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "None";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsMemorySize => 0;
        public static int maxTextureSize => 0;
        public static int supportedRenderTargetCount => 0;
        public static int supportsStencil => 0;
        public static bool supportsComputeShaders => false;
        public static bool supportsImageEffects => false;
        public static bool supportsInstancing => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static bool supportsRenderTextures => false;
        public static bool supportsShadows => false;
        public static bool supportsSparseTextures => false;
    }

    public static class QualitySettings
    {
        static int level = 2;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
        public static int antiAliasing { get; set; }
        public static int shadowCascades { get; set; }
        public static float shadowDistance { get; set; }
        public static int vSyncCount { get; set; }
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => Engine.LoadResource(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => (T)Engine.LoadResource(path, typeof(T));
    }
}

namespace UnityEngine.Rendering { public enum GraphicsDeviceType { Null, OpenGLES3 } }
namespace UnityEngine.Serialization { }

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(-1, sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.LoadScene(-1, sceneName, mode);
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex, null, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadScene(-1, sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.LoadScene(-1, sceneName, mode);
        public static Scene GetActiveScene() => Engine.activeScene;
    }
}
