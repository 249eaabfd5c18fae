// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System.IO;

namespace NAnt.Core.Types
{
    /// <summary>
    /// Every folder and file under BaseDirectory, as an include of "**/*" gives them, by full path.
    /// </summary>
    public class FileSet
    {
        private DirectoryInfo baseDirectory;

        public DirectoryInfo BaseDirectory {
            get { return baseDirectory; }
            set { baseDirectory = value; }
        }

        public string[] DirectoryNames {
            get { return Directory.GetDirectories(baseDirectory.FullName, "*", SearchOption.AllDirectories); }
        }

        public string[] FileNames {
            get { return Directory.GetFiles(baseDirectory.FullName, "*", SearchOption.AllDirectories); }
        }
    }
}
