// Stand-in for UnityEngine's Time, Debug, Application, Screen and ScriptableObject (headless; not Unity's code).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        internal static bool inFixedStep;
        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt) { frameDelta = dt; time += dt; frameCount++; }
        internal static void Reset() { time = 0; fixedTime = 0; frameDelta = 0; frameCount = 0; inFixedStep = false; }
    }

    public static class Debug
    {
        /// Every line logged, for the host to print or a test to read.
        public static event Action<LogType, string> Logged;
        static void Write(LogType type, object message) => Logged?.Invoke(type, message?.ToString() ?? "Null");

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception)
        {
            EngineHost.Exceptions.Add(exception);
            Write(LogType.Exception, exception);
        }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static partial class Application
    {
        static string persistent = Path.Combine(Path.GetTempPath(), "unity-standin");
        public static bool isPlaying => true;
        /// The host points this at the folder it keeps the player's data in.
        public static string persistentDataPath { get => persistent; set { persistent = value; Directory.CreateDirectory(value); } }
        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        /// Set by Quit: the host ends its loop when it sees it.
        public static bool quitRequested { get; private set; }
        public static void Quit() => quitRequested = true;
        internal static void Reset() => quitRequested = false;
    }

    public static partial class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            // A class without a parameterless constructor is made without running its own constructors, as Unity does.
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            var so = (ScriptableObject)(ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type));
            if (ctor == null) typeof(ScriptableObject).GetConstructor(Type.EmptyTypes).Invoke(so, null);
            SerializedData.FillDefaults(so);
            EngineHost.Call(so, "Awake");
            EngineHost.Call(so, "OnEnable");
            return so;
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

}
