/*
 * Binds typed values to named variables in GameManager.Instance.saveManager. Savable<T> reads its
 * variable through the subclass's GetValue(SaveValue), which maps a stored value of the wrong type
 * to a default. When the variable is missing, it writes initialValue through SetValue and returns
 * it. Typed subclasses write through SaveAsSaveValue, and TogglableSavable wraps another savable
 * so it can be cut off from the save. The two collection structs store each entry as a variable
 * named domain + "." + entry while the application is playing, and edit their initialValues
 * otherwise; SavableUtility finds such struct fields by reflection and calls Initialize on them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Sirenix.OdinInspector;
using SaveSystem;
using UnityEngine;
using Sirenix.Utilities;


namespace SaveSystem
{
    #region Standard class
    public abstract class Savable<T> : ISavableField
    {
        /// <summary>
        /// The inspector shows this property and runs SetValue when it is edited; every read and
        /// write goes through GameManager.Instance.saveManager.
        /// </summary>
        [ShowInInspector, OnValueChanged("SetValue")]
        public T Value
        {
            get
            {
                return GetValue();
            }

            set
            {
                SetValue(value);
            }
        }
        public T initialValue;
        [SaveLocation] public string saveLocation = "";

        public abstract T GetValue(SaveValue saveValue);
        /// <summary>
        /// Reading once is enough to write initialValue when the variable does not exist yet; an
        /// existing stored value is left as it is.
        /// </summary>
        public void Initialize()
        {
            GetValue();
        }
        public virtual T GetValue()
        {
            if (GameManager.Instance.saveManager.HasVariable(saveLocation, out var saveValue))
            {
                return GetValue(saveValue);
            }

            // With no stored variable, the initial value is saved before being returned.
            SetValue(initialValue);
            return initialValue;
        }
        public abstract void SetValue(T value);
        /// <summary>
        /// Lets a Savable&lt;T&gt; be used where a T is expected; each conversion reads Value and
        /// so queries the save manager.
        /// </summary>
        public static implicit operator T(Savable<T> savable)
        {
            return savable.Value;
        }
    }
    #endregion

    #region Bool
    [Serializable]
    public class SavableBool : Savable<bool>
    {
        public override bool GetValue(SaveValue saveValue)
        {
            // A stored value of any type other than Bool reads as false.
            return saveValue.type == VariableType.Bool && saveValue.asBool;
        }
        public override void SetValue(bool value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableBool(bool initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator bool(SavableBool savableBool)
        {
            return savableBool.Value;
        }
    }
    #endregion

    #region Int
    [Serializable]
    public class SavableInt : Savable<int>
    {
        public override int GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.Number)
            {
                // Numbers are stored as floats, and the cast truncates toward zero, so 2.9 reads
                // as 2 and -2.9 as -2; any other type reads as 0.
                return (int)saveValue.asFloat;
            }

            return 0;
        }
        public override void SetValue(int value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableInt(int initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator int(SavableInt savableInt)
        {
            return savableInt.Value;
        }
    }
    #endregion

    #region Float
    [Serializable]
    public class SavableFloat : Savable<float>
    {
        public override float GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.Number)
            {
                return saveValue.asFloat;
            }

            return 0;
        }
        public override void SetValue(float value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableFloat(float initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator float(SavableFloat savableFloat)
        {
            return savableFloat.Value;
        }
    }
    #endregion

    #region String
    [Serializable]
    public class SavableString : Savable<string>
    {
        public override string GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.String)
            {
                return saveValue.asString;
            }

            return "";
        }
        public override void SetValue(string value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableString(string initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator string(SavableString savableString)
        {
            return savableString.Value;
        }
    }
    #endregion

    #region Vector2
    [Serializable]
    public class SavableVector2 : Savable<Vector2>
    {
        public override Vector2 GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.Vector)
            {
                return saveValue.asVector;
            }
            
            return Vector2.zero;
        }
        public override void SetValue(Vector2 value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableVector2(Vector2 initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator Vector2(SavableVector2 savableVector2)
        {
            return savableVector2.Value;
        }
    }
    #endregion

    #region Vector3
    [Serializable]
    public class SavableVector3 : Savable<Vector3>
    {
        public override Vector3 GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.Vector)
            {
                return saveValue.asVector;
            }
            
            return Vector3.zero;
        }
        public override void SetValue(Vector3 value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableVector3(Vector3 initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator Vector3(SavableVector3 savableVector3)
        {
            return savableVector3.Value;
        }
    }
    #endregion

    #region Vector4
    [Serializable]
    public class SavableVector4 : Savable<Vector4>
    {
        public override Vector4 GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.Vector)
            {
                return saveValue.asVector;
            }
            
            return Vector4.zero;
        }
        public override void SetValue(Vector4 value)
        {
            value.SaveAsSaveValue(saveLocation);
        }

        public SavableVector4(Vector4 initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator Vector4(SavableVector4 savableVector4)
        {
            return savableVector4.Value;
        }
    }
    #endregion

    #region Enum
    [Serializable]
    public class SavableEnum<T> : Savable<T> where T : Enum
    {
        public override T GetValue(SaveValue saveValue)
        {
            if (saveValue.type == VariableType.Number)
            {
                // Enums are stored as Number variables holding the int value. Reading truncates
                // the float and unboxes it as T, which requires T's underlying type to be int; a
                // value of another variable type reads as default(T), the value 0.
                return (T)(object)((int)saveValue.asFloat);
            }

            return default;
        }
        public override void SetValue(T value)
        {
            // Convert.ToInt32 gives the numeric value of the enum member, which is what GetValue
            // reads back.
            Convert.ToInt32(value).SaveAsSaveValue(saveLocation);
        }

        public SavableEnum(T initialValue, string saveLocation)
        {
            this.initialValue = initialValue;
            this.saveLocation = saveLocation;
        }

        public static implicit operator T(SavableEnum<T> savableEnum)
        {
            return savableEnum.Value;
        }
    }
    #endregion

    #region Togglable savable
    /// <summary>
    /// Allows the property to be turned on/off in the inspector by setting save value to true/false
    /// </summary>
    /// <typeparam name="TSavable"></typeparam>
    /// <typeparam name="T"></typeparam>
    [Serializable]
    public class TogglableSavable<TSavable, T> : Savable<T> where TSavable : Savable<T>
    {
        /// <summary>
        /// When false, reads return the wrapped savable's initialValue and writes are dropped, so
        /// neither touches the save manager; when true every call is forwarded to savable.
        /// </summary>
        public bool save;
        public TSavable savable;

        public override T GetValue()
        {
            if (save)
                return savable.GetValue();
            return savable.initialValue;
        }

        public override T GetValue(SaveValue saveValue)
        {
            return savable.GetValue(saveValue);
        }

        public override void SetValue(T value)
        {
            if (save)
                savable.SetValue(value);
        }
    }
    #endregion
    #region StringList

    [Serializable]
    public struct SavableStringList : ISavableField
    {
        /// <summary>
        /// Prefix of every entry's variable name: entry "sword" in domain "inv" is stored as the
        /// variable "inv.sword", and membership is the existence of that variable.
        /// </summary>
        public string domain;
        public List<string> initialValues;

        public List<string> Values
        {
            get
            {
                // Outside play mode the returned list is the serialized initialValues itself, so
                // changing it changes that field; during play it is whatever HasDomain returns, or
                // a new empty list.
                if (!Application.isPlaying)
                {
                    return initialValues;
                }
                else if (GameManager.Instance.saveManager.HasDomain(domain, out var returnValue))
                {
                    return returnValue;
                }
                else
                {
                    return new List<string>();
                }
            }
            // Assigning replaces the whole set: the domain is cleared first, then each entry gets
            // its own variable.
            set
            {
                // we clear the string list
                ClearStringList();

                foreach (var variable in value)
                {
                    // we create an appropriate variable each time,
                    // the variable type is automatically set to string if the value is added this way
                    var key = domain + "." + variable;
                    GameManager.Instance.saveManager.AddSaveVariable(key);
                }
            }
        }

        /// <summary>
        /// Creates a variable for each initial entry; unlike Add, it does not first check whether
        /// one exists.
        /// </summary>
        public void Initialize()
        {
            foreach (var variable in initialValues)
            {
                // we create an appropriate variable each time,
                // the variable type is automatically set to string if the value is added this way
                var key = domain + "." + variable;
                GameManager.Instance.saveManager.AddSaveVariable(key);
            }
        }

        /// <summary>
        /// During play the entry becomes a variable if it is not one already. Outside play it is
        /// appended to initialValues, which is created on first use, unless already present, so
        /// this path adds no duplicates.
        /// </summary>
        public void Add(string value)
        {
            if (Application.isPlaying)
            {
                var key = domain + "." + value;
                if (!GameManager.Instance.saveManager.HasVariable(key))
                {
                    GameManager.Instance.saveManager.AddSaveVariable(key);
                }
            }
            else if (initialValues == null || !initialValues.Contains(value))
            {
                if (initialValues == null)
                    initialValues = new List<string>();
                initialValues.Add(value);
            }
        }

        public void Remove(string value)
        {
            if (Application.isPlaying)
            {
                var key = domain + "." + value;
                if (GameManager.Instance.saveManager.HasVariable(key))
                {
                    GameManager.Instance.saveManager.RemoveSaveVariable(key);
                }
            }
            else if (initialValues.Contains(value))
            {
                initialValues.Remove(value);
            }
        }

        /// <summary>
        /// The prefix includes the '.', so clearing domain "inv" removes "inv.sword" but not
        /// "inventory.sword"; outside play mode the initial entries are replaced by an empty list.
        /// </summary>
        public void ClearStringList()
        {
            if (Application.isPlaying)
            {
                var results = GameManager.Instance.saveManager.Variables.Keys;

                foreach (var key in results)
                {
                    if (key.StartsWith(domain + "."))
                    {
                        GameManager.Instance.saveManager.RemoveSaveVariable(key);
                    }
                }
            }
            else
            {
                initialValues = new List<string>();
            }
        }
    }

    #endregion

    #region DictionaryStringBool

    [Serializable]
    public struct SavableDictionnaryStringBool : ISavableField
    {
        /// <summary>
        /// Each key is stored as a Bool variable named domain + "." + key.
        /// </summary>
        public string domain;
        public SerializedDictionary<string, bool> initialValues;

        public SerializedDictionary<string, bool> Values
        {
            get
            {
                if (!Application.isPlaying)
                {
                    return initialValues;
                }
                else if (GameManager.Instance.saveManager.HasDomain(domain, out var returnValue))
                {
                    // During play a new dictionary is built from the save on every access, so
                    // changes made to the returned dictionary are not saved; SetValue, Add and
                    // Remove write through instead.
                    var returnDictionary = new SerializedDictionary<string, bool>();
                    foreach (var variable in returnValue)
                    {
                        returnDictionary.Add(variable, GameManager.Instance.saveManager.save.variables[domain + "." + variable].asBool);
                    }

                    return returnDictionary;
                }
                else
                {
                    return new SerializedDictionary<string, bool>();
                }
            }
            set
            {
                // we clear the string list
                ClearStringList();

                foreach (var variable in value)
                {
                    // we create an appropriate variable each time
                    var key = domain + "." + variable.Key;
                    variable.Value.SaveAsSaveValue(key);
                }
            }
        }

        public bool HasKey(string key)
        {
            return HasKey(key, out _);
        }
        
        /// <summary>
        /// Goes through Values, so it reads initialValues outside play mode and the save during
        /// play; a missing key sets value to false.
        /// </summary>
        public bool HasKey(string key, out bool value)
        {
            if (Values.ContainsKey(key))
            {
                value = Values[key];
                return true;
            }

            value = false;
            return false;
        }
        
        /// <summary>
        /// Inserts or overwrites the key in both modes, unlike Add, which keeps an existing entry
        /// outside play mode.
        /// </summary>
        public void SetValue(string key, bool value)
        {
            if (!Application.isPlaying)
            {
                if (initialValues.ContainsKey(key))
                {
                    initialValues[key] = value;
                }
                else
                {
                    initialValues.Add(key, value);
                }
            }
            else
            {
                value.SaveAsSaveValue(domain + "." + key);
            }
        }

        /// <summary>
        /// Returns a separate list of the keys, so changing it does not affect Values.
        /// </summary>
        public List<string> Keys
        {
            get
            {
                List<string> returnList = new List<string>();
                foreach (string key in Values.Keys)
                {
                    returnList.Add(key);
                }

                return returnList;
            }
        }
        /// <summary>
        /// Writes every initial entry to its own save variable through SaveAsSaveValue.
        /// </summary>
        public void Initialize()
        {
            foreach (var variable in initialValues)
            {
                // we create an appropriate variable each time
                var key = domain + "." + variable.Key;
                variable.Value.SaveAsSaveValue(key);
            }
        }

        /// <summary>
        /// During play the value is written even if the key exists; outside play mode an existing
        /// key keeps its value.
        /// </summary>
        public void Add(string key, bool value)
        {
            if (Application.isPlaying)
            {
                var newKey = domain + "." + key;
                value.SaveAsSaveValue(newKey);
            }
            else if (!initialValues.ContainsKey(key))
            {
                initialValues.Add(key, value);
            }
        }

        public void Add(KeyValuePair<string, bool> value)
        {
            Add(value.Key, value.Value);
        }

        public void Remove(string value)
        {
            if (Application.isPlaying)
            {
                var key = domain + "." + value;
                if (GameManager.Instance.saveManager.HasVariable(key))
                {
                    GameManager.Instance.saveManager.RemoveSaveVariable(key);
                }
            }
            else if (initialValues.ContainsKey(value))
            {
                initialValues.Remove(value);
            }
        }

        /// <summary>
        /// Same prefix rule as the string list: only variables named domain + "." + something are
        /// removed, and outside play mode the initial entries are replaced by an empty dictionary.
        /// </summary>
        public void ClearStringList()
        {
            if (Application.isPlaying)
            {
                var results = GameManager.Instance.saveManager.Variables.Keys;

                foreach (var key in results)
                {
                    if (key.StartsWith(domain + "."))
                    {
                        GameManager.Instance.saveManager.RemoveSaveVariable(key);
                    }
                }
            }
            else
            {
                initialValues = new SerializedDictionary<string, bool>();
            }
        }
    }

    #endregion
    
}

namespace SaveSystem
{
    public static class SavableUtility
    {
        /// <summary>
        /// Visits the public fields of obj and calls Initialize on each value-type field that
        /// implements ISavableField, such as the two collection structs. Fields of reference type,
        /// which include the class-based Savable&lt;T&gt; wrappers, are not visited.
        /// </summary>
        public static void InitializeSavables(object obj, int baseRecursiveLevel = 0, int maxRecursiveLevel = 5)
        {
            FieldInfo[] fields = obj.GetType().GetFields();
            foreach (FieldInfo field in fields)
            {
                if (field.FieldType.IsValueType)
                {
                    if (field.GetValue(obj) is ISavableField saveField)
                    {
                        saveField.Initialize();
                    }
                    else if (baseRecursiveLevel < maxRecursiveLevel)
                    {
                        // Other value-type fields are searched the same way; each step down raises
                        // baseRecursiveLevel by one, and nothing deeper than maxRecursiveLevel, 5
                        // by default, is visited.
                        InitializeSavables(field.GetValue(obj), baseRecursiveLevel + 1, maxRecursiveLevel);
                    }
                }
            }
        }
    }
}
