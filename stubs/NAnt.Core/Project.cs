// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System.IO;

namespace NAnt.Core
{
    /// <summary>
    /// The build being run; relative paths in it are taken from its base directory.
    /// </summary>
    public class Project
    {
        private string baseDirectory;

        public Project(string baseDirectory) {
            this.baseDirectory = Path.GetFullPath(baseDirectory);
        }

        public string GetFullPath(string path) {
            return Path.GetFullPath(Path.Combine(baseDirectory, path));
        }
    }
}
