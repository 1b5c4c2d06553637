namespace SaveSystem
{
    /// <summary>
    /// The kind of value a SaveValue holds.
    /// </summary>
    public enum VariableType
    {
        Null,
        Number,
        String,
        Bool,
        Vector
    }

    /// <summary>
    /// A savable field that can seed its save variables with its initial values.
    /// </summary>
    public interface ISavableField
    {
        void Initialize();
    }
}

/// <summary>
/// How two condition results are combined.
/// </summary>
public enum LogicalOperator
{
    and,
    or,
    xor
}
