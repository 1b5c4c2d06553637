/*
 * Extension methods that wrap a plain value as a SaveValue, write it into the live save, or
 * overwrite it from the save. Writes and reads go through GameManager.Instance.saveManager, so
 * they act on whatever Save that manager currently holds. Loading passes the variable by
 * reference. It changes the variable only when the entry exists with the matching VariableType;
 * otherwise the caller's current value stays as the fallback.
 */
using UnityEngine;

namespace SaveSystem
{
    public static class SaveExtensions
    {
        #region Save values extensions

        /// <summary>
        /// Each ToSaveValue only picks the matching SaveValue constructor; the result is not stored
        /// anywhere.
        /// </summary>
        public static SaveValue ToSaveValue(this float value)
        {
            return new SaveValue(value);
        }
        
        public static SaveValue ToSaveValue(this int value)
        {
            return new SaveValue(value);
        }
        
        public static SaveValue ToSaveValue(this bool value)
        {
            return new SaveValue(value);
        }
        
        public static SaveValue ToSaveValue(this string value)
        {
            return new SaveValue(value);
        }
        
        public static SaveValue ToSaveValue(this Vector2 value)
        {
            return new SaveValue(value);
        }
        
        public static SaveValue ToSaveValue(this Vector3 value)
        {
            return new SaveValue(value);
        }
        
        public static SaveValue ToSaveValue(this Vector4 value)
        {
            return new SaveValue(value);
        }

        /// <summary>
        /// Inserts or replaces the entry named valueName in the save manager's current save, so a
        /// later call with the same name overwrites the earlier value.
        /// </summary>
        public static void SaveAsSaveValue(this float value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        
        public static void SaveAsSaveValue(this int value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        
        public static void SaveAsSaveValue(this bool value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        
        public static void SaveAsSaveValue(this string value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        
        public static void SaveAsSaveValue(this Vector2 value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        
        public static void SaveAsSaveValue(this Vector3 value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        
        public static void SaveAsSaveValue(this Vector4 value, string valueName)
        {
            GameManager.Instance.saveManager.SetVariable(valueName, value);
        }
        


        /// <summary>
        /// The value is passed by reference, so the caller's variable receives the stored value; it
        /// is left unchanged when no entry of the matching type exists.
        /// </summary>
        public static void LoadFromSaveValue(this ref float value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Number)
            {
                value = storedValue.asFloat;
            }
        }
        
        /// <summary>
        /// Numbers are stored as floats, so the cast truncates toward zero: a stored 2.9 loads as 2
        /// and -2.9 as -2. A Number entry written from a float is accepted here too.
        /// </summary>
        public static void LoadFromSaveValue(this ref int value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Number)
            {
                value = (int)storedValue.asFloat;
            }
        }
        
        public static void LoadFromSaveValue(this ref bool value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asBool;
            }
        }
        
        // A string cannot be the receiver of a ref extension, so this one is called as
        // SaveExtensions.LoadFromSaveValue(ref text, variableName).
        public static void LoadFromSaveValue(ref string value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.String)
            {
                value = storedValue.asString;
            }
        }
        
        /// <summary>
        /// Vector entries are held as Vector4; converting to Vector2 drops z and w, so a stored (1,
        /// 2, 3, 4) loads as (1, 2).
        /// </summary>
        public static void LoadFromSaveValue(this ref Vector2 value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Vector)
            {
                value = storedValue.asVector;
            }
        }
        
        /// <summary>
        /// Converting to Vector3 drops w, so a stored (1, 2, 3, 4) loads as (1, 2, 3).
        /// </summary>
        public static void LoadFromSaveValue(this ref Vector3 value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Vector)
            {
                value = storedValue.asVector;
            }
        }
        
        /// <summary>
        /// Vector2 and Vector3 values were padded with zeros when saved, so loading one of them
        /// here gives 0 in the missing components.
        /// </summary>
        public static void LoadFromSaveValue(this ref Vector4 value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Vector)
            {
                value = storedValue.asVector;
            }
        }
        #endregion
    }
}
