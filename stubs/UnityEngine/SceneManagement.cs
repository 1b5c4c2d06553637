// Stand-in for UnityEngine.SceneManagement and Resources (headless; not Unity's code). Scenes are not files here: the
// host registers each build scene with a builder that creates its objects; assets come from JSON files or the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal int frame;
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        /// Where the asset files are: Resources/<path>.json beside the program, as {"type": "<class>", "data": {fields}}.
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// The host hands in an asset that Resources.Load then returns.
        public static void Add(string path, Object asset) => loaded[path] = asset;
        internal static void Reset() => loaded.Clear();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var asset)) return asset;
            var file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file)) return null;
            var json = JObject.Parse(File.ReadAllText(file));
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)json["type"])).FirstOrDefault(t => t != null);
            if (type == null) return null;
            var so = ScriptableObject.CreateInstance(type);
            so.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(json["data"]?.ToString() ?? "{}", so);
            return loaded[path] = so;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// Every asset under the folder: the files there and the ones the host added with a path in it.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Folder, path);
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").Select(f => Path.Combine(path, Path.GetFileNameWithoutExtension(f))) : Enumerable.Empty<string>();
            return files.Concat(loaded.Keys.Where(k => k.StartsWith(path + "/"))).Distinct().ToList().Select(Load).OfType<T>().ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal static readonly Scene DontDestroyOnLoadScene = new Scene { handle = -1 };
        public string name => SceneManager.NameOf(this);
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> buildScenes = new List<(string, Action)>();
        static readonly Dictionary<int, string> names = new Dictionary<int, string> { [-1] = "DontDestroyOnLoad" };
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        static int nextHandle;
        static Scene active;

        static SceneManager()
        {
            EngineHost.BeforeUpdate += RunPending;
            EngineHost.OnReset += () => { pending.Clear(); buildScenes.Clear(); active = NewScene("Untitled"); };
            active = NewScene("Untitled");
        }

        static Scene NewScene(string name)
        {
            var s = new Scene { handle = ++nextHandle };
            names[s.handle] = name;
            return s;
        }
        internal static string NameOf(Scene s) => names.TryGetValue(s.handle, out var n) ? n : null;
        internal static Scene SceneForNewObjects => active;

        /// The host lists a build scene: its name and what creates its objects (they become the scene's objects).
        public static void AddBuildScene(string name, Action build) => buildScenes.Add((name, build));

        public static int sceneCountInBuildSettings => buildScenes.Count;
        public static Scene GetActiveScene() => active;

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName, frame = Time.frameCount };
            pending.Add(op);
            return op;
        }

        /// Loads a build scene at once: the active scene's objects are destroyed and the builder makes the new ones.
        public static void LoadScene(string sceneName)
        {
            var entry = buildScenes.FirstOrDefault(s => string.Equals(s.name, sceneName, StringComparison.OrdinalIgnoreCase));
            if (entry.build == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (var go in EngineHost.AllGameObjects().Where(g => g.transform.parent == null && g.scene == active)) EngineHost.DestroyNow(go);
            active = NewScene(entry.name);
            entry.build();
        }

        static void RunPending()
        {
            foreach (var op in pending.ToList())
            {
                if (!op.allowSceneActivation || op.frame == Time.frameCount) continue;
                pending.Remove(op);
                LoadScene(op.sceneName);
                op.Complete();
            }
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex)
            => buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? "Assets/Scenes/" + SceneManager.buildScenes[buildIndex].name + ".unity" : "";
    }
}
