/*
 * Keeps inspector-built lists of named getters for numbers, strings, bools and vectors, and looks
 * values up by name through GameManager. HasValue tries the lists in a fixed order and wraps the
 * first match in a SaveSystem.SaveValue. The Get methods return the matching getter's Result, or a
 * default when no name matches. Each getter struct implements INamed over its serialized name
 * field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ValueGetterManager : MonoBehaviour
{
    public static ValueGetterManager Instance
    {
        get { return GameManager.Instance.valueGetterManager; }
    }

    public string keyword = "get";

    #region INamed lists
    public List<NumberGetter> numberGetters = new List<NumberGetter>();
    /// <summary>
    /// A number getter holds both a float and an int function, and numberType picks the one that
    /// runs.
    /// </summary>
    [Serializable]
    public struct NumberGetter : INamed
    {
        public enum NumberType
        {
            Float,Int
        }

        public string name;
        public NumberType numberType;
        public SerializedFunc<float> floatFunc;
        public SerializedFunc<int> intFunc;
        public string Name
        {
            get { return name; }set { name = value; }
        }
        public float Result
        {
            get
            {
                switch (numberType)
                {
                    // Any numberType outside the enum is treated as Float, and an int result is
                    // widened to float, so 7 becomes 7.0f.
                    default:
                    case NumberType.Float:
                        return floatFunc.Invoke();
                    case NumberType.Int:
                        return intFunc.Invoke();
                }
            }
        }
    }
    public List<ValueGetter<string>> stringGetters = new List<ValueGetter<string>>();
    public List<ValueGetter<bool>> boolGetters = new List<ValueGetter<bool>>();
    public List<VectorGetter> vectorGetters = new List<VectorGetter>();

    /// <summary>
    /// One generic struct serves both the string and bool lists, and its Result calls the single
    /// stored function.
    /// </summary>
    [Serializable]
    public struct ValueGetter<T> : INamed
    {
        public string name;
        public SerializedFunc<T> func;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public T Result
        {
            get
            {
                return func.Invoke();
            }
        }
    }
    [Serializable]
    public struct VectorGetter : INamed
    {
        public enum VectorType
        {
            vector2,vector3,vector4
        }
        public string name;
        public VectorType vectorType;
        public SerializedFunc<Vector2> vector2Func;
        public SerializedFunc<Vector3> vector3Func;
        public SerializedFunc<Vector4> vector4Func;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Smaller vectors widen through Unity's implicit conversion, padding with zeros: a Vector2
        /// (1, 2) comes back as (1, 2, 0, 0), and a Vector3 (1, 2, 3) as (1, 2, 3, 0).
        /// </summary>
        public Vector4 Result
        {
            get
            {
                switch (vectorType)
                {
                    case VectorType.vector2:
                        return vector2Func.Invoke();
                    case VectorType.vector3:
                        return vector3Func.Invoke();
                    // Unlisted vectorType values fall back to the Vector4 function.
                    default:
                    case VectorType.vector4:
                        return vector4Func.Invoke();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Lists are tried as number, string, bool, then vector, so a name present in several lists
    /// yields the number first, then the string, and so on.
    /// </summary>
    public bool HasValue(string name,out SaveSystem.SaveValue saveValue)
    {
        if (HasNumber(name, out float floatValue))
        {
            saveValue = new SaveSystem.SaveValue(floatValue);
            return true;
        }
        else if (HasString(name,out string stringValue))
        {
            saveValue = new SaveSystem.SaveValue(stringValue);
            return true;
        }
        else if (HasBool(name, out bool boolValue))
        {
            saveValue = new SaveSystem.SaveValue(boolValue);
            return true;
        }
        else if(HasVector(name,out Vector4 vectorValue))
        {
            saveValue = new SaveSystem.SaveValue(vectorValue);
            return true;
        }
        // When no list matches, saveValue is null, and the caller must check the return value.
        saveValue = null;
        return false;
    }
    /// <returns>the result of the comparaison between the name and list elements</returns>
    public bool HasNumber(string name,out float floatValue)
    {
        // The found getter's type decides which function runs, as in NumberGetter.Result.
        var result = numberGetters.ContainsName(name, out var value);
        if (value.numberType == NumberGetter.NumberType.Float)
        {
            floatValue = value.floatFunc.Invoke();
        }
        else
        {
            floatValue = value.intFunc.Invoke();
        }
        return result;
    }
    /// <returns>the result of the comparaison between the name and list elements</returns>
    public bool HasString(string name,out string stringValue)
    {
        var result = stringGetters.ContainsName(name, out var value);
        stringValue = value.func.Invoke();
        return result;
    }
    /// <returns>the result of the comparaison between the name and list elements</returns>
    public bool HasBool(string name,out bool boolValue)
    {
        var result = boolGetters.ContainsName(name, out var value);
        boolValue = value.func.Invoke();
        return result;
    }
    /// <returns>the result of the comparaison between the name and list elements</returns>
    public bool HasVector(string name,out Vector4 vectorValue)
    {
        // The switch mirrors VectorGetter.Result, so the value is widened the same way.
        var result = vectorGetters.ContainsName(name, out var value);
        switch (value.vectorType)
        {
            case VectorGetter.VectorType.vector2:
                vectorValue = value.vector2Func.Invoke();
                break;
            case VectorGetter.VectorType.vector3:
                vectorValue = value.vector3Func.Invoke();
                break;
            default:
            case VectorGetter.VectorType.vector4:
                vectorValue = value.vector4Func.Invoke();
                break;
        }
        return result;
    }
    public float GetNumberValue(string name)
    {
        if(numberGetters.ContainsName(name,out var value))
        {
            return value.Result;
        }
        // No number getter has the name, so a missing name and a real zero result look alike to
        // the caller.
        return 0;
    }
    public string GetStringValue(string name)
    {
        if (stringGetters.ContainsName(name, out var value))
        {
            return value.Result;
        }
        // null, not an empty string, marks a missing name.
        return null;
    }
    public bool GetBoolValue(string name)
    {
        if (boolGetters.ContainsName(name, out var value))
        {
            return value.Result;
        }
        // A missing name reads as false, the same as a getter returning false.
        return false;
    }
    public Vector4 GetVectorValue(string name)
    {
        if (vectorGetters.ContainsName(name, out var value))
        {
            return value.Result;
        }
        // A missing name gives the zero vector.
        return new Vector4(0, 0, 0, 0);
    }
}
