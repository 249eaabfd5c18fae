namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Writes a DiskImage as an ISO 9660 image with a Joliet tree: 16 blocks of system area, the
	/// primary and the Joliet volume descriptors and a terminator, a type L and a type M path table
	/// for each tree, the directory extents of the ISO 9660 tree and of the Joliet tree, then the
	/// data of each file once, shared by both trees.
	/// </summary>
	public class DiskImageWriter : IDisposable
	{
		private const int BlockSize = Iso9660PrimaryVolumeDescriptor.LogicalSectorSize;

		/// <summary>
		/// The image's rules: Joliet names have at most 64 characters, and a path, counted from the
		/// root with a separator before each name, at most 255.
		/// </summary>
		private const int MaxNameLength = 64;
		private const int MaxPathLength = 255;

		// Index of each tree in the per-tree fields of Node.
		private const int IsoTree = 0;
		private const int JolietTree = 1;

		private DiskImage diskImage = new DiskImage();
		private bool shortenLongPaths;
		private FileStream stream;

		public DiskImage DiskImage
		{
			get { return diskImage; }
			set { diskImage = value; }
		}

		/// <summary>
		/// Whether directory names are truncated where a name or path is too long; otherwise
		/// WriteImage throws PathTooLongException.
		/// </summary>
		public bool ShortenLongPaths
		{
			get { return shortenLongPaths; }
			set { shortenLongPaths = value; }
		}

		public void WriteImage(string path, bool overwrite)
		{
			Node root = new Node(diskImage.Root, null, string.Empty, string.Empty);
			AddChildren(root, 0);

			// Lay out the blocks after the system area, the two descriptors and the terminator.
			uint block = 16 + 3;
			List<Node>[] directories = new List<Node>[2];
			uint[] pathTableSizes = new uint[2];
			uint[] pathTableLocations = new uint[2];
			for (int tree = IsoTree; tree <= JolietTree; tree++)
			{
				directories[tree] = ListDirectories(root, tree);
				foreach (Node directory in directories[tree])
				{
					pathTableSizes[tree] += (uint)Iso9660PathTableEntry.GetRecordLength(
						GetPathTableIdentifier(directory, tree));
				}
				// The type L table, then the type M table.
				pathTableLocations[tree] = block;
				block += 2 * Blocks(pathTableSizes[tree]);
			}
			for (int tree = IsoTree; tree <= JolietTree; tree++)
			{
				foreach (Node directory in directories[tree])
				{
					directory.Location[tree] = block;
					directory.Size[tree] = WriteDirectory(directory, tree, null);
					block += Blocks(directory.Size[tree]);
				}
			}
			List<Node> files = new List<Node>();
			foreach (Node directory in directories[IsoTree])
			{
				foreach (Node child in directory.Children)
				{
					if (child.Entry is DiskImageFile)
					{
						uint length = (uint)new FileInfo(((DiskImageFile)child.Entry).SourcePath).Length;
						child.Location[IsoTree] = child.Location[JolietTree] = block;
						child.Size[IsoTree] = child.Size[JolietTree] = length;
						block += Blocks(length);
						files.Add(child);
					}
				}
			}

			stream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
			try
			{
				string label = diskImage.VolumeIdentifier;
				byte[] sector = new byte[BlockSize];
				new Iso9660PrimaryVolumeDescriptor(
					ToDCharacters(label, 32), block, pathTableSizes[IsoTree],
					pathTableLocations[IsoTree], pathTableLocations[IsoTree] + Blocks(pathTableSizes[IsoTree]),
					CreateRecord(root, ".", IsoTree), diskImage.VolumeCreationDateTime).WriteToBuffer(sector, 0);
				WriteAt(16, sector);
				sector = new byte[BlockSize];
				new JolietVolumeDescriptor(
					label.Length > 16 ? label.Substring(0, 16) : label, block, pathTableSizes[JolietTree],
					pathTableLocations[JolietTree], pathTableLocations[JolietTree] + Blocks(pathTableSizes[JolietTree]),
					(JolietDirectoryRecord)CreateRecord(root, ".", JolietTree),
					diskImage.VolumeCreationDateTime).WriteToBuffer(sector, 0);
				WriteAt(17, sector);
				sector = new byte[BlockSize];
				sector[0] = (byte)DescriptorType.VolumeDescriptorSetTerminator;
				Iso9660.WriteString("CD001", 5, sector, 1);
				sector[6] = 1;
				WriteAt(18, sector);

				for (int tree = IsoTree; tree <= JolietTree; tree++)
				{
					uint size = pathTableSizes[tree];
					WritePathTable(directories[tree], tree, pathTableLocations[tree], size, true);
					WritePathTable(directories[tree], tree, pathTableLocations[tree] + Blocks(size), size, false);
					foreach (Node directory in directories[tree])
					{
						byte[] extent = new byte[directory.Size[tree]];
						WriteDirectory(directory, tree, extent);
						WriteAt(directory.Location[tree], extent);
					}
				}

				byte[] buffer = new byte[64 * 1024];
				foreach (Node file in files)
				{
					stream.Position = (long)file.Location[IsoTree] * BlockSize;
					using (FileStream source = new FileStream(
						((DiskImageFile)file.Entry).SourcePath, FileMode.Open, FileAccess.Read))
					{
						long remaining = file.Size[IsoTree];
						int count;
						while ((remaining > 0) &&
							((count = source.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining))) > 0))
						{
							stream.Write(buffer, 0, count);
							remaining -= count;
						}
					}
				}
				stream.SetLength((long)block * BlockSize);
			}
			finally
			{
				Dispose();
			}
		}

		public void Dispose()
		{
			if (stream != null)
			{
				stream.Dispose();
				stream = null;
			}
		}

		private static uint Blocks(long byteCount)
		{
			return (uint)((byteCount + BlockSize - 1) / BlockSize);
		}

		private void WriteAt(uint block, byte[] data)
		{
			stream.Position = (long)block * BlockSize;
			stream.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Names the children of parent in both trees, checking each Joliet name and path against
		/// the image's rules, then does the same for each subdirectory.
		/// </summary>
		private void AddChildren(Node parent, int pathLength)
		{
			DiskImageDirectory directory = (DiskImageDirectory)parent.Entry;
			List<string> isoNames = new List<string>();
			List<string> jolietNames = new List<string>();
			for (int i = 0; i < directory.ChildCount; i++)
			{
				DiskImageEntry entry = directory[i];
				DiskImageDirectory subdirectory = entry as DiskImageDirectory;
				string name = entry.Name;
				// How far the name, or the longest path through it, is over the limits.
				int excess = Math.Max(
					name.Length - MaxNameLength,
					pathLength + 1 + name.Length +
						((subdirectory == null) ? 0 : GetLongestSubpath(subdirectory)) - MaxPathLength);
				if (excess > 0)
				{
					if (!shortenLongPaths || (subdirectory == null) || (excess >= name.Length))
					{
						throw new PathTooLongException(
							"The name or path is too long for the disk image: " + name);
					}
					name = name.Substring(0, name.Length - excess);
				}

				name = MakeUnique(name, jolietNames);
				string isoName = MakeUnique(ToIsoName(entry.Name, subdirectory != null), isoNames);
				Node child = new Node(entry, parent, (subdirectory != null) ? isoName : isoName + ";1", name);
				parent.Children.Add(child);
				if (subdirectory != null)
				{
					AddChildren(child, pathLength + 1 + name.Length);
				}
			}
		}

		/// <summary>
		/// The length of the longest path below a directory, a separator and a name for each level.
		/// </summary>
		private static int GetLongestSubpath(DiskImageDirectory directory)
		{
			int longest = 0;
			for (int i = 0; i < directory.ChildCount; i++)
			{
				DiskImageDirectory subdirectory = directory[i] as DiskImageDirectory;
				longest = Math.Max(longest, 1 + directory[i].Name.Length +
					((subdirectory == null) ? 0 : GetLongestSubpath(subdirectory)));
			}
			return longest;
		}

		/// <summary>
		/// Where a sibling already has the name, its end is replaced by "_" and a number.
		/// </summary>
		private static string MakeUnique(string name, List<string> usedNames)
		{
			string unique = name;
			for (int n = 1; usedNames.Contains(unique); n++)
			{
				string suffix = "_" + n;
				unique = name.Substring(0, Math.Max(0, name.Length - suffix.Length)) + suffix;
			}
			usedNames.Add(unique);
			return unique;
		}

		/// <summary>
		/// An ISO 9660 level 2 name: d-characters, at most 31 for a directory, and for a file at
		/// most 30 with the dot between name and extension.
		/// </summary>
		private static string ToIsoName(string name, bool isDirectory)
		{
			if (isDirectory)
			{
				return ToDCharacters(name, 31);
			}
			int dot = name.LastIndexOf('.');
			string extension = (dot < 0) ? string.Empty : ToDCharacters(name.Substring(dot + 1), 8);
			string stem = (dot < 0) ? name : name.Substring(0, dot);
			return ToDCharacters(stem, 30 - 1 - extension.Length) + "." + extension;
		}

		/// <summary>
		/// Upper case letters, digits and "_", any other character being replaced by "_".
		/// </summary>
		private static string ToDCharacters(string value, int maxLength)
		{
			StringBuilder builder = new StringBuilder();
			foreach (char c in value.ToUpperInvariant())
			{
				if (builder.Length == maxLength)
				{
					break;
				}
				builder.Append((('A' <= c) && (c <= 'Z')) || (('0' <= c) && (c <= '9')) ? c : '_');
			}
			return builder.ToString();
		}

		/// <summary>
		/// The directories of a tree in path table order: level by level, and within a level by
		/// parent and then by name. Each is given its directory number.
		/// </summary>
		private static List<Node> ListDirectories(Node root, int tree)
		{
			List<Node> directories = new List<Node>();
			directories.Add(root);
			for (int i = 0; i < directories.Count; i++)
			{
				directories[i].Number[tree] = (ushort)(i + 1);
				foreach (Node child in directories[i].GetSortedChildren(tree))
				{
					if (child.Entry is DiskImageDirectory)
					{
						directories.Add(child);
					}
				}
			}
			return directories;
		}

		/// <summary>
		/// The root is a single zero byte; Joliet names are their UCS-2 bytes, one char each, as
		/// Iso9660PathTableEntry writes the low byte of each char.
		/// </summary>
		private static string GetPathTableIdentifier(Node directory, int tree)
		{
			if (directory.Parent == null)
			{
				return "\0";
			}
			else if (tree == IsoTree)
			{
				return directory.Names[tree];
			}
			byte[] bytes = new byte[Joliet.GetStringLength(directory.Names[tree])];
			Joliet.WriteString(directory.Names[tree], bytes, 0);
			StringBuilder builder = new StringBuilder();
			foreach (byte b in bytes)
			{
				builder.Append((char)b);
			}
			return builder.ToString();
		}

		private void WritePathTable(List<Node> directories, int tree, uint location, uint size, bool littleEndian)
		{
			byte[] table = new byte[size];
			int offset = 0;
			foreach (Node directory in directories)
			{
				Node parent = directory.Parent ?? directory;
				offset += new Iso9660PathTableEntry(0, directory.Location[tree], parent.Number[tree],
					GetPathTableIdentifier(directory, tree)).WriteToBuffer(table, offset, littleEndian);
			}
			WriteAt(location, table);
		}

		/// <summary>
		/// Lays out the records of a directory's extent, ".", ".." and then the children by name,
		/// none crossing a block boundary, and writes them into extent unless it is null. Returns
		/// the extent's length, in whole blocks.
		/// </summary>
		private static uint WriteDirectory(Node directory, int tree, byte[] extent)
		{
			List<Iso9660DirectoryRecord> records = new List<Iso9660DirectoryRecord>();
			records.Add(CreateRecord(directory, ".", tree));
			records.Add(CreateRecord(directory.Parent ?? directory, "..", tree));
			foreach (Node child in directory.GetSortedChildren(tree))
			{
				records.Add(CreateRecord(child, child.Names[tree], tree));
			}
			int offset = 0;
			foreach (Iso9660DirectoryRecord record in records)
			{
				if (offset % BlockSize + record.RecordLength > BlockSize)
				{
					offset += BlockSize - offset % BlockSize;
				}
				if (extent != null)
				{
					record.WriteToBuffer(extent, offset);
				}
				offset += record.RecordLength;
			}
			return Blocks(offset) * BlockSize;
		}

		private static Iso9660DirectoryRecord CreateRecord(Node node, string identifier, int tree)
		{
			bool isDirectory = node.Entry is DiskImageDirectory;
			if (tree == JolietTree)
			{
				return new JolietDirectoryRecord(node.Location[tree], node.Size[tree],
					node.Entry.ModifiedDateTime, isDirectory, identifier);
			}
			return new Iso9660DirectoryRecord(node.Location[tree], node.Size[tree],
				node.Entry.ModifiedDateTime, isDirectory, identifier);
		}

		/// <summary>
		/// An entry of the image as both trees place it: its name, directory number, extent
		/// location and size in each, indexed by IsoTree and JolietTree. A file has one extent,
		/// the same in both.
		/// </summary>
		private class Node
		{
			public readonly DiskImageEntry Entry;
			public readonly Node Parent;
			public readonly string[] Names;
			public readonly List<Node> Children = new List<Node>();
			public readonly ushort[] Number = new ushort[2];
			public readonly uint[] Location = new uint[2];
			public readonly uint[] Size = new uint[2];

			public Node(DiskImageEntry entry, Node parent, string isoName, string jolietName)
			{
				Entry = entry;
				Parent = parent;
				Names = new string[] { isoName, jolietName };
			}

			public List<Node> GetSortedChildren(int tree)
			{
				List<Node> sorted = new List<Node>(Children);
				sorted.Sort(delegate(Node a, Node b) { return string.CompareOrdinal(a.Names[tree], b.Names[tree]); });
				return sorted;
			}
		}
	}
}
