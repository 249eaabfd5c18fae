// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System;

namespace NAnt.Core
{
    /// <summary>
    /// Ends the build; its message is what the failed build reports.
    /// </summary>
    public class BuildException : Exception
    {
        public BuildException(string message, Exception innerException)
            : base(message, innerException) {}
    }
}
