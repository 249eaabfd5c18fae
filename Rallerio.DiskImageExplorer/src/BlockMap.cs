/*
 * Builds a per-block map of an ISO 9660 disk image and reads raw block bytes back from the image
 * file. Load asks a DiskImageReader for the image layout and labels each block by what occupies
 * it: the system area, the volume descriptors, the path tables, and then every directory and file
 * extent found by walking the directory tree. Joliet path tables and extents are labelled too when
 * the image has them. Load then opens its own read-only stream on the image, which GetBlock uses,
 * and raises Changed so viewers can redraw.
 */
using System;
using System.IO;
using Rallerio.DiskImageLibrary;

namespace Rallerio.DiskImageExplorer
{
	public class BlockMap : IDisposable
	{
		/// <summary>
		/// One entry per logical block of the image; empty until Load runs.
		/// </summary>
		private BlockInfo[] blocks = new BlockInfo[0];
		private int blockSize;
		/// <summary>
		/// Opened by Load and required by GetBlock; Load disposes it before opening a new one.
		/// </summary>
		private FileStream stream;

		public BlockMap()
		{
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && stream != null)
			{
				stream.Dispose();
				stream = null;
			}
		}

		public BlockInfo[] Blocks
		{
			get
			{
				return blocks;
			}
		}

		public int BlockSize
		{
			get
			{
				return blockSize;
			}
		}

		/// <summary>
		/// The order matters: blocks, blockSize and stream must all be in place before OnChanged,
		/// because Changed handlers read Blocks and BlockSize and call GetBlock.
		/// </summary>
		public void Load(DiskImageReader reader)
		{
			if (stream != null)
			{
				stream.Dispose();
				stream = null;
			}

			LoadBlocks(reader);
			blockSize = reader.LogicalBlockSize;
			stream = new FileStream(reader.Path, FileMode.Open, FileAccess.Read);
			OnChanged();
		}

		/// <summary>
		/// Load must have run, since it opens the stream this reads from. The offset is index *
		/// blockSize in 64-bit arithmetic: with 2048-byte blocks, index 3 seeks to byte 6144.
		/// </summary>
		public byte[] GetBlock(int index)
		{
			if (index < 0 || index >= blocks.Length)
				throw new ArgumentOutOfRangeException("index");
			stream.Seek((long)index * blockSize, SeekOrigin.Begin);
			byte[] buffer = new byte[blockSize];
			int nRead = stream.Read(buffer, 0, blockSize);
			// A read shorter than blockSize, such as at the end of the file, returns a trimmed
			// copy holding only the bytes actually read.
			if (nRead == blockSize)
				return buffer;
			byte[] shortBuffer = new byte[nRead];
			Array.Copy(buffer, shortBuffer, nRead);
			return shortBuffer;
		}

		/// <summary>
		/// Later marks overwrite Type and FirstBlockInSequence on blocks that are already marked,
		/// but their descriptions are appended. A block shared by the primary and Joliet trees
		/// therefore lists both names.
		/// </summary>
		private void LoadBlocks(DiskImageReader reader)
		{
			blocks = new BlockInfo[reader.BlockCount];
			// The fixed 32768-byte system area at the start of the image, converted by
			// reader.Blocks; the volume descriptors follow directly after it.
			int systemAreaBlocks = reader.Blocks(32768L);
			MarkBlocks(systemAreaBlocks, 0, BlockType.SystemArea, "System area");
			int volumeDescriptorBlocks = reader.Blocks(reader.VolumeDescriptors.Count * Iso9660PrimaryVolumeDescriptor.LogicalSectorSize);
			MarkBlocks(volumeDescriptorBlocks, systemAreaBlocks, BlockType.VolumeDescriptor, "Volume descriptor");
			MarkPathTableBlocks(reader.PrimaryVolume, reader);
			if (reader.IsJolietImage)
				MarkPathTableBlocks(reader.JolietVolume, reader);

			MarkExtentBlocks(reader.PrimaryVolume.RootDirectoryRecord, reader);
			if (reader.IsJolietImage)
				MarkJolietExtentBlocks(reader.JolietVolume.JolietRootDirectoryRecord, reader);
		}

