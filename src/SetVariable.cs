/*
 * Changes one save variable when run, with the operation chosen by the variable's type: create or
 * destroy for Null, arithmetic for Number and Vector, set or append for String, and set for Bool.
 * RunSetVariable first checks the optional condition, then dispatches to one helper. Where the
 * operation needs it, the helper reads the current value from the save manager, solves value
 * through ExpressionSolver and writes the result back. A current value of the wrong type is
 * treated as zero or empty rather than converted.
 */
using System;
using SaveSystem;
using Sirenix.OdinInspector;

public class SetVariable : DialogueElement
{
    public enum NullOperation
    {
        create,
        destroy
    }

    public enum NumberOperation
    {
        set,
        add,
        substract,
        multiply,
        divide
    }

    public enum StringOperation
    {
        set,
        append
    }

    public bool isConditionnal = false;
    /// <summary>
    /// Starts as a new Condition, so it is non-null unless cleared.
    /// </summary>
    public Condition condition = new Condition();
    public VariableType type = VariableType.Number;
    public string variable;
    public NullOperation nullOperation;
    public NumberOperation numberOperation;
    public StringOperation stringOperation;
    public string value;

    public override string Label => "set";

    /// <summary>
    /// Vector shares numberOperation with Number, as SetVector switches on the same field.
    /// </summary>
    public bool IsNumberOperation => type == VariableType.Number || type == VariableType.Vector;

    public override DialogueElement Copy
    {
        get
        {
            var c = CreateInstance<SetVariable>();
            c.name = this.name;
            c.isConditionnal = this.isConditionnal;
            c.condition = new Condition(this.condition);
            c.type = this.type;
            c.variable = this.variable;
            c.nullOperation = this.nullOperation;
            c.numberOperation = this.numberOperation;
            c.stringOperation = this.stringOperation;
            c.value = this.value;
            // The condition is copied whole, nested conditions included, by Condition's copy
            // constructor above.
            UnityEngine.Debug.Log("Copy Value");
            return c;
        }
    }

    public void RunSetVariable()
    {
        // Skips the change only when the condition exists and fails; a null condition lets it run.
        if (isConditionnal && condition != null && !condition.Result)
            return;
        switch (type)
        {
            case VariableType.Null:
                SetNull();
                break;
            case VariableType.Number:
                SetNumber();
                break;
            case VariableType.String:
                SetString();
                break;
            case VariableType.Bool:
                SetBool();
                break;
            case VariableType.Vector:
                SetVector();
                break;
        }
    }

    void SetNull()
    {
        switch (nullOperation)
        {
            case NullOperation.create:
                GameManager.Instance.saveManager.SetVariable(variable);
                break;
            case NullOperation.destroy:
                GameManager.Instance.saveManager.RemoveSaveVariable(variable);
                break;
        }
    }

    void SetNumber()
    {
        // Falls back to 0 when the variable is missing or holds a non-number, so add on a fresh
        // variable stores the solved value itself.
        float currentValue = 0;
        if (GameManager.Instance.saveManager.HasVariable(variable, out SaveValue currentSaveValue))
        {
            if (currentSaveValue.type == VariableType.Number)
            {
                currentValue = currentSaveValue.asFloat;
            }
        }
        float newValue = ExpressionSolver.SolveFloatExpression(value);

        switch (numberOperation)
        {
            case NumberOperation.set:
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.add:
                // With current 10 and value 4: add stores 14, substract 6, multiply 40, divide
                // 2.5.
                newValue = currentValue + newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.substract:
                newValue = currentValue - newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.multiply:
                newValue = currentValue * newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.divide:
                // A zero divisor skips the division and leaves newValue at 0, so the variable is
                // set to 0.
                if (newValue != 0) newValue = currentValue / newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
        }
    }

    void SetString()
    {
        string newValue = ExpressionSolver.SolveStringExpression(value);

        switch (stringOperation)
        {
            case StringOperation.set:
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case StringOperation.append:
                // Appends to the existing text only when it is a String, e.g. "ab" with value "cd"
                // stores "abcd", and a missing variable stores "cd".
                var currentValue = "";
                if (GameManager.Instance.saveManager.HasVariable(variable, out SaveValue currentSaveValue))
                {
                    if (currentSaveValue.type == VariableType.String)
                    {
                        currentValue = currentSaveValue.asString;
                    }
                }
                newValue = currentValue + newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
        }
    }

    void SetBool()
    {
        // Bools have no operation choice: the solved value always overwrites.
        bool newValue = ExpressionSolver.SolveBoolExpression(value);

        GameManager.Instance.saveManager.SetVariable(variable, newValue);
    }

    void SetVector()
    {
        // Stays the zero vector when the variable is missing or of another type.
        UnityEngine.Vector4 currentValue = UnityEngine.Vector4.zero;
        if (GameManager.Instance.saveManager.HasVariable(variable, out SaveValue currentSaveValue))
        {
            if (currentSaveValue.type == VariableType.Vector)
            {
                currentValue = currentSaveValue.asVector;
            }
        }
        UnityEngine.Vector4 newValue = ExpressionSolver.SolveVectorExpression(value);

        switch (numberOperation)
        {
            case NumberOperation.set:
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.add:
                newValue = currentValue + newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.substract:
                newValue = currentValue - newValue;
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.multiply:
                // Multiplies component by component; (2,3,4,5) times (2,0,1,1) gives (4,0,4,5).
                newValue = new UnityEngine.Vector4(currentValue.x * newValue.x,
                currentValue.y * newValue.y,
                currentValue.z * newValue.z,
                currentValue.w * newValue.w);
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
            case NumberOperation.divide:
                // Zero components become 1, so those components keep their current value;
                // (8,6,0,1) divided by (2,0,0,0) gives (4,6,0,1).
                if (newValue.x == 0) newValue.x = 1;
                if (newValue.y == 0) newValue.y = 1;
                if (newValue.z == 0) newValue.z = 1;
                if (newValue.w == 0) newValue.w = 1;
                newValue = new UnityEngine.Vector4(currentValue.x / newValue.x,
                currentValue.y / newValue.y,
                currentValue.z / newValue.z,
                currentValue.w / newValue.w);
                GameManager.Instance.saveManager.SetVariable(variable, newValue);
                break;
        }
    }
}
