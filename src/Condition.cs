/*
 * Represents a test on save variables that is either simple, comparing variableA with variableB by
 * testType, or complex, combining two child Conditions with a logical operator. Simple and Complex
 * depend only on whether conditionA is null. Result walks the tree recursively, evaluating leaves
 * through ExpressionSolver and the save manager. AddConditionElement and the two Delete methods
 * reshape the tree in place, while TestTypeStringValue maps testType to and from the symbol shown
 * for each variable type.
 */
using System;
using SaveSystem;
using Sirenix.OdinInspector;
using UnityEngine;

[Serializable]
public class Condition
{
    public VariableType variableType;
    public string variableA;
    public TestType testType;
    public string variableB;
    [SerializeReference] public Condition conditionA;
    public LogicalOperator logicalOperator;
    [SerializeReference] public Condition conditionB;

    /// <summary>
    /// Only feeds Name; e.g. "A" gives a name built from "ConditionA".
    /// </summary>
    private string suffixe = "";

    public Condition(string name = "") { suffixe = name; }

    /// <summary>
    /// Copies the simple fields, the vector component flags, the operator and both conditions; a
    /// null source leaves every field at its default.
    /// </summary>
    public Condition(Condition source)
    {
        Debug.Log("Copy condition");
        if (source != null)
        {
            suffixe = source.suffixe;
            variableType = source.variableType;
            variableA = source.variableA;
            testType = source.testType;
            variableB = source.variableB;
            logicalOperator = source.logicalOperator;
            (x, y, z, w) = (source.x, source.y, source.z, source.w);
            // A null conditionA stays null, so a copy of a simple condition stays simple.
            if (source.conditionA != null) conditionA = new Condition(source.conditionA);
            // conditionB is always replaced with a new object, so a copy of a simple condition
            // gets a default conditionB instead of null; SimpleResult never reads conditionB, so
            // the result is unchanged.
            conditionB = new Condition(source.conditionB);
            Debug.Log("Copy condition success");
        }
    }

    public string Name => ("Condition" + suffixe).Nicified();
    public bool Simple => conditionA == null;
    public bool Complex => conditionA != null;

    /// <summary>
    /// Per-component flags read only by VectorResult; an unticked component is left out of the
    /// vector comparison.
    /// </summary>
    [ShowIf("IsVector")] public bool x = true;
    [ShowIf("IsVector")] public bool y = true;
    [ShowIf("IsVector")] public bool z = true;
    [ShowIf("IsVector")] public bool w = true;
    private bool IsVector => Simple && variableType == VariableType.Vector;

    public enum TestType
    {
        equal,
        notEqual,
        greater,
        greaterOrEqual,
        less,
        lessOrEqual
    }

    /// <summary>
    /// Casts between testType and its enum position, equal being 0 and lessOrEqual 5.
    /// </summary>
    public int TestTypeIndex
    {
        get { return (int)testType; }
        set { testType = (TestType)value; }
    }
    
    /// <summary>
    /// Only the tests that fit each variable type have a symbol: Number gets all six, while Null,
    /// String, Bool and Vector get only equal and notEqual. Any other pair, such as Null with
    /// greater, returns string.Empty.
    /// </summary>
    public string TestTypeStringValue
    {
        get
        {
            switch (variableType)
            {
                case VariableType.Null:
                    switch (testType)
                    {
                        case TestType.equal:
                            return "∃";
                        case TestType.notEqual:
                            return "∄";
                        default: break;
                    }
                    break;
                case VariableType.Number:
                    switch (testType)
                    {
                        case TestType.equal:
                            return "=";
                        case TestType.notEqual:
                            return "≠";
                        case TestType.greater:
                            return ">";
                        case TestType.greaterOrEqual:
                            return "≥";
                        case TestType.less:
                            return "<";
                        case TestType.lessOrEqual:
                            return "≤";
                        default: break;
                    }
                    break;
                case VariableType.String:
                    switch (testType)
                    {
                        case TestType.equal:
                            return "=";
                        case TestType.notEqual:
                            return "≠";
                        default: break;
                    }
                    break;
                case VariableType.Bool:
                    switch (testType)
                    {
                        case TestType.equal:
                            return "True";
                        case TestType.notEqual:
                            return "False";
                        default: break;
                    }
                    break;
                case VariableType.Vector:
                    switch (testType)
                    {
                        case TestType.equal:
                            return "=";
                        case TestType.notEqual:
                            return "≠";
                        default: break;
                    }
                    break;
            }

            return string.Empty;
        }
        set
        {
            // The reverse mapping ignores variableType, so "=" sets equal for every type, and a
            // string that matches no symbol leaves testType unchanged.
            if (value == "∃" ||value == "=" || value == "True")
                testType = TestType.equal;
            if (value == "∄" ||value == "≠" || value == "False")
                testType = TestType.notEqual;
            if (value == ">")
                testType = TestType.greater;
            if (value == "≥")
                testType = TestType.greaterOrEqual;
            if (value == "<")
                testType = TestType.less;
            if (value == "≤")
                testType = TestType.lessOrEqual;
        }
    }

