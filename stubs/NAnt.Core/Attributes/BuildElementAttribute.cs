// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System;

namespace NAnt.Core.Attributes
{
    /// <summary>
    /// Marks a property of a task as set from the child element of that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BuildElementAttribute : Attribute
    {
        private bool required;

        public BuildElementAttribute(string name) {}

        public bool Required {
            get { return required; }
            set { required = value; }
        }
    }
}
