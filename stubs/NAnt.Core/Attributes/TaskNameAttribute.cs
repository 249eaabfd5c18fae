// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System;

namespace NAnt.Core.Attributes
{
    /// <summary>
    /// Marks a task, and the element name that build files use for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskNameAttribute : Attribute
    {
        private string name;

        public TaskNameAttribute(string name) {
            this.name = name;
        }

        public string Name {
            get { return name; }
        }
    }
}