		/// <summary>
		/// Marks blockCount consecutive blocks from startingAt, and only the first one counts as
		/// the start of its run. For example, MarkBlocks(3, 20, ...) marks blocks 20, 21 and 22,
		/// with only block 20 flagged as first. Indices outside the array are skipped, so an extent
		/// that points past the image end does not throw.
		/// </summary>
		private void MarkBlocks(int blockCount, int startingAt, BlockType type, string description)
		{
			for (int i = 0; i < blockCount; i++)
			{
				if (0 <= startingAt + i && startingAt + i < blocks.Length)
				{
					blocks[startingAt + i].Type = type;
					blocks[startingAt + i].FirstBlockInSequence = (i == 0);
					if (blocks[startingAt + i].Description == null)
						blocks[startingAt + i].Description = description;
					else
						blocks[startingAt + i].Description += Environment.NewLine + description;
				}
			}
		}

		/// <summary>
		/// Both path table copies share the same size, so one block count serves the Type L table
		/// and the Type M table.
		/// </summary>
		private void MarkPathTableBlocks(Iso9660PrimaryVolumeDescriptor volume, DiskImageReader reader)
		{
			int pathTableBlocks = reader.Blocks(volume.PathTableSize);
			MarkBlocks(pathTableBlocks, (int)volume.TypeLPathTableLocation, BlockType.PathTable, "Type L path table");
			MarkBlocks(pathTableBlocks, (int)volume.TypeMPathTableLocation, BlockType.PathTable, "Type M path table");
		}

		/// <summary>
		/// Recurses into subdirectories but skips the "." and ".." entries, which would otherwise
		/// point back to this directory or its parent.
		/// </summary>
		private void MarkExtentBlocks(Iso9660DirectoryRecord dir, DiskImageReader reader)
		{
			int directoryBlocks = reader.Blocks(dir.DataLength);
			MarkBlocks(directoryBlocks, (int)dir.ExtentLocation, BlockType.DirectoryExtent, "Directory: " + dir.Identifier);
			foreach (Iso9660DirectoryRecord subdir in reader.GetDirectoryContents(dir))
			{
				if (subdir.IsDirectory)
				{
					if (!subdir.Identifier.Equals(".") && !subdir.Identifier.Equals(".."))
						MarkExtentBlocks(subdir, reader);
				}
				else
				{
					// The minimum of 1 still marks one block for a zero-length file.
					int fileBlocks = Math.Max(1, reader.Blocks(subdir.DataLength));
					MarkBlocks(fileBlocks, (int)subdir.ExtentLocation, BlockType.FileExtent, "File: " + subdir.Identifier);
				}
			}
		}

		/// <summary>
		/// Mirrors MarkExtentBlocks over the Joliet tree, with the same "." and ".." skip, and tags
		/// each description as Joliet.
		/// </summary>
		private void MarkJolietExtentBlocks(JolietDirectoryRecord dir, DiskImageReader reader)
		{
			int directoryBlocks = reader.Blocks(dir.DataLength);
			MarkBlocks(directoryBlocks, (int)dir.ExtentLocation, BlockType.DirectoryExtent, "Directory (Joliet): " + dir.Identifier);
			foreach (JolietDirectoryRecord subdir in reader.GetJolietDirectoryContents(dir))
			{
				if (subdir.IsDirectory)
				{
					if (!subdir.Identifier.Equals(".") && !subdir.Identifier.Equals(".."))
						MarkJolietExtentBlocks(subdir, reader);
				}
				else
				{
					int fileBlocks = reader.Blocks(subdir.DataLength);
					MarkBlocks(fileBlocks, (int)subdir.ExtentLocation, BlockType.FileExtent, "File (Joliet): " + subdir.Identifier);
				}
			}
		}

		public event EventHandler Changed;

		private void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
