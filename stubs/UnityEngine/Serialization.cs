// Stand-in for what Unity's serializer does to objects (headless; not Unity's code): serialized fields that are null
// get an empty value (strings "", lists and arrays empty, [Serializable] classes such as UnityEvents created), and
// Instantiate copies serialized data into a new object, remapping references inside the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedData
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly stubAssembly = typeof(Object).Assembly;

        /// The fields Unity would serialize: public or [SerializeField], not static, readonly or [NonSerialized]; for the
        /// stand-in's own types every instance field that is not [NonSerialized].
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral || f.IsInitOnly) continue;
                    bool own = t.Assembly == stubAssembly;
                    if (!own && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!own && !IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Nested containers such as int[][] or List<List<int>> pass this check, because only
            // the element type is tested; Unity's serializer skips fields of such multilevel
            // container types.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            return UserSerializable(t) || t.Assembly == stubAssembly;
        }

        /// [Serializable] types of the game (and of other libraries), but not the framework's own collections.
        internal static bool UserSerializable(Type t) => t.IsSerializable && !(t.Namespace ?? "").StartsWith("System");

        static bool Creatable(Type t)
            => !t.IsAbstract && !t.IsInterface && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
               && (UserSerializable(t) || t.Assembly == stubAssembly) && !t.ContainsGenericParameters;

        internal static object Create(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// Gives every null serialized field of the object the value Unity's serializer would leave there.
        internal static void FillDefaults(object obj, int depth = 0)
        {
            // Nested values get defaults only down to seven levels below the top object, where
            // Unity's serializer allows a nesting depth of ten.
            if (obj == null || depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.DeclaringType.Assembly == stubAssembly && obj is Object) continue;
                var ft = f.FieldType;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Create(ft);
                    else if (Creatable(ft)) value = Create(ft);
                    else continue;
                    f.SetValue(obj, value);
                }
                if (!ft.IsPrimitive && !ft.IsEnum && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft)
                    && !(value is IList) && UserSerializable(value.GetType()) && ft.Assembly != stubAssembly)
                {
                    FillDefaults(value, depth + 1);
                    if (ft.IsValueType) f.SetValue(obj, value);
                }
            }
        }
    }

    /// Instantiate: a deep copy of a GameObject (with its children and components) or of an asset.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            Object result;
            if (root != null)
            {
                var rootCopy = CopyHierarchy(root, map, true);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
                if (parent != null) rootCopy.transform.SetParent(parent, false);
                result = (Object)map[original];
                if (rootCopy.activeInHierarchy) EngineHost.OnHierarchyActiveChanged(rootCopy, true);
            }
            else
            {
                result = (Object)SerializedData.Create(original.GetType());
                CopyFields(original, result, map, 0);
                result.name = original.name + "(Clone)";
            }
            return result;
        }

        static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map, bool isRoot)
        {
            var copy = new GameObject(isRoot ? source.name + "(Clone)" : source.name);
            copy.SetActive(false);
            if (source.transform is RectTransform) copy.UseRectTransform();
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocal(source.transform);
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var cc = (Component)SerializedData.Create(c.GetType());
                cc.m_GameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
                CopyHierarchy(child.gameObject, map, false).transform.SetParent(copy.transform, false);
            if (source.activeSelf) copy.SetActiveSilently();
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            if (source is ISerializationCallbackReceiver before) before.OnBeforeSerialize();
            foreach (var f in SerializedData.SerializedFields(source.GetType()))
                if (f.DeclaringType != typeof(Component)) f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            if (target is ISerializationCallbackReceiver after) after.OnAfterDeserialize();
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case string _: return value;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Delegate d:
                    return d.GetInvocationList().Select(x => x.Target is Object t && map.TryGetValue(t, out var nt)
                        ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).Aggregate(Delegate.Combine);
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 7) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return value;
            if (SerializedData.UserSerializable(type) || type.Assembly == typeof(Object).Assembly)
            {
                // The copy takes the value's runtime type, so a derived instance in a field
                // declared as its base class stays derived; Unity's serializer, without
                // [SerializeReference], copies such a field as its declared type.
                var copy = SerializedData.Create(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
