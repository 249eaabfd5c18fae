// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System;

namespace NAnt.Core.Attributes
{
    /// <summary>
    /// Marks a function set, and the prefix that build files call its functions by.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class FunctionSetAttribute : Attribute
    {
        public FunctionSetAttribute(string prefix, string category) {}
    }
}
