/*
 * Writes a disk image from the files under a folder by running the diskimage task with a project
 * of its own, outside any build file, then prints what the diskimage functions return as the
 * image's file count and volume identifier. It exits with 1 on a wrong argument count or a
 * BuildException and with 0 after printing both values.
 */
using System;
using System.IO;

using NAnt.Core;
using NAnt.Core.Types;

using Rallerio.NAntTasks;

namespace Rallerio.NAntTasksExample
{
    /// <summary>
    /// Does NAnt's part for the build file
    /// &lt;diskimage imagefile="IMAGE" volume="LABEL"&gt;&lt;fileset basedir="FOLDER"&gt;&lt;include name="**/*"/&gt;&lt;/fileset&gt;&lt;/diskimage&gt;
    /// followed by ${diskimage::filecount('IMAGE')} and ${diskimage::volume('IMAGE')}.
    /// </summary>
    static class Program
    {
        static int Main(string[] args) {
            // Two or three arguments: folder, image and an optional label.
            if (args.Length < 2 || args.Length > 3) {
                Console.WriteLine("Usage: NAntTasksExample.exe FOLDER IMAGE [LABEL]");
                return 1;
            }

            // Relative paths are taken from the current directory, as NAnt takes them from the
            // build file's.
            Project project = new Project(Environment.CurrentDirectory);
            try {
                FileSet fileSet = new FileSet();
                fileSet.BaseDirectory = new DirectoryInfo(project.GetFullPath(args[0]));
                // Matches every file at any depth below the base directory.
                fileSet.Includes.Add("**/*");

                DiskImageTask task = new DiskImageTask();
                task.Project = project;
                task.DiskImageFileName = new FileInfo(project.GetFullPath(args[1]));
                task.FileSet = fileSet;
                if (args.Length == 3) {
                    // Without a third argument the volume identifier is left at the task's own
                    // default.
                    task.VolumeIdentifier = args[2];
                }
                task.Execute();

                DiskImageFunctions functions = new DiskImageFunctions(project, new PropertyDictionary());
                // The functions get the image name as typed, not the full path given to the task.
                Console.WriteLine("diskimage::filecount: {0}", functions.GetFileCount(args[1]));
                Console.WriteLine("diskimage::volume: {0}", functions.GetVolumeIdentifier(args[1]));
                return 0;
            } catch (BuildException e) {
                Console.WriteLine();
                Console.WriteLine("BUILD FAILED");
                Console.WriteLine();
                Console.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
