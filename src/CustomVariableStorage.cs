/*
 * Keeps Yarn dialogue variables in the game's save manager rather than in this component. SetValue
 * sends each Yarn value type to a typed SetVariable overload. GetValue rebuilds a Yarn Value from
 * the saved value's stored type.
 */
using System;
using UnityEngine;
using Yarn;
using Yarn.Unity;
using SaveSystem;

public class CustomVariableStorage : VariableStorageBehaviour
{
    public override void SetValue(string variableName, Value value)
    {
        switch (value.type)
        {
            case Value.Type.Bool:
                GameManager.Instance.saveManager.SetVariable(variableName,value.AsBool);
                break;
            case Value.Type.Number:
                GameManager.Instance.saveManager.SetVariable(variableName,value.AsNumber);
                break;
            case Value.Type.String:
                GameManager.Instance.saveManager.SetVariable(variableName,value.AsString);
                break;
            default:
                // Yarn types other than bool, number and string are saved through the overload
                // that takes no value.
                GameManager.Instance.saveManager.SetVariable(variableName);
                break;
        }
    }
    public override Value GetValue(string variableName)
    {
        // An unknown name has no result and, like the types not listed, returns null.
        GameManager.Instance.saveManager.HasVariable(variableName, out SaveValue result);

        switch (result?.type)
        {
            case VariableType.Bool:
                return new Value(result.asBool);
            case VariableType.Number:
                // Numbers come back through asFloat, the saved number field.
                return new Value(result.asFloat);
            case VariableType.String:
                return new Value(result.asString);
            default:
                return null;
        }
    }

    /// <summary>
    /// Left empty, so a reset leaves every variable in the save manager untouched.
    /// </summary>
    public override void ResetToDefaults()
    {
    }
}
