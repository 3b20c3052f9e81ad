// Stand-in of Unity's Input and Android bridge: no key, button or touch is pressed and Java calls do nothing.
// Stand-in's own API: Input.PressKey(key) makes the key read as pressed down during the next frame (for tests).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, F1 = 282, F2 = 283, F3 = 284, F4 = 285 }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();

        public static void PressKey(KeyCode key) => downAt[key] = Engine.frameCount + 1;
        internal static void Release() => downAt.Clear();

        public static bool GetKeyDown(KeyCode key) => downAt.TryGetValue(key, out int f) && f == Engine.frameCount;
        public static bool anyKeyDown => downAt.ContainsValue(Engine.frameCount);
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => Vector3.zero;
    }

    // A handle on a Java class or object; with no Java here, calls do nothing and return default (an object result is another empty handle).
    public class AndroidJavaObject
    {
        readonly string name;
        public AndroidJavaObject(string className, params object[] args) { name = className; }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) => Result<T>(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => Result<T>(methodName);
        public T GetStatic<T>(string fieldName) => Result<T>(fieldName);
        T Result<T>(string member) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name + "." + member) : default;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
