/*
 * Loads the Explorer's BlockMap and VolumeDescriptors models from a DiskImageReader and checks
 * them against images written both by the Creator and by the genisoimage tool. The models are
 * loaded while the reader is open and questioned after it is disposed, so the tests expect them to
 * answer from what they loaded. The last test checks that a file which is not an image, or is cut
 * short, is refused with InvalidDiskImageException, either when the reader opens it or when the
 * block map loads.
 */
using System;
using System.IO;
using System.Linq;
using Rallerio.DiskImageExplorer;
using Rallerio.DiskImageLibrary;
using Xunit;

namespace Rallerio.Tests
{
    /// <summary>
    /// The Explorer's models, loaded from one DiskImageReader as its window loads them.
    /// </summary>
    public class ExplorerTests
    {
        [Fact]
        public void OpenedCreatorImageShowsBlockKindsAndDescriptors()
        {
            // The BlockMap is disposable too, and is disposed along with the folder.
            using (TestFolder folder = new TestFolder())
            using (BlockMap blockMap = new BlockMap())
            {
                string readme = folder.AddFile("source/readme.txt", 3000);
                folder.AddFile("source/sub/data.bin", 10);
                string image = Path.Combine(folder.Path, "out.iso");
                string output;
                Assert.Equal(0, CreatorTests.RunCreator(out output, "-i", Path.Combine(folder.Path, "source"), "-o", image, "-v", "LABEL"));

                VolumeDescriptors descriptors = new VolumeDescriptors();
                Iso9660PrimaryVolumeDescriptor primary;
                Iso9660DirectoryRecord file;
                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    blockMap.Load(reader);
                    descriptors.Load(reader);
                    primary = reader.PrimaryVolume;
                    // In the ISO 9660 root, index 2 is "README.TXT;1", which sorts before "SUB".
                    file = reader.GetDirectoryContents(reader.Root)[2];
                }

                // Each name is the descriptor's kind and its block in brackets; blocks 16, 17 and
                // 18 hold the primary, Joliet and terminator descriptors.
                Assert.Equal(new[] { "Primary [16]", "Joliet [17]", "Terminator [18]" }, descriptors.Names);
                Assert.Equal("LABEL", descriptors.GetDetails("Joliet [17]")["VolumeIdentifier"]);
                // Details are given as text, so the volume size is compared as the number of
                // blocks written out.
                Assert.Equal(blockMap.Blocks.Length.ToString(), descriptors.GetDetails("Primary [16]")["VolumeSpaceSize"]);

                // Block 15 is the last of the 16 system-area blocks that come before the
                // descriptors.
                Assert.Equal(BlockType.SystemArea, blockMap.Blocks[15].Type);
                Assert.Equal(BlockType.VolumeDescriptor, blockMap.Blocks[18].Type);
                Assert.Equal(BlockType.PathTable, blockMap.Blocks[primary.TypeMPathTableLocation].Type);
                Assert.Equal(BlockType.DirectoryExtent, blockMap.Blocks[primary.RootDirectoryRecord.ExtentLocation].Type);
                // Every block of a Creator image must be classified; none is left Unknown.
                Assert.DoesNotContain(blockMap.Blocks, b => b.Type == BlockType.Unknown);

                // Both trees share the file's data, so its blocks carry both names.
                BlockInfo first = blockMap.Blocks[file.ExtentLocation];
                Assert.Equal(BlockType.FileExtent, first.Type);
                Assert.Equal("File: README.TXT;1" + Environment.NewLine + "File (Joliet): readme.txt", first.Description);
                // The 3000-byte file fills two blocks, and only the first starts the sequence.
                Assert.False(blockMap.Blocks[file.ExtentLocation + 1].FirstBlockInSequence);
                // GetBlock gives one whole 2048-byte block, here the first 2048 bytes of the file.
                Assert.Equal(File.ReadAllBytes(readme).Take(2048), blockMap.GetBlock((int)file.ExtentLocation));
            }
        }

        [Fact]
        public void ReadsJolietImageWrittenByGenisoimage()
        {
            using (TestFolder folder = new TestFolder())
            {
                string text = folder.AddFile("source/A Long File Name.txt", 100);
                string data = folder.AddFile("source/dir/data.bin", 5000);
                string image = Path.Combine(folder.Path, "gen.iso");
                // "-J" adds a Joliet tree and "-V" sets the label; genisoimage must be installed
                // and on the path.
                folder.RunGenisoimage("-J -V GENLABEL", image);

                VolumeDescriptors descriptors = new VolumeDescriptors();
                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    descriptors.Load(reader);
                    Assert.Equal("GENLABEL", reader.JolietVolume.VolumeIdentifier);
                    var root = reader.GetJolietDirectoryContents(reader.JolietVolume.JolietRootDirectoryRecord);
                    // The Joliet tree keeps the long name with its spaces and mixed case.
                    Assert.Equal(new[] { ".", "..", "A Long File Name.txt", "dir" }, root.Select(r => r.Identifier));
                    Assert.Equal(File.ReadAllBytes(text), TestFolder.ReadExtent(image, root[2]));
                    var dir = reader.GetJolietDirectoryContents(root[3]);
                    Assert.Equal(File.ReadAllBytes(data), TestFolder.ReadExtent(image, dir[2]));
                }
                Assert.Equal(new[] { "Primary [16]", "Joliet [17]", "Terminator [18]" }, descriptors.Names);
                Assert.Equal("GENLABEL", descriptors.GetDetails("Joliet [17]")["VolumeIdentifier"]);
            }
        }

        [Fact]
        public void FilesThatAreNotWholeImagesAreRejected()
        {
            using (TestFolder folder = new TestFolder())
            using (BlockMap blockMap = new BlockMap())
            {
                string text = Path.Combine(folder.Path, "notes.txt");
                // 40000 bytes is more than 16 blocks, so the file is long enough to reach the
                // descriptor area but holds no descriptor there.
                File.WriteAllText(text, new string('x', 40000));
                Assert.Throws<InvalidDiskImageException>(() => new DiskImageReader(text));

                folder.AddFile("source/file.bin", 10);
                string image = Path.Combine(folder.Path, "out.iso");
                string output;
                Assert.Equal(0, CreatorTests.RunCreator(out output, "-i", Path.Combine(folder.Path, "source"), "-o", image));
                byte[] whole = File.ReadAllBytes(image);

                // Cut inside the descriptors, the reader fails at once.
                File.WriteAllBytes(image, whole.Take(17 * 2048).ToArray());
                Assert.Throws<InvalidDiskImageException>(() => new DiskImageReader(image));

                // Cut after them, the missing directories fail the load.
                File.WriteAllBytes(image, whole.Take(19 * 2048).ToArray());
                using (DiskImageReader reader = new DiskImageReader(image))
                {
                    Assert.Throws<InvalidDiskImageException>(() => blockMap.Load(reader));
                }
            }
        }
    }
}
