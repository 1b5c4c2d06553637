/*
 * A single typed value in a save: a VariableType tag plus a float, string, bool or Vector4 payload
 * held in non-serialized fields. Unity's serialization callbacks link the two sides. They write
 * the payload into the serialized value string before serializing and parse it back after
 * deserializing, so only type and value reach a save file or the inspector.
 */
using System;
using System.Linq;
using UnityEngine;

namespace SaveSystem
{
    [Serializable]
    public class SaveValue : ISerializationCallbackReceiver
    {
        [SerializeField]
        [HideInInspector]
        private string value = "";
        public VariableType type;
        
        /// <summary>
        /// The as* fields are rebuilt from value after each deserialization, and only the one
        /// matching type carries meaning.
        /// </summary>
        [NonSerialized]
        public float asFloat;
        [NonSerialized]
        public string asString;
        [NonSerialized]
        public bool asBool;
        [NonSerialized]
        public Vector4 asVector;

        #region constructors
        
        public SaveValue()
        {
            type = VariableType.Null;
        }

        /// <summary>
        /// The type name is matched case-insensitively, but the bool text counts as true only when
        /// it is exactly "true". Numbers parse with the current culture and fall back to 0. Vectors
        /// take up to four comma-separated components, and each missing or unparsable one becomes
        /// 0: "1,2" gives (1, 2, 0, 0) and "1,x,3,4,5" gives (1, 0, 3, 4). Any other type name
        /// gives a Null value with no payload.
        /// </summary>
        public SaveValue(string valueType, string value)
        {
            string valueTypeLower = valueType.ToLower();
            switch (valueTypeLower)
            {
                case "number":
                    type = VariableType.Number;
                    if (float.TryParse(value, out float result))
                    { asFloat = result;
                    }
                    else
                    { asFloat = 0;}
                    break;
                case "string":
                    type = VariableType.String;
                    asString = value;
                    break;
                case "bool" :
                    type = VariableType.Bool;
                    if (value == "true") { asBool = true;}
                    else { asBool = false;}
                    break;
                case "vector":
                    type = VariableType.Vector;
                    string[] vec = value.Split(',');
                    float[] results = new float[4];
                    int length = Mathf.Min(vec.Length, 4);
                    for (int i=0 ; i<length ; i++)
                    {
                        if(float.TryParse(vec[i], out float floatResult))
                        { results[i] = floatResult; }
                        else
                        { results[i] = 0;}
                    }
                    asVector = new Vector4(results[0], results[1], results[2], results[3]);
                    break;
                default:
                    type = VariableType.Null;
                    break;
            }
        }
        
        public SaveValue(float value)
        {
            type = VariableType.Number;
            asFloat = value;
        }

        /// <summary>
        /// The int is widened to float, which is exact only up to 16777216 in magnitude.
        /// </summary>
        public SaveValue(int value)
        {
            type = VariableType.Number;
            asFloat = value;
        }
    
        public SaveValue(string value)
        {
            type = VariableType.String;
            asString = value;
        }

        public SaveValue(bool value)
        {
            type = VariableType.Bool;
            asBool = value;
        }
        
        /// <summary>
        /// Vector2 and Vector3 widen to Vector4 with the missing components set to 0.
        /// </summary>
        public SaveValue(Vector2 value)
        {
            type = VariableType.Vector;
            asVector = value;
        }
        
        public SaveValue(Vector3 value)
        {
            type = VariableType.Vector;
            asVector = value;
        }

        public SaveValue(Vector4 value)
        {
            type = VariableType.Vector;
            asVector = value;
        }
        #endregion

        #region Unity inspector encoding
        
        /// <summary>
        /// Numbers are written with four decimals, so 1.5 becomes "1.5000" with the current
        /// culture's separator. Bools are written as "True" or "False", vectors in Vector4's "(x,
        /// y, z, w)" form with four decimals each, and Null as an empty string.
        /// </summary>
        public string GetStringValue()
        {
            switch (type)
            {
                case VariableType.Number:
                    return asFloat.ToString("F4");

                case VariableType.String:
                    return asString.ToString();

                case VariableType.Bool:
                    return asBool.ToString();

                case VariableType.Vector:
                    return asVector.ToString("F4");
                
                case VariableType.Null:
                    return string.Empty;

                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// JsonUtility and the inspector both call this before writing, so the stored string
        /// reflects the payload at that moment.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            value = GetStringValue();
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Only the field for the current type is restored; a Null type matches no case and
            // sets nothing.
            switch (type)
            {
                case VariableType.Number:
                    {
                        // GetStringValue wrote with the writer's culture, so "1.5" and "1,5" are
                        // both read as 1.5: dots become commas, parsed with a comma-decimal culture.
                        // A string of another type's encoding (the type changed in the inspector)
                        // gives 0.
                        value.TryParseCommaDecimal(out asFloat);
                        break;
                    }

                // Strings are stored verbatim, so nothing can fail to parse here.
                case VariableType.String:
                    {
                        asString = value;
                        break;
                    }

                case VariableType.Bool:
                    {
                        // Another type's encoding gives false.
                        bool.TryParse(value, out asBool);
                        break;
                    }

                case VariableType.Vector:
                    {
                        asVector = UnityExtensions.VectorExtensions.ParseVector(value);
                        break;
                    }
            }
        }

        #endregion

    }
}
