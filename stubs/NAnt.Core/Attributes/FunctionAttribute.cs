// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System;

namespace NAnt.Core.Attributes
{
    /// <summary>
    /// Marks a method of a function set as a function, and its name in build files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionAttribute : Attribute
    {
        public FunctionAttribute(string name) {}
    }
}
