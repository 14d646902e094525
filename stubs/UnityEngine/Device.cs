// Stand-in for the Unity engine's device access: the camera (one blank camera) and the Android
// Java bridge (calls are logged with their text and number arguments; nothing runs on a device
// here).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        /// <summary>
        /// This is always one front-facing device, whatever the machine has.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Camera", isFrontFacing = true } };
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public int videoRotationAngle => 0;
        public WebCamTexture() { width = 640; height = 480; }
        public WebCamTexture(string deviceName) : this() { this.deviceName = deviceName; }
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) : this(deviceName) { width = requestedWidth; height = requestedHeight; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        /// <summary>
        /// This returns width × height default (all-zero) pixels instead of camera frames.
        /// </summary>
        public Color[] GetPixels() { return new Color[width * height]; }
        public Color32[] GetPixels32() { return new Color32[width * height]; }
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        public string ClassName { get; }
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        public void Call(string methodName, params object[] args) { Log(methodName, args); }
        /// <summary>
        /// No Java code runs: a string result is the method name itself, an AndroidJavaObject
        /// result is a new wrapper named after the method, and anything else is the type's default.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Make<T>(methodName); }
        public T Get<T>(string fieldName) { return Make<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { return Make<T>(fieldName); }
        public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return Make<T>(methodName); }
        /// <summary>Logs the call with its text and number arguments; a runnable passed on is run, as the activity would.</summary>
        void Log(string methodName, object[] args)
        {
            string shown = string.Join(", ", args.Where(a => a is string || a is int || a is float).Select(a => Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture)));
            Debug.Log("Android: " + ClassName + "." + methodName + (shown.Length > 0 ? "(" + shown + ")" : ""));
            foreach (AndroidJavaRunnable run in args.OfType<AndroidJavaRunnable>()) run();
        }
        static T Make<T>(string name)
        {
            if (typeof(T) == typeof(string)) return (T)(object)name;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(name);
            return default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
