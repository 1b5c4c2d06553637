using UnityEngine;

namespace SaveSystem
{
    /// <summary>
    /// Shortcuts that wrap primitives in SaveValue or write them straight into the active
    /// SaveManager.
    /// </summary>
    public static class SaveExtensions
    {
        #region Save values extensions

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
        /// Goes through GameManager.Instance, so it requires a live GameManager with a saveManager
        /// assigned.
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
        /// The value parameter is a by-value copy, so the assignment stays local and the caller's
        /// variable is unchanged.
        /// </summary>
        public static void LoadFromSaveValue(this float value, string variableName)
        {
            // Only entries typed Bool pass this check, for every overload here, including non-bool
            // targets.
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asFloat;
            }
        }
        
        public static void LoadFromSaveValue(this int value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                // The stored float is truncated toward zero when cast, e.g. 2.9 becomes 2.
                value = (int)storedValue.asFloat;
            }
        }
        
        public static void LoadFromSaveValue(this bool value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asBool;
            }
        }
        
        public static void LoadFromSaveValue(this string value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asString;
            }
        }
        
        public static void LoadFromSaveValue(this Vector2 value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asVector;
            }
        }
        
        public static void LoadFromSaveValue(this Vector3 value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asVector;
            }
        }
        
        public static void LoadFromSaveValue(this Vector4 value, string variableName)
        {
            if (GameManager.Instance.saveManager.HasVariable(variableName,out var storedValue) && storedValue.type == VariableType.Bool)
            {
                value = storedValue.asVector;
            }
        }
        #endregion
    }
}
