/*
 * Runs the disk image creator through its own entry point with command-line switches, then opens
 * each image with DiskImageReader to check both directory trees, the volume labels, the dates and
 * the file bytes against the source folder. Every test builds its files in a TestFolder, which
 * deletes them when disposed. RunCreator replaces the process-wide Console.Out while Main runs, so
 * parallel runs are turned off: two tests capturing the console at once would mix their output.
 */
using System;
using System.IO;
using System.Linq;
using Rallerio.DiskImageCreator;
using Rallerio.DiskImageLibrary;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rallerio.Tests
{
    /// <summary>
    /// The Creator's command line, run through its Main as a user runs the program.
    /// </summary>
    public class CreatorTests
    {
        /// <summary>
        /// Finds the program through the entry point of MainForm's assembly and returns Main's exit
        /// code; ExplorerTests also uses it to make its images.
        /// </summary>
        internal static int RunCreator(out string output, params string[] args)
        {
            return TestFolder.RunProgram(typeof(MainForm).Assembly, out output, args);
        }

        [Fact]
        public void CommandLineWritesImageOfFolderReadableInBothTrees()
        {
            using (TestFolder folder = new TestFolder())
            {
                string source = Path.Combine(folder.Path, "source");
                // A 10-byte file at the top, a 5000-byte file two folders down and a zero-length
                // file give the image a three-block extent (5000 / 2048 rounded up) and an empty
                // one.
                string small = folder.AddFile("source/readme.txt", 10);
                string large = folder.AddFile("source/Data Files/nested/large.bin", 5000);
                folder.AddFile("source/Data Files/empty.dat", 0);
                string image = Path.Combine(folder.Path, "out.iso");

                string output;
                // Exit code 0 and the single success line are the whole expected output; "-v"
                // gives the label with a space in it.
                Assert.Equal(0, RunCreator(out output, "-i", source, "-o", image, "-v", "My Label"));
                Assert.Equal("Disk image created successfully.", output.Trim());

                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    // The primary volume holds the label upper-cased with its space made an
                    // underscore, while the Joliet volume keeps it as given.
                    Assert.Equal("MY_LABEL", reader.PrimaryVolume.VolumeIdentifier);
                    Assert.Equal("My Label", reader.JolietVolume.VolumeIdentifier);
                    // The size recorded in the primary descriptor must match the number of
                    // 2048-byte blocks the reader finds in the file.
                    Assert.Equal((uint)reader.BlockCount, reader.PrimaryVolume.VolumeSpaceSize);

                    var root = reader.GetJolietDirectoryContents(reader.JolietVolume.JolietRootDirectoryRecord);
                    // "." and ".." come first and the rest follow sorted by name, so the indexes 2
                    // and 3 used below depend on this order.
                    Assert.Equal(new[] { ".", "..", "Data Files", "readme.txt" }, root.Select(r => r.Identifier));
                    Assert.Equal(File.ReadAllBytes(small), TestFolder.ReadExtent(image, root[3]));
                    var dataFiles = reader.GetJolietDirectoryContents(root[2]);
                    Assert.Equal(new[] { ".", "..", "empty.dat", "nested" }, dataFiles.Select(r => r.Identifier));
                    var nested = reader.GetJolietDirectoryContents(dataFiles[3]);
                    Assert.Equal(File.ReadAllBytes(large), TestFolder.ReadExtent(image, nested[2]));

                    // The ISO 9660 tree names the same files and shares their data.
                    var isoRoot = reader.GetDirectoryContents(reader.Root);
                    // In the ISO 9660 tree names are upper-cased and spaces become underscores,
                    // and files get the ";1" suffix while directories do not.
                    Assert.Equal(new[] { ".", "..", "DATA_FILES", "README.TXT;1" }, isoRoot.Select(r => r.Identifier));
                    // Equal extent locations show that the data is written once and both records
                    // point at it.
                    Assert.Equal(root[3].ExtentLocation, isoRoot[3].ExtentLocation);
                    // Only the "s" form, down to whole seconds, is compared, so sub-second parts
                    // of the file time play no part.
                    Assert.Equal(File.GetLastWriteTime(small).ToString("s"), isoRoot[3].RecordingDateTime.ToString("s"));
                }
            }
        }

        [Fact]
        public void DateSwitchDatesEveryEntryAndTheVolume()
        {
            using (TestFolder folder = new TestFolder())
            {
                folder.AddFile("source/sub/file.txt", 3);
                string image = Path.Combine(folder.Path, "out.iso");
                DateTime date = new DateTime(2001, 2, 3, 4, 5, 6);

                string output;
                // The date goes in as text in the current culture's default format.
                Assert.Equal(0, RunCreator(out output, "-i", Path.Combine(folder.Path, "source"), "-o", image,
                    "-d", date.ToString()));

                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    // The date must reach the volume itself as well as the root, the folder and
                    // the file beneath it.
                    Assert.Equal(date, reader.PrimaryVolume.VolumeCreationDateTime);
                    Assert.Equal(date, reader.JolietVolume.JolietRootDirectoryRecord.RecordingDateTime);
                    // Index 2 is "sub", the only entry after "." and "..".
                    var sub = reader.GetJolietDirectoryContents(reader.JolietVolume.JolietRootDirectoryRecord)[2];
                    Assert.All(reader.GetJolietDirectoryContents(sub), r => Assert.Equal(date, r.RecordingDateTime));
                }
            }
        }

        [Fact]
        public void CommandLineReportsEachError()
        {
            using (TestFolder folder = new TestFolder())
            {
                string image = Path.Combine(folder.Path, "out.iso");
                string output;

                // Each call makes one mistake and expects -1 with its own message: an unknown
                // switch first.
                Assert.Equal(-1, RunCreator(out output, "-i", folder.Path, "-o", image, "-x"));
                Assert.Equal("Invalid parameter: -x", output.Trim());

                // Text that does not parse as a date.
                Assert.Equal(-1, RunCreator(out output, "-i", folder.Path, "-o", image, "-d", "not a date"));
                Assert.Equal("Invalid date/time specified.", output.Trim());

                // No "-i" source folder.
                Assert.Equal(-1, RunCreator(out output, "-o", image));
                Assert.Equal("Image file name and source directory path must be specified.", output.Trim());

                // A source folder that does not exist fails during creation, and no partial image
                // is left behind.
                Assert.Equal(-1, RunCreator(out output, "-i", Path.Combine(folder.Path, "missing"), "-o", image));
                Assert.StartsWith("Disk image creation failed.", output);
                Assert.False(File.Exists(image));
            }
        }

        [Fact]
        public void LongPathFailsUnlessShortened()
        {
            using (TestFolder folder = new TestFolder())
            {
                // Five folder names of 60 letters each, "b" to "f", joined by "/" make a
                // 304-character path; with "/file.txt" the file's path is 313 characters, past the
                // 255 the test allows.
                string deep = string.Join("/", Enumerable.Range(1, 5).Select(i => new string((char)('a' + i), 60)));
                folder.AddFile("source/" + deep + "/file.txt", 1);
                string source = Path.Combine(folder.Path, "source");
                string image = Path.Combine(folder.Path, "out.iso");
                string output;

                // Without "-s" the creator refuses the long path.
                Assert.Equal(-1, RunCreator(out output, "-i", source, "-o", image));
                Assert.StartsWith("Disk image creation failed.", output);

                // With "-s" the same source succeeds, and the walk below shows it by shortening
                // names.
                Assert.Equal(0, RunCreator(out output, "-i", source, "-o", image, "-s"));
                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    // Walk down the Joliet tree, adding up the path to the file.
                    JolietDirectoryRecord directory = reader.JolietVolume.JolietRootDirectoryRecord;
                    int pathLength = 0;
                    // Each level has a single entry after "." and "..", so index 2 is the next
                    // folder; every level adds a separator and its name.
                    for (int level = 0; level < 5; level++)
                    {
                        directory = reader.GetJolietDirectoryContents(directory)[2];
                        Assert.True(directory.IsDirectory);
                        pathLength += 1 + directory.Identifier.Length;
                    }
                    JolietDirectoryRecord file = reader.GetJolietDirectoryContents(directory)[2];
                    Assert.Equal("file.txt", file.Identifier);
                    // The whole path, counting a separator before each part, must stay between 1
                    // and 255 characters.
                    Assert.InRange(pathLength + 1 + file.Identifier.Length, 1, 255);
                }
            }
        }
    }
}
