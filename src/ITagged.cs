using System.Collections.Generic;

/// <summary>
/// Something that can be looked up by a tag value.
/// </summary>
public interface ITagged<T>
{
    T Tag { get; }
}

public static class ITaggedExtensions
{
    /// <summary>
    /// The first item whose Tag equals the given tag, or the default value.
    /// </summary>
    public static T GetItemFromTag<T, TTag>(this IEnumerable<T> list, TTag tag) where T : ITagged<TTag>
    {
        list.Matches(tag, item => item.Tag, out T found);
        return found;
    }
}
