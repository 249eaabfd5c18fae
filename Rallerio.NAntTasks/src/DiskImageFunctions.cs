using System;
using System.Collections.Generic;

using NAnt.Core;
using NAnt.Core.Attributes;

using Rallerio.DiskImageLibrary;

namespace Rallerio.NAntTasks
{
    /// <summary>
    /// Contains the build functions for the disk image tasks.
    /// </summary>
    [FunctionSetAttribute("diskimage", "Disk Image")]
    public class DiskImageFunctions : FunctionSetBase
    {
        /// <summary>
        /// NAnt constructs this function set itself and passes the current project and its
        /// properties.
        /// </summary>
        public DiskImageFunctions(Project project, PropertyDictionary properties)
            : base(project, properties) {}

        /// <summary>
        /// Counts every non-directory record reachable from the root, in all subdirectories. An
        /// image with an empty root returns zero.
        /// </summary>
        [FunctionAttribute("filecount")]
        public int GetFileCount(string diskImagePath) {
            try {
                // Open file and get file count in loop.
                string path = Project.GetFullPath(diskImagePath);

                using (DiskImageReader reader = new DiskImageReader(path)) {
                    int fileCount = 0;
                    
                    // Breadth-first search based on a queue.
                    Queue<Iso9660DirectoryRecord> queue = new Queue<Iso9660DirectoryRecord>();
                    
                    // Push root onto the queue.
                    queue.Enqueue(reader.Root);

                    while (queue.Count > 0) {
                        // Each directory is listed once, on the pass that dequeues it, so the loop
                        // ends when no queued subdirectories remain.
                        foreach (Iso9660DirectoryRecord record in reader.GetDirectoryContents(queue.Dequeue())) {
                            if (record.IsDirectory) {
                                // File is a directory. Since it's ISO-9660, it's
                                // contains, technically a file ID and a parent directory
                                // ID in its listing. We don't want to process those.
                                if (record.Identifier != "." && record.Identifier != "..") {
                                    // Skipping "." and ".." is what stops the search from queuing
                                    // the same directory again and looping forever.
                                    queue.Enqueue(record);
                                }
                            } else {
                                // File is a file.
                                fileCount++;
                            }
                        }
                    }

                    return fileCount;
                }
            } catch (Exception e) {
                // Known file and image errors are rethrown there as a BuildException; anything
                // else falls through to the bare throw, keeping its original stack trace.
                ExceptionUtil.HandleKnownExceptions(e);
                throw;
            }
        }

        [FunctionAttribute("volume")]
        public string GetVolumeIdentifier(string diskImagePath) {
            try {
                string path = Project.GetFullPath(diskImagePath);

                // The reader is disposed before the label is returned, so the image file is not
                // left open by the build script.
                using (DiskImageReader reader = new DiskImageReader(path)) {
                    // A Joliet image has its label read from the Joliet descriptor; otherwise the
                    // primary volume label is used.
                    return (reader.IsJolietImage)
                        ? reader.JolietVolume.VolumeIdentifier
                        : reader.PrimaryVolume.VolumeIdentifier;
                }
            } catch (Exception e) {
                ExceptionUtil.HandleKnownExceptions(e);
                throw;
            }
        }
    }
}
