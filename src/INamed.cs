using System.Collections.Generic;

/// <summary>
/// Something that can be looked up by name.
/// </summary>
public interface INamed
{
    string Name { get; }
}

public static class INamedExtensions
{
    /// <summary>
    /// Names are compared after Simplified, as ContainsObjectWithName does, so case and spaces are
    /// ignored. A null name never matches; on a miss the item is the default value.
    /// </summary>
    public static bool ContainsName<T>(this IEnumerable<T> list, string name, out T item) where T : INamed
    {
        item = default;
        return name != null && list.Matches(name.Simplified(), i => i.Name?.Simplified(), out item);
    }
}
