// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace NAnt.Core.Types
{
    /// <summary>
    /// The folders and files under BaseDirectory that its includes name, by full path.
    /// </summary>
    public class FileSet
    {
        private DirectoryInfo baseDirectory;
        private StringCollection includes = new StringCollection();

        public DirectoryInfo BaseDirectory {
            get { return baseDirectory; }
            set { baseDirectory = value; }
        }

        /// <summary>
        /// Each include is "**/" and a name pattern, such as "**/*" or "**/*.txt": the folders and
        /// files at any depth whose names match.
        /// </summary>
        public StringCollection Includes {
            get { return includes; }
        }

        public string[] DirectoryNames {
            get { return Select(true); }
        }

        public string[] FileNames {
            get { return Select(false); }
        }

        private string[] Select(bool directories) {
            List<string> names = new List<string>();
            foreach (string include in includes) {
                string pattern = include.Substring("**/".Length);
                foreach (string name in directories
                        ? Directory.GetDirectories(baseDirectory.FullName, pattern, SearchOption.AllDirectories)
                        : Directory.GetFiles(baseDirectory.FullName, pattern, SearchOption.AllDirectories)) {
                    if (!names.Contains(name)) {
                        names.Add(name);
                    }
                }
            }
            return names.ToArray();
        }
    }
}
