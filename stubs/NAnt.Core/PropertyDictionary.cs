// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System.Collections.Generic;

namespace NAnt.Core
{
    /// <summary>
    /// The build's properties, by name.
    /// </summary>
    public class PropertyDictionary : Dictionary<string, string>
    {
    }
}
