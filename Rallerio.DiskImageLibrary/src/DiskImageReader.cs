namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// Reads an ISO 9660 image: its volume descriptors, the primary and Joliet directory trees and
	/// its blocks. The file stays open until the reader is disposed.
	/// </summary>
	public class DiskImageReader : IDisposable
	{
		private const int DescriptorSize = Iso9660PrimaryVolumeDescriptor.LogicalSectorSize;

		private string path;
		private FileStream stream;
		private List<byte[]> volumeDescriptors = new List<byte[]>();
		private Iso9660PrimaryVolumeDescriptor primaryVolume;
		private JolietVolumeDescriptor jolietVolume;

		/// <summary>
		/// Reads the volume descriptors; a file that is not an ISO 9660 image, or is cut short,
		/// throws InvalidDiskImageException.
		/// </summary>
		public DiskImageReader(string path)
		{
			this.path = path;
			stream = new FileStream(path, FileMode.Open, FileAccess.Read);
			try
			{
				ReadVolumeDescriptors();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public string Path
		{
			get { return path; }
		}

		public Iso9660PrimaryVolumeDescriptor PrimaryVolume
		{
			get { return primaryVolume; }
		}

		public JolietVolumeDescriptor JolietVolume
		{
			get { return jolietVolume; }
		}

		public bool IsJolietImage
		{
			get { return jolietVolume != null; }
		}

		public Iso9660DirectoryRecord Root
		{
			get { return primaryVolume.RootDirectoryRecord; }
		}

		/// <summary>
		/// The raw descriptor sectors from sector 16 through the terminator, in order.
		/// </summary>
		public IList<byte[]> VolumeDescriptors
		{
			get { return volumeDescriptors; }
		}

		public int LogicalBlockSize
		{
			get { return primaryVolume.LogicalBlockSize; }
		}

		/// <summary>
		/// The blocks of the file, the last one possibly short.
		/// </summary>
		public int BlockCount
		{
			get { return Blocks(stream.Length); }
		}

		/// <summary>
		/// The number of blocks that byteCount bytes take, rounded up.
		/// </summary>
		public int Blocks(long byteCount)
		{
			return (int)((byteCount + LogicalBlockSize - 1) / LogicalBlockSize);
		}

		/// <summary>
		/// Every record of the directory's extent, "." and ".." first.
		/// </summary>
		public IList<Iso9660DirectoryRecord> GetDirectoryContents(Iso9660DirectoryRecord directory)
		{
			return ReadDirectory(directory, false);
		}

		public IList<JolietDirectoryRecord> GetJolietDirectoryContents(JolietDirectoryRecord directory)
		{
			return ReadDirectory(directory, true).ConvertAll(
				delegate(Iso9660DirectoryRecord record) { return (JolietDirectoryRecord)record; });
		}

		public void Dispose()
		{
			if (stream != null)
			{
				stream.Dispose();
				stream = null;
			}
		}

		private void ReadVolumeDescriptors()
		{
			for (long sector = 16; ; sector++)
			{
				byte[] buffer = ReadBytes(sector * DescriptorSize, DescriptorSize);
				if (Iso9660.ReadString(buffer, 1, 5, /* trim */ false) != "CD001")
				{
					throw new InvalidDiskImageException(
						"Not an ISO 9660 disk image: no volume descriptor in sector " + sector);
				}
				volumeDescriptors.Add(buffer);
				if (buffer[0] == (byte)DescriptorType.VolumeDescriptorSetTerminator)
				{
					break;
				}
				else if ((buffer[0] == (byte)DescriptorType.PrimaryVolumeDescriptor) && (primaryVolume == null))
				{
					primaryVolume = Iso9660PrimaryVolumeDescriptor.ReadFromBuffer(buffer, 0);
				}
				else if (JolietVolumeDescriptor.StartingAt(buffer, 0) && (jolietVolume == null))
				{
					jolietVolume = JolietVolumeDescriptor.ReadFromBuffer(buffer, 0);
				}
			}
			if ((primaryVolume == null) || (primaryVolume.LogicalBlockSize == 0))
			{
				throw new InvalidDiskImageException("No primary volume descriptor");
			}
		}

		/// <summary>
		/// A record never crosses a block boundary: a zero length byte means the rest of the block
		/// is padding.
		/// </summary>
		private List<Iso9660DirectoryRecord> ReadDirectory(Iso9660DirectoryRecord directory, bool joliet)
		{
			byte[] extent = ReadBytes((long)directory.ExtentLocation * LogicalBlockSize, (int)directory.DataLength);
			List<Iso9660DirectoryRecord> records = new List<Iso9660DirectoryRecord>();
			int offset = 0;
			while (offset < extent.Length)
			{
				if (extent[offset] == 0)
				{
					offset = (offset / LogicalBlockSize + 1) * LogicalBlockSize;
					continue;
				}
				Iso9660DirectoryRecord record = joliet
					? JolietDirectoryRecord.ReadFromBuffer(extent, offset)
					: Iso9660DirectoryRecord.ReadFromBuffer(extent, offset);
				records.Add(record);
				offset += record.RecordLength;
			}
			return records;
		}

		private byte[] ReadBytes(long position, int count)
		{
			byte[] buffer = new byte[count];
			stream.Position = position;
			int total = 0;
			int n;
			while ((total < count) && ((n = stream.Read(buffer, total, count - total)) > 0))
			{
				total += n;
			}
			if (total < count)
			{
				throw new InvalidDiskImageException("The disk image is cut short at byte " + (position + total));
			}
			return buffer;
		}
	}
}
