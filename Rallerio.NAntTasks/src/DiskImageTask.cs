using System;
using System.IO;

using NAnt.Core;
using NAnt.Core.Types;
using NAnt.Core.Attributes;

using Rallerio.DiskImageLibrary;

namespace Rallerio.NAntTasks
{
    /// <summary>
    /// Creates a disk image out of a set of a files and directories.
    /// </summary>
    [TaskNameAttribute("diskimage")]
    public class DiskImageTask : Task
    {
        private FileInfo diskImageFileName;
        private FileSet fileSet;
        private string volumeIdentifier;

        /// <summary>
        /// File name in which to place the disk image.
        /// </summary>
        [TaskAttributeAttribute("imagefile", Required = true)]
        public FileInfo DiskImageFileName {
            get { return diskImageFileName; }
            set { diskImageFileName = value; }
        }

        /// <summary>
        /// Files to place into the disk image.
        /// </summary>
        [BuildElementAttribute("fileset", Required = true)]
        public FileSet FileSet {
            get { return fileSet; }
            set { fileSet = value; }
        }

        /// <summary>
        /// Volume identifier for this disk image.
        /// </summary>
        [TaskAttributeAttribute("volume")]
        public string VolumeIdentifier {
            get { return volumeIdentifier; }
            set { volumeIdentifier = value; }
        }

        protected override void ExecuteTask() {
            try{
                // Make sure the output directory exists.
                if (!diskImageFileName.Directory.Exists) {
                    diskImageFileName.Directory.Create();
                    // Refresh updates the cached DirectoryInfo, which would otherwise still report
                    // the folder as missing.
                    diskImageFileName.Directory.Refresh();
                }

                // Create a disk image given the files.
                int directoryCount, fileCount;

                DiskImage diskImage = CreateDiskImageMetadata(out directoryCount, out fileCount);

                // Create the disk image from a set of files.
                Log(Level.Info, "Writing {0} files and {1} directories to '{2}'.", 
                    fileCount, directoryCount, diskImageFileName.FullName);

                using (DiskImageWriter writer = new DiskImageWriter()) {
                    writer.DiskImage = diskImage;
                    // The writer is disposed even if writing fails partway through.
                    writer.WriteImage(diskImageFileName.FullName, true);
                }
            } catch (Exception e) {
                ExceptionUtil.HandleKnownExceptions(e);
                throw;
            }
        }

        /// <summary>
        /// Create the metadata associated with a disk image given a file set.
        /// </summary>
        /// <param name="directoryCount">Number of directores in the image.</param>
        /// <param name="fileCount">Number of files in the image.</param>
        /// <returns>The disk image metadata.</returns>
        private DiskImage CreateDiskImageMetadata(out int directoryCount, out int fileCount) {
            DiskImage diskImage = new DiskImage();

            diskImage.VolumeCreationDateTime = DateTime.Now;
            // A null label leaves the DiskImage default unchanged; an empty string is passed
            // through as given.
            if (volumeIdentifier != null) {
                diskImage.VolumeIdentifier = volumeIdentifier;
            }

            // Add the files.
            // The file set is not guaranteed to always hit directories before
            // the files inside the directories, so we explicitly cycle through
            // directories.
            // Count the root directory.
            directoryCount = 1;
            string baseName = fileSet.BaseDirectory.FullName;

            // Directories are all added before any file, so that each is dated after its own
            // folder; AddFile creates only the folders that the file set does not list.
            foreach (string fileName in fileSet.DirectoryNames) {
                // Stripping the base directory gives the path inside the image, for example
                // "C:\src\data\a.bin" with base "C:\src" splits into "data", "a.bin". Separators
                // at either end drop out as empty entries.
                string[] splitPath = fileName.Substring(baseName.Length).Split(directorySeparatorChars, 
                    StringSplitOptions.RemoveEmptyEntries);

                AddDirectory(diskImage, fileName, splitPath);
                // The count also includes directories already created as ancestors of earlier
                // entries, and the root counted above.
                directoryCount++;
            }
            
            fileCount = 0;
            
            foreach (string fileName in fileSet.FileNames) {
                string[] splitPath = fileName.Substring(baseName.Length).Split(directorySeparatorChars,
                    StringSplitOptions.RemoveEmptyEntries);

                AddFile(diskImage, fileName, splitPath);
                fileCount++;
            }

            return diskImage;
        }

        /// <summary>
        /// Adds a directory to the disk image.
        /// </summary>
        /// <param name="diskImage">Disk image to add to.</param>
        /// <param name="path">Source path.</param>
        /// <param name="splitPath">Split source path in image.</param>
        private static void AddDirectory(DiskImage diskImage, string path, string[] splitPath) {
            DiskImageDirectory ancestorDirectory = diskImage.Root;

            foreach (string name in splitPath) {
                // Intermediate folders missing so far are created here, each stamped with the
                // creation time of the deepest path being added, not its own.
                if (ancestorDirectory.HasChild(name)) {
                    ancestorDirectory = ancestorDirectory.GetChild(name) as DiskImageDirectory;
                } else {
                    DateTime creationTime = new DirectoryInfo(path).CreationTime;
                    DiskImageDirectory newDirectory = new DiskImageDirectory(name, creationTime);
                    ancestorDirectory.Add(newDirectory);
                    ancestorDirectory = newDirectory;
                }
            }
        }

        /// <summary>
        /// Adds a file to the disk image.
        /// </summary>
        /// <param name="diskImage">Disk image to add to.</param>
        /// <param name="path">Source path.</param>
        /// <param name="splitPath">Split source path in image.</param>
        private static void AddFile(DiskImage diskImage, string path, string[] splitPath) {    
            DiskImageDirectory ancestorDirectory = diskImage.Root;

            // Every part but the last names a directory; the last part is the file itself. A file
            // at the base root has one part and goes straight into Root. A directory that the file
            // set leaves out, as an include of "**/*.txt" does, is created here, stamped with the
            // creation time of the file's own folder.
            for (int i = 0; i + 1 < splitPath.Length; ++i) {
                if (!ancestorDirectory.HasChild(splitPath[i])) {
                    ancestorDirectory.Add(new DiskImageDirectory(splitPath[i], new FileInfo(path).Directory.CreationTime));
                }
                ancestorDirectory = ancestorDirectory.GetChild(splitPath[i]) as DiskImageDirectory;
            }

            // The source path is kept so the file contents can be read from disk when the image is
            // written.
            ancestorDirectory.Add(new DiskImageFile(path));
        }

        private static char[] directorySeparatorChars = {'\\', '/'};
    }
}
