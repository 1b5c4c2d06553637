using System;

/// <summary>
/// A function reference kept in a serialized field. The function is given in code through the
/// constructor; an unset reference (such as the default value) returns the default result.
/// </summary>
[Serializable]
public struct SerializedFunc<TResult>
{
    readonly Func<TResult> function;

    public SerializedFunc(Func<TResult> function)
    {
        this.function = function;
    }

    public TResult Invoke()
    {
        return function != null ? function() : default;
    }
}

/// <summary>
/// A function reference with one argument; see SerializedFunc&lt;TResult&gt;.
/// </summary>
[Serializable]
public struct SerializedFunc<T, TResult>
{
    readonly Func<T, TResult> function;

    public SerializedFunc(Func<T, TResult> function)
    {
        this.function = function;
    }

    public TResult Invoke(T argument)
    {
        return function != null ? function(argument) : default;
    }
}
