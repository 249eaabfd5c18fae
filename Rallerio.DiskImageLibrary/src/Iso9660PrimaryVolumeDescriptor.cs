/*
 * Holds the primary volume descriptor's fields and maps them to fixed offsets in a sector. The
 * public constructor takes the layout values a writer computes, the space size, path table size
 * and locations and the root record, and leaves the rest at defaults; ReadFromBuffer instead fills
 * a blank instance through Read. Text and the root record go through the virtual ReadText,
 * WriteText and ReadRootDirectoryRecord, so a subclass with another character set reuses the same
 * offsets. An unset date is DateTime.MinValue both when read and when written.
 */
namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Globalization;

	/// <summary>
	/// The primary volume descriptor (ISO 9660 8.4), which can be read from or written to a
	/// 2048-byte sector. A written descriptor has one volume, 2048-byte blocks, no optional path
	/// tables and only the identifiers given to it.
	/// </summary>
	public class Iso9660PrimaryVolumeDescriptor
	{
		/// <summary>
		/// The default logical block size; a read descriptor takes its block size from the image
		/// instead.
		/// </summary>
		public const int LogicalSectorSize = 2048;

		private string systemIdentifier = string.Empty;
		private string volumeIdentifier;
		private uint volumeSpaceSize;
		/// <summary>
		/// These defaults describe a single-volume set with 2048-byte blocks, and the constructor
		/// leaves them unchanged.
		/// </summary>
		private ushort volumeSetSize = 1;
		private ushort volumeSequenceNumber = 1;
		private ushort logicalBlockSize = LogicalSectorSize;
		private uint pathTableSize;
		private uint typeLPathTableLocation;
		/// <summary>
		/// Block numbers; the optional locations stay 0, meaning no optional table, in every
		/// descriptor the constructor builds.
		/// </summary>
		private uint optionalTypeLPathTableLocation;
		private uint typeMPathTableLocation;
		private uint optionalTypeMPathTableLocation;
		private Iso9660DirectoryRecord rootDirectoryRecord;
		private string volumeSetIdentifier = string.Empty;
		private string publisherIdentifier = string.Empty;
		private string dataPreparerIdentifier = string.Empty;
		private string applicationIdentifier = string.Empty;
		private string copyrightFileIdentifier = string.Empty;
		private string abstractFileIdentifier = string.Empty;
		private string bibliographicFileIdentifier = string.Empty;
		private DateTime volumeCreationDateTime;
		private DateTime volumeModificationDateTime;
		/// <summary>
		/// MinValue is written as sixteen '0' digits and a zero offset byte.
		/// </summary>
		private DateTime volumeExpirationDateTime = DateTime.MinValue;
		private DateTime volumeEffectiveDateTime = DateTime.MinValue;

		protected Iso9660PrimaryVolumeDescriptor()
		{
		}

		public Iso9660PrimaryVolumeDescriptor(
			string volumeIdentifier,
			uint volumeSpaceSize,
			uint pathTableSize,
			uint typeLPathTableLocation,
			uint typeMPathTableLocation,
			Iso9660DirectoryRecord rootDirectoryRecord,
			DateTime volumeCreationDateTime)
		{
			this.volumeIdentifier = volumeIdentifier;
			this.volumeSpaceSize = volumeSpaceSize;
			this.pathTableSize = pathTableSize;
			this.typeLPathTableLocation = typeLPathTableLocation;
			this.typeMPathTableLocation = typeMPathTableLocation;
			this.rootDirectoryRecord = rootDirectoryRecord;
			this.volumeCreationDateTime = volumeCreationDateTime;
			// The modification date starts equal to the creation date, and no member of this class
			// changes either afterwards.
			this.volumeModificationDateTime = volumeCreationDateTime;
		}

		public string SystemIdentifier { get { return systemIdentifier; } }
		public string VolumeIdentifier { get { return volumeIdentifier; } }
		public uint VolumeSpaceSize { get { return volumeSpaceSize; } }
		public ushort VolumeSetSize { get { return volumeSetSize; } }
		public ushort VolumeSequenceNumber { get { return volumeSequenceNumber; } }
		public ushort LogicalBlockSize { get { return logicalBlockSize; } }
		public uint PathTableSize { get { return pathTableSize; } }
		public uint TypeLPathTableLocation { get { return typeLPathTableLocation; } }
		public uint OptionalTypeLPathTableLocation { get { return optionalTypeLPathTableLocation; } }
		public uint TypeMPathTableLocation { get { return typeMPathTableLocation; } }
		public uint OptionalTypeMPathTableLocation { get { return optionalTypeMPathTableLocation; } }
		public Iso9660DirectoryRecord RootDirectoryRecord { get { return rootDirectoryRecord; } }
		public string VolumeSetIdentifier { get { return volumeSetIdentifier; } }
		public string PublisherIdentifier { get { return publisherIdentifier; } }
		public string DataPreparerIdentifier { get { return dataPreparerIdentifier; } }
		public string ApplicationIdentifier { get { return applicationIdentifier; } }
		public string CopyrightFileIdentifier { get { return copyrightFileIdentifier; } }
		public string AbstractFileIdentifier { get { return abstractFileIdentifier; } }
		public string BibliographicFileIdentifier { get { return bibliographicFileIdentifier; } }
		public DateTime VolumeCreationDateTime { get { return volumeCreationDateTime; } }
		public DateTime VolumeModificationDateTime { get { return volumeModificationDateTime; } }
		public DateTime VolumeExpirationDateTime { get { return volumeExpirationDateTime; } }
		public DateTime VolumeEffectiveDateTime { get { return volumeEffectiveDateTime; } }

		public static Iso9660PrimaryVolumeDescriptor ReadFromBuffer(byte[] buffer, int offset)
		{
			Iso9660PrimaryVolumeDescriptor descriptor = new Iso9660PrimaryVolumeDescriptor();
			descriptor.Read(buffer, offset);
			return descriptor;
		}

		/// <summary>
		/// Reads at fixed offsets without looking at bytes 0 to 7, so the caller picks the sector,
		/// and the buffer must reach at least offset + 881. Both-byte-order fields are read from
		/// their little-endian half; the type M locations exist only in big-endian form.
		/// </summary>
		protected void Read(byte[] buffer, int offset)
		{
			systemIdentifier = ReadText(buffer, offset + 8, 32);
			volumeIdentifier = ReadText(buffer, offset + 40, 32);
			volumeSpaceSize = Iso9660.Read731Integer(buffer, offset + 80);
			volumeSetSize = Iso9660.Read721Integer(buffer, offset + 120);
			volumeSequenceNumber = Iso9660.Read721Integer(buffer, offset + 124);
			logicalBlockSize = Iso9660.Read721Integer(buffer, offset + 128);
			pathTableSize = Iso9660.Read731Integer(buffer, offset + 132);
			typeLPathTableLocation = Iso9660.Read731Integer(buffer, offset + 140);
			optionalTypeLPathTableLocation = Iso9660.Read731Integer(buffer, offset + 144);
			typeMPathTableLocation = Iso9660.Read732Integer(buffer, offset + 148);
			optionalTypeMPathTableLocation = Iso9660.Read732Integer(buffer, offset + 152);
			// Called through a virtual method, so a subclass chooses its record type here, inside
			// Read.
			rootDirectoryRecord = ReadRootDirectoryRecord(buffer, offset + 156);
			volumeSetIdentifier = ReadText(buffer, offset + 190, 128);
			publisherIdentifier = ReadText(buffer, offset + 318, 128);
			dataPreparerIdentifier = ReadText(buffer, offset + 446, 128);
			applicationIdentifier = ReadText(buffer, offset + 574, 128);
			copyrightFileIdentifier = ReadText(buffer, offset + 702, 37);
			abstractFileIdentifier = ReadText(buffer, offset + 739, 37);
			bibliographicFileIdentifier = ReadText(buffer, offset + 776, 37);
			volumeCreationDateTime = ReadDateTime(buffer, offset + 813);
			volumeModificationDateTime = ReadDateTime(buffer, offset + 830);
			volumeExpirationDateTime = ReadDateTime(buffer, offset + 847);
			volumeEffectiveDateTime = ReadDateTime(buffer, offset + 864);
		}

		/// <summary>
		/// Writes the whole descriptor into a zeroed sector buffer.
		/// </summary>
		public virtual void WriteToBuffer(byte[] buffer, int offset)
		{
			// Type byte, standard identifier and version fill bytes 0 to 6; bytes 72 to 79, 88 to
			// 119 and 882 onward stay as the zeroed buffer has them, which leaves 88 to 119 free
			// for the Joliet subclass to fill afterwards.
			buffer[offset] = (byte)DescriptorType.PrimaryVolumeDescriptor;
			Iso9660.WriteString("CD001", 5, buffer, offset + 1);
			buffer[offset + 6] = 1;
			WriteText(systemIdentifier, buffer, offset + 8, 32);
			WriteText(volumeIdentifier, buffer, offset + 40, 32);
			Iso9660.Write731Integer(volumeSpaceSize, buffer, offset + 80);
			Iso9660.Write732Integer(volumeSpaceSize, buffer, offset + 84);
			Iso9660.Write721Integer(volumeSetSize, buffer, offset + 120);
			Iso9660.Write722Integer(volumeSetSize, buffer, offset + 122);
			Iso9660.Write721Integer(volumeSequenceNumber, buffer, offset + 124);
			Iso9660.Write722Integer(volumeSequenceNumber, buffer, offset + 126);
			Iso9660.Write721Integer(logicalBlockSize, buffer, offset + 128);
			Iso9660.Write722Integer(logicalBlockSize, buffer, offset + 130);
			Iso9660.Write731Integer(pathTableSize, buffer, offset + 132);
			Iso9660.Write732Integer(pathTableSize, buffer, offset + 136);
			Iso9660.Write731Integer(typeLPathTableLocation, buffer, offset + 140);
			Iso9660.Write731Integer(optionalTypeLPathTableLocation, buffer, offset + 144);
			Iso9660.Write732Integer(typeMPathTableLocation, buffer, offset + 148);
			Iso9660.Write732Integer(optionalTypeMPathTableLocation, buffer, offset + 152);
			// The root record must be 34 bytes, as the "." identifier gives, so it ends at 189;
			// anything longer is overwritten by the volume set identifier written next at 190.
			rootDirectoryRecord.WriteToBuffer(buffer, offset + 156);
			WriteText(volumeSetIdentifier, buffer, offset + 190, 128);
			WriteText(publisherIdentifier, buffer, offset + 318, 128);
			WriteText(dataPreparerIdentifier, buffer, offset + 446, 128);
			WriteText(applicationIdentifier, buffer, offset + 574, 128);
			WriteText(copyrightFileIdentifier, buffer, offset + 702, 37);
			WriteText(abstractFileIdentifier, buffer, offset + 739, 37);
			WriteText(bibliographicFileIdentifier, buffer, offset + 776, 37);
			WriteDateTime(volumeCreationDateTime, buffer, offset + 813);
			WriteDateTime(volumeModificationDateTime, buffer, offset + 830);
			WriteDateTime(volumeExpirationDateTime, buffer, offset + 847);
			WriteDateTime(volumeEffectiveDateTime, buffer, offset + 864);
			// File structure version.
			buffer[offset + 881] = 1;
		}

		/// <summary>
		/// Trims trailing spaces and NULs so a read identifier equals the value that was
		/// space-padded on write.
		/// </summary>
		protected virtual string ReadText(byte[] buffer, int offset, int length)
		{
			return Iso9660.ReadString(buffer, offset, length, /* trim */ true);
		}

		protected virtual void WriteText(string value, byte[] buffer, int offset, int length)
		{
			Iso9660.WriteString(value, length, buffer, offset);
		}

		protected virtual Iso9660DirectoryRecord ReadRootDirectoryRecord(byte[] buffer, int offset)
		{
			return Iso9660DirectoryRecord.ReadFromBuffer(buffer, offset);
		}

		/// <summary>
		/// 8.4.26.1: sixteen digits "YYYYMMDDHHMMSSCC" and the offset from GMT in 15 minute steps.
		/// All zero digits mean no date, read and written as DateTime.MinValue.
		/// </summary>
		private static DateTime ReadDateTime(byte[] buffer, int offset)
		{
			// The sixteen characters are parsed as year, month, day, hour, minute, second and
			// hundredths; text that fails to parse, such as sixteen '0' digits with their month
			// 00, or blanks, gives MinValue rather than an exception. The parsed time has no kind,
			// so it takes the stored offset and is converted to local time: an offset byte 0xFC is
			// -4 steps, -60 minutes.
			DateTime value;
			if (!DateTime.TryParseExact(
				Iso9660.ReadString(buffer, offset, 16, /* trim */ false),
				"yyyyMMddHHmmssff",
				CultureInfo.InvariantCulture,
				DateTimeStyles.None,
				out value))
			{
				return DateTime.MinValue;
			}
			return new DateTimeOffset(value, TimeSpan.FromMinutes(15 * (sbyte)buffer[offset + 16])).LocalDateTime;
		}

		private static void WriteDateTime(DateTime value, byte[] buffer, int offset)
		{
			// Compared by value only, so a MinValue of any Kind takes this branch.
			if (value == DateTime.MinValue)
			{
				Iso9660.WriteString("0000000000000000", 16, buffer, offset);
				buffer[offset + 16] = 0;
				return;
			}
			// A UTC value is written with offset 0, a local or unspecified one with the machine's
			// zone and its wall time: +05:30 is 330 minutes, stored as 22.
			DateTimeOffset date = new DateTimeOffset(value);
			Iso9660.WriteString(date.ToString("yyyyMMddHHmmssff", CultureInfo.InvariantCulture), 16, buffer, offset);
			buffer[offset + 16] = (byte)(sbyte)(date.Offset.TotalMinutes / 15);
		}
	}
}
