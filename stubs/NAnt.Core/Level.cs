// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
namespace NAnt.Core
{
    /// <summary>
    /// How important a logged message is.
    /// </summary>
    public enum Level
    {
        Info
    }
}
