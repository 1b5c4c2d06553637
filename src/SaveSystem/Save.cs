/*
 * Holds one game state as a scene name, a gate name and a dictionary of named SaveValue entries,
 * and turns itself into JSON and back through Unity's JsonUtility. Keys use dot-separated prefixes
 * as domains, and the HasDomain methods search those prefixes. Writers insert or replace entries.
 * The typed Has readers return false and a default when a key is missing or its SaveValue holds
 * another type. SaveManager keeps one instance as the live save and forwards its calls here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace SaveSystem
{
    [Serializable]
    public class Save
    {
        public string scene;
        public string gate;
        
        /// <summary>
        /// Keys are dot-separated paths such as "house.door.open", the same separator HasDomain
        /// matches on.
        /// </summary>
        [DictionaryHierarchy('.')]
        public SerializedDictionary<string, SaveValue> variables = new SerializedDictionary<string, SaveValue>();

        #region Constructors

        public Save()
        {
            variables = new SerializedDictionary<string, SaveValue>();
        }

        public Save(SerializedDictionary<string, SaveValue> variables)
        {
            this.variables = variables;
        }

        public string jsonString()
        {
            return JsonUtility.ToJson(this);
        }

        /// <summary>
        /// JsonUtility.FromJsonOverwrite only writes fields present in the JSON, so any field the
        /// text lacks keeps its initializer value, the empty variables dictionary included.
        /// </summary>
        public Save(string jsonString)
        {
            JsonUtility.FromJsonOverwrite(jsonString, this);
        }

        /// <summary>
        /// Copies scene and gate, and takes variables from the source's Copy() instead of assigning
        /// the source dictionary itself.
        /// </summary>
        public Save(Save save)
        {
            scene = save.scene;
            gate = save.gate;
            variables = save.variables.Copy();
        }

        #endregion

        #region Method

        /// <summary>
        /// Creates a Null-typed entry only when the key is absent; an existing entry keeps its
        /// value.
        /// </summary>
        public void Add(string saveLocation)
        {
            if (!HasVariable(saveLocation))
            {
                SaveValue saveValue = new SaveValue();
                variables.Add(saveLocation, saveValue);
            }
        }

        /// <summary>
        /// Inserts or replaces, the same outcome as SetVariable(name, saveValue).
        /// </summary>
        public void Add(string saveLocation, SaveValue saveValue)
        {
            if (!HasVariable(saveLocation) ) {variables.Add(saveLocation, saveValue);}
            else {variables[saveLocation] = saveValue; }
        }

        public void Remove(string saveLocation)
        {
            if (HasVariable(saveLocation)) { variables.Remove(saveLocation); }
        }

        public void SetVariable(string name, SaveValue saveValue)
        {
            if (variables.ContainsKey(name))
            {
                variables[name] = saveValue;
            }
            else
            {
                variables.Add(name, saveValue);
            }
        }
        
        /// <summary>
        /// Reserves the key with a Null-typed value; unlike the overloads that take a value, it
        /// never overwrites an existing entry.
        /// </summary>
        public void SetVariable(string name)
        {
            if (!variables.ContainsKey(name)) SetVariable(name, new SaveValue());
        }
        
        /// <summary>
        /// The type string goes through SaveValue's parsing constructor, so an unknown type name
        /// stores a Null-typed entry and an unparsable number stores 0.
        /// </summary>
        public void SetVariable(string name, string valueType, string value)
        {
            SetVariable(name, new SaveValue(valueType, value));
        }
        
        public void SetVariable(string name, float value)
        {
            SetVariable(name, new SaveValue(value));
        }
        
        public void SetVariable(string name, int value)
        {
            SetVariable(name, new SaveValue(value));
        }
        
        public void SetVariable(string name, string value)
        {
            SetVariable(name, new SaveValue(value));
        }
        
        public void SetVariable(string name, bool value)
        {
            SetVariable(name, new SaveValue(value));
        }
        
        public void SetVariable(string name, Vector2 value)
        {
            SetVariable(name, new SaveValue(value));
        }
        
        public void SetVariable(string name, Vector3 value)
        {
            SetVariable(name, new SaveValue(value));
        }
        
        public void SetVariable(string name, Vector4 value)
        {
            SetVariable(name, new SaveValue(value));
        }

        public bool HasVariable(string name)
        {
            if (variables.ContainsKey(name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// On a miss saveValue is null, so callers test the return value before using it.
        /// </summary>
        public bool HasVariable(string name, out SaveValue saveValue)
        {
            if (variables.ContainsKey(name))
            {
                saveValue = variables[name];
                return true;
            }
            saveValue = null;
            return false;
        }

        /// <summary>
        /// A key that holds another type counts as a miss: after SetVariable("hp", true),
        /// HasNumber("hp", out v) returns false with v = 0.
        /// </summary>
        public bool HasNumber(string name, out float floatValue)
        {
            if (HasVariable(name, out SaveValue saveValue) && saveValue.type == VariableType.Number)
            {
                floatValue = saveValue.asFloat;
                return true;
            }

            floatValue = 0;
            return false;
        }
        
        public bool HasString(string name, out string stringValue)
        {
            if (HasVariable(name, out SaveValue saveValue) && saveValue.type == VariableType.String)
            {
                stringValue = saveValue.asString;
                return true;
            }

            stringValue = "";
            return false;
        }
        
        public bool HasBool(string name, out bool boolValue)
        {
            if (HasVariable(name, out SaveValue saveValue) && saveValue.type == VariableType.Bool)
            {
                boolValue = saveValue.asBool;
                return true;
            }

            boolValue = false;
            return false;
        }
        
        public bool HasVector(string name, out Vector4 vectorValue)
        {
            if (HasVariable(name, out SaveValue saveValue) && saveValue.type == VariableType.Vector)
            {
                vectorValue = saveValue.asVector;
                return true;
            }

            vectorValue = Vector4.zero;
            return false;
        }

        /// <summary>
        /// Matches on the domain followed by a dot: domain "house" matches "house.door" and
        /// "house.door.open", but not "houseKey" or a key equal to "house" itself.
        /// </summary>
        public bool HasDomain(string domain)
        {
            foreach (var saveLocation in variables.Keys)
            {
                if (saveLocation.StartsWith(domain + "."))
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Collects every matching key with the domain and its dot stripped, so "house.door.open"
        /// under domain "house" yields "door.open". The list is empty rather than null when nothing
        /// matches.
        /// </summary>
        public bool HasDomain(string domain, out List<string> valuesName)
        {
            valuesName = new List<string>();
            
            foreach (var saveLocation in variables.Keys)
            {
                if (saveLocation.StartsWith(domain + "."))
                {
                    valuesName.Add(saveLocation.Remove(0,domain.Length+1));
                }
            }

            if (valuesName.Count > 0) { return true; }
            return false;
        }
        #endregion
    }
}
