// Stand-in for the SerializedCollections package's namespace (headless; not its code): one file imports it; the game's
// own global SerializedDictionary is the one it uses.
using System;

namespace AYellowpaper.SerializedCollections
{
    /// Inspector labels of a serialized dictionary's key and value columns; no behaviour here.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializedDictionaryAttribute : Attribute { }
}
