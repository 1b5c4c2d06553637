// Stand-in for the CommandTerminal package's namespace (headless; not its code): one file imports it and uses nothing.
using System;

namespace CommandTerminal
{
    /// Registers a static method as a terminal command; no terminal here.
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RegisterCommandAttribute : Attribute { }
}