    /// <summary>
    /// Collapses this node into its conditionB and drops conditionA; requires conditionB to be
    /// non-null. conditionB is overwritten last because every earlier line reads from it. The
    /// vector flags and suffixe stay those of this node.
    /// </summary>
    public void DeleteConditionA()
    {
        variableType = conditionB.variableType;
        variableA = conditionB.variableA;
        testType = conditionB.testType;
        variableB = conditionB.variableB;
        conditionA = conditionB.conditionA;
        logicalOperator = conditionB.logicalOperator;
        conditionB = conditionB.conditionB;
    }
    /// <summary>
    /// Mirror of DeleteConditionA that keeps conditionA. conditionA is assigned last because
    /// conditionB is taken from it first; swapping the last two lines would read the wrong node.
    /// </summary>
    public void DeleteConditionB()
    {
        variableType = conditionA.variableType;
        variableA = conditionA.variableA;
        testType = conditionA.testType;
        variableB = conditionA.variableB;
        logicalOperator = conditionA.logicalOperator;
        conditionB = conditionA.conditionB;
        conditionA = conditionA.conditionA;
    }
    /// <summary>
    /// Grows the tree by one blank condition. A simple node becomes complex: its test moves into a
    /// new conditionA, a blank conditionB is added, and the current logicalOperator is kept. A
    /// complex node for P or Q is pushed down one level: the old conditionA object becomes (P' or
    /// Q), where P' is a copy of P, and this node becomes that subtree and a new blank condition.
    /// </summary>
    public void AddConditionElement()
    {
        if (conditionA == null)
        {
            // The suffixes give the two children names built from "ConditionA" and "ConditionB".
            conditionA = new Condition("");
            conditionA.suffixe = "A";
            conditionB = new Condition("");
            conditionB.suffixe = "B";
            
            // The simple fields on this node stay in place but are ignored once conditionA is set,
            // because Result then uses ComplexResult.
            conditionA.variableType = variableType;
            conditionA.variableA = variableA;
            conditionA.testType = testType;
            conditionA.variableB = variableB;
        }
        else
        {
            // The nested node is a copy of the old conditionA with its whole subtree.
            conditionA.conditionA = new Condition(conditionA);
            // The old conditionA object is reused as the new inner node; its copy above must be
            // taken before these lines overwrite its operator and conditionB.
            conditionA.logicalOperator = logicalOperator;
            conditionA.conditionB = conditionB;
            logicalOperator = LogicalOperator.and;
            conditionB = new Condition("");
        }
    }

    public bool Result => Simple ? SimpleResult() : ComplexResult();
    bool SimpleResult()
    {
        var result = false;
        switch (variableType)
        {
            case VariableType.Null:
                result = NullResult();
                break;
            case VariableType.Number:
                result = NumberResult();
                break;
            case VariableType.String:
                result = StringResult();
                break;
            case VariableType.Bool:
                result = BoolResult();
                break;
                case VariableType.Vector:
                    result = VectorResult();
                    break;
        }

        return result;
    }

    /// <summary>
    /// Both children are always evaluated before combining, so there is no short-circuit. xor is
    /// true when exactly one side is true, and an unknown operator gives false.
    /// </summary>
    bool ComplexResult()
    {
        var a = conditionA.Result;
        var b = conditionB.Result;
        switch (logicalOperator)
        {
            case LogicalOperator.and:
                return a && b;
            case LogicalOperator.or:
                return a || b;
            case LogicalOperator.xor:
                return a != b;
            default:
                return false;
        }
        
    }

    /// <summary>
    /// Tests only whether variableA exists. Every testType other than equal falls through to the
    /// notEqual branch, so greater or less also mean it does not exist.
    /// </summary>
    bool NullResult()
    {
        switch (testType)
        {
            case TestType.equal:
                return GameManager.Instance.saveManager.HasVariable(variableA);
            default:
            case TestType.notEqual:
                return !GameManager.Instance.saveManager.HasVariable(variableA);
        }
    }
    /// <summary>
    /// Both sides are solved as float expressions and compared exactly, so equal needs identical
    /// float values.
    /// </summary>
    bool NumberResult()
    {
        var a = ExpressionSolver.SolveFloatExpression(variableA);
        var b = ExpressionSolver.SolveFloatExpression(variableB);
        switch (testType)
        {
            case TestType.equal: return a == b;
            case TestType.notEqual: return a != b;
            case TestType.greater: return a > b;
            case TestType.greaterOrEqual: return a >= b;
            case TestType.less: return a < b;
            case TestType.lessOrEqual: return a <= b;
            default: break;
        }
        return false;
    }
    bool StringResult()
    {
        var a = ExpressionSolver.SolveStringExpression(variableA);
        var b = ExpressionSolver.SolveStringExpression(variableB);
        switch (testType)
        {
            case TestType.equal: return a == b;
            case TestType.notEqual: return a != b;
            default: break;
        }
        return false;
    }
    /// <summary>
    /// Only variableA is solved; variableB plays no part, and notEqual inverts the value.
    /// </summary>
    bool BoolResult()
    {
        var a = ExpressionSolver.SolveBoolExpression(variableA);
        switch (testType)
        {
            case TestType.equal: return a;
            case TestType.notEqual: return !a;
            default: break;
        }
        return false;
    }
    bool VectorResult()
    {
        var a = ExpressionSolver.SolveVectorExpression(variableA);
        var b = ExpressionSolver.SolveVectorExpression(variableB);
        // Components whose flag is unticked are left out of the comparison.
        if (!x) a.x = b.x;
        if (!y) a.y = b.y;
        if (!z) a.z = b.z;
        if (!w) a.w = b.w;
        switch (testType)
        {
            case TestType.equal:
                return a == b;
            case TestType.notEqual:
                return a != b;
            default: break;
        }
        return false;
    }

    /// <summary>
    /// Lets a Condition be used directly as a bool; a null reference throws, since Result is read
    /// on it.
    /// </summary>
    public static implicit operator bool(Condition condition)
    {
        return condition.Result;
    }
}
