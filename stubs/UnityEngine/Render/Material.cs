// Stand-in for UnityEngine's Material and Shader (headless; not Unity's code). A material keeps the values set on it by
// property name; with no shader source to read, a property "exists" once a value has been stored under its name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        enum Kind { Float, Vector, Texture }
        struct Prop { public string name; public Kind kind; public Vector4 value; public Texture texture; }

        Shader m_Shader;
        List<Prop> props = new List<Prop>();

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            props.AddRange(source.props);
        }
        Material() { }

        public Texture mainTexture { get => Get("_MainTex", Kind.Texture).texture; set => Set("_MainTex", Kind.Texture, default, value); }

        public bool HasProperty(string name) => props.Exists(p => p.name == name);
        public bool HasFloat(string name) => props.Exists(p => p.name == name && p.kind == Kind.Float);
        public bool HasVector(string name) => props.Exists(p => p.name == name && p.kind == Kind.Vector);

        public void SetFloat(string name, float value) => Set(name, Kind.Float, new Vector4(value, 0f, 0f, 0f), null);
        public float GetFloat(string name) => Get(name, Kind.Float).value.x;
        public void SetVector(string name, Vector4 value) => Set(name, Kind.Vector, value, null);
        public Vector4 GetVector(string name) => Get(name, Kind.Vector).value;
        public void SetColor(string name, Color value) => Set(name, Kind.Vector, value, null);
        public Color GetColor(string name) => GetVector(name);

        Prop Get(string name, Kind kind) => props.Find(p => p.name == name && p.kind == kind);
        void Set(string name, Kind kind, Vector4 value, Texture texture)
        {
            props.RemoveAll(p => p.name == name);
            props.Add(new Prop { name = name, kind = kind, value = value, texture = texture });
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        /// The shader of that name (one instance per name; there are no shader files to miss).
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s) || !s) found[name] = s = new Shader { name = name };
            return s;
        }
    }
}
