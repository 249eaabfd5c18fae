/*
 * Runs the diskimage task and functions two ways: through the NAntTasksExample program's entry
 * point, checking its exit code and captured console output, and by building DiskImageTask and
 * DiskImageFunctions directly on a Project rooted at the test folder. Images the task writes are
 * opened with DiskImageReader to check the Joliet tree and the file bytes. An image from
 * genisoimage without "-J" checks that the functions still read a volume with no Joliet tree.
 * Errors are expected as a BuildException wrapping the error underneath, and from the example as
 * exit code 1 with "BUILD FAILED".
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NAnt.Core;
using NAnt.Core.Types;
using Rallerio.DiskImageLibrary;
using Rallerio.NAntTasks;
using Xunit;

namespace Rallerio.Tests
{
    /// <summary>
    /// The diskimage task and functions, run by the example as NAnt runs them, and on their own.
    /// </summary>
    public class NAntTasksTests
    {
        /// <summary>
        /// The example is found by assembly name, so it must be loadable from the test's output.
        /// </summary>
        private static int RunExample(out string output, params string[] args)
        {
            return TestFolder.RunProgram(Assembly.Load("NAntTasksExample"), out output, args);
        }

        [Fact]
        public void TaskWritesImageOfFileSetThatFunctionsRead()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.AddFile("source/top.txt", 10);
                string deep = folder.AddFile("source/a/b/deep.bin", 3000);
                folder.AddFile("source/a/other.dat", 0);
                // The image goes into "new folder", which does not exist yet, so the task must
                // create it.
                string image = Path.Combine(folder.Path, "new folder", "out.iso");

                string output;
                // The example takes the source folder, the image path and the label, in that
                // order.
                Assert.Equal(0, RunExample(out output, Path.Combine(folder.Path, "source"), image, "Build Label"));
                // The first line is the task's own log after its name; the other two are what the
                // example prints from the functions. The file count is 3: top.txt, deep.bin and
                // the empty other.dat.
                Assert.Equal(new[] {
                    "[diskimage] Writing 3 files and 3 directories to '" + image + "'.",
                    "diskimage::filecount: 3",
                    "diskimage::volume: Build Label" }, output.Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None));

                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    var root = reader.GetJolietDirectoryContents(reader.JolietVolume.JolietRootDirectoryRecord);
                    // The empty other.dat is written like any other file, as its entry in "a"
                    // shows.
                    Assert.Equal(new[] { ".", "..", "a", "top.txt" }, root.Select(r => r.Identifier));
                    var a = reader.GetJolietDirectoryContents(root[2]);
                    Assert.Equal(new[] { ".", "..", "b", "other.dat" }, a.Select(r => r.Identifier));
                    var b = reader.GetJolietDirectoryContents(a[2]);
                    Assert.Equal(File.ReadAllBytes(deep), TestFolder.ReadExtent(image, b[2]));
                }
            }
        }

        [Fact]
        public void TaskAddsTheFoldersOfFilesThatAPatternIncludes()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.AddFile("source/top.txt", 1);
                string deep = folder.AddFile("source/a/b/deep.txt", 2);
                folder.AddFile("source/a/skip.bin", 3);
                string image = Path.Combine(folder.Path, "out.iso");

                DiskImageTask task = new DiskImageTask();
                // The task needs a Project before Execute, as the example's build would give it.
                task.Project = new Project(folder.Path);
                task.DiskImageFileName = new FileInfo(image);
                task.FileSet = new FileSet();
                task.FileSet.BaseDirectory = new DirectoryInfo(Path.Combine(folder.Path, "source"));
                // The pattern matches only top.txt and deep.txt, and no folder is named like
                // "*.txt"; the checks below show the task still adds "a" and "a/b", which hold
                // deep.txt.
                task.FileSet.Includes.Add("**/*.txt");
                task.Execute();

                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    var root = reader.GetJolietDirectoryContents(reader.JolietVolume.JolietRootDirectoryRecord);
                    Assert.Equal(new[] { ".", "..", "a", "top.txt" }, root.Select(r => r.Identifier));
                    var a = reader.GetJolietDirectoryContents(root[2]);
                    // skip.bin is left out, so "a" holds only the folder "b".
                    Assert.Equal(new[] { ".", "..", "b" }, a.Select(r => r.Identifier));
                    var b = reader.GetJolietDirectoryContents(a[2]);
                    Assert.Equal(File.ReadAllBytes(deep), TestFolder.ReadExtent(image, b[2]));
                }
            }
        }

        [Fact]
        public void FunctionsReadImageWithoutJolietTree()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.AddFile("source/one.txt", 1);
                folder.AddFile("source/sub/two.txt", 2);
                string image = Path.Combine(folder.Path, "plain.iso");
                // Without "-J" the image has only the ISO 9660 tree.
                folder.RunGenisoimage("-V PLAIN", image);

                // The functions take names relative to the project's base directory, so
                // "plain.iso" means the image in the test folder.
                DiskImageFunctions functions = new DiskImageFunctions(new Project(folder.Path), new PropertyDictionary());
                Assert.Equal("PLAIN", functions.GetVolumeIdentifier("plain.iso"));
                // Both files count, including the one in "sub".
                Assert.Equal(2, functions.GetFileCount("plain.iso"));
            }
        }

        [Fact]
        public void MissingFilesAndBrokenImagesEndTheBuild()
        {
            using (TestFolder folder = new TestFolder())
            {
                string output;
                // A missing source folder ends the example's build with exit code 1, and the
                // message names the folder.
                Assert.Equal(1, RunExample(out output, Path.Combine(folder.Path, "missing"), Path.Combine(folder.Path, "out.iso")));
                Assert.Contains("BUILD FAILED", output);
                Assert.Contains(Path.Combine(folder.Path, "missing"), output);

                DiskImageFunctions functions = new DiskImageFunctions(new Project(folder.Path), new PropertyDictionary());
                // Each function wraps the error it met: a missing image gives a
                // FileNotFoundException inside.
                BuildException missing = Assert.Throws<BuildException>(() => functions.GetFileCount("missing.iso"));
                Assert.IsType<FileNotFoundException>(missing.InnerException);

                File.WriteAllText(Path.Combine(folder.Path, "broken.iso"), "not an image");
                // A file too short to be an image gives an InvalidDiskImageException inside.
                BuildException broken = Assert.Throws<BuildException>(() => functions.GetVolumeIdentifier("broken.iso"));
                Assert.IsType<InvalidDiskImageException>(broken.InnerException);
            }
        }
    }
}
