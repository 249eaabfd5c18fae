/*
 * Converts ISO 9660 path table records between byte buffers and immutable entries. ReadFromBuffer
 * decodes one record and WriteToBuffer encodes one, each picking little- or big-endian integer
 * helpers from the littleEndian flag. The GetRecordLength overloads size a record, from its length
 * byte or from an identifier, so callers can step between records; each record is an 8-byte header
 * plus the identifier padded to even length.
 */
namespace Rallerio.DiskImageLibrary
{
	using System;

	public class Iso9660PathTableEntry
	{
		private byte xaLength;
		private uint extentLocation;
		private ushort parentDirectoryNumber;
		private string directoryIdentifier;

		public Iso9660PathTableEntry(
			byte xaLength,
			uint extentLocation,
			ushort parentDirectoryNumber,
			string directoryIdentifier)
		{
			this.xaLength = xaLength;
			this.extentLocation = extentLocation;
			this.parentDirectoryNumber = parentDirectoryNumber;
			this.directoryIdentifier = directoryIdentifier;
		}

		public byte ExtendedAttributeRecordLength
		{
			get { return xaLength; }
		}

		public uint ExtentLocation
		{
			get { return extentLocation; }
		}

		public ushort ParentDirectoryNumber
		{
			get { return parentDirectoryNumber; }
		}

		public string DirectoryIdentifier
		{
			get { return directoryIdentifier; }
		}

		public static int GetRecordLength(byte[] buffer, int offset)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			else if ((offset < 0) || (offset >= Int32.MaxValue - 2048))
			{
				throw new ArgumentOutOfRangeException("offset");
			}

			// Only the identifier length byte at the record start is read; length 5 gives 8 + 5 +
			// 1 = 14 bytes and length 4 gives 12.
			byte directoryIdentifierLength = buffer[offset + 1 - 1];
			return 8 + directoryIdentifierLength + (directoryIdentifierLength % 2);
		}

		public static Iso9660PathTableEntry ReadFromBuffer(
			byte[] buffer,
			int offset,
			bool littleEndian)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			else if ((offset < 0) || (offset >= Int32.MaxValue - 2048))
			{
				throw new ArgumentOutOfRangeException("offset");
			}

			// Layout: byte 0 identifier length, byte 1 extended attribute length, bytes 2-5 extent
			// location, bytes 6-7 parent directory number, identifier from byte 8.
			byte directoryIdentifierLength = buffer[offset + 1 - 1];
			// A zero length would leave a bare header with no identifier, so it is reported as a
			// malformed image.
			if (directoryIdentifierLength == 0)
			{
				throw new InvalidDiskImageException(
					"Path table entry: Zero identifier length");
			}

			byte xaLength = buffer[offset + 2 - 1];
			uint extentLocation;
			if (littleEndian)
			{
				extentLocation = Iso9660.Read731Integer(buffer, offset + 3 - 1);
			}
			else
			{
				extentLocation = Iso9660.Read732Integer(buffer, offset + 3 - 1);
			}

			ushort parentDirectoryNumber;
			if (littleEndian)
			{
				parentDirectoryNumber = Iso9660.Read721Integer(buffer, offset + 7 - 1);
			}
			else
			{
				parentDirectoryNumber = Iso9660.Read722Integer(buffer, offset + 7 - 1);
			}

			// Requires the identifier bytes to end inside the buffer before reading them; the
			// trailing pad byte need not be present.
			if (offset + 9 - 1 + directoryIdentifierLength > buffer.Length)
			{
				throw new InvalidDiskImageException("Invalid path table entry");
			}

			string directoryIdentifier;
			// A one-byte identifier holding zero becomes "." rather than a string containing a
			// zero character.
			if ((directoryIdentifierLength == 1) && (buffer[offset + 9 - 1] == 0))
			{
				directoryIdentifier = ".";
			}
			else
			{
				directoryIdentifier = Iso9660.ReadString(
					buffer,
					offset + 9 - 1,
					directoryIdentifierLength,
					/* trim */ false);
			}

			return new Iso9660PathTableEntry(
				xaLength,
				extentLocation,
				parentDirectoryNumber,
				directoryIdentifier);
		}

		public virtual int WriteToBuffer(byte[] buffer, int offset, bool littleEndian)
		{
			if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}
			else if ((offset < 0) || (offset >= Int32.MaxValue - 2048))
			{
				throw new ArgumentOutOfRangeException("offset");
			}

			// The length byte comes from the char count, and each char is stored as one byte
			// below, so the written record size matches GetRecordLength(string).
			buffer[offset + 1 - 1] = (byte)directoryIdentifier.Length;
			buffer[offset + 2 - 1] = xaLength;
			if (littleEndian)
			{
				Iso9660.Write731Integer(extentLocation, buffer, offset + 3 - 1);
			}
			else
			{
				Iso9660.Write732Integer(extentLocation, buffer, offset + 3 - 1);
			}

			if (littleEndian)
			{
				Iso9660.Write721Integer(parentDirectoryNumber, buffer, offset + 7 - 1);
			}
			else
			{
				Iso9660.Write722Integer(parentDirectoryNumber, buffer, offset + 7 - 1);
			}

			for (int i = 0; i < directoryIdentifier.Length; i++)
			{
				buffer[offset + 9 - 1 + i] = (byte)directoryIdentifier[i];
			}

			// An odd-length identifier gets one zero pad byte; "ABC" fills bytes 8-10, puts zero
			// at 11 and returns 12.
			if (directoryIdentifier.Length % 2 == 1)
			{
				buffer[offset + 9 + directoryIdentifier.Length - 1] = 0;
			}

			return 8 + directoryIdentifier.Length + (directoryIdentifier.Length % 2);
		}

		public static int GetRecordLength(string directoryIdentifier)
		{
			if (directoryIdentifier == null)
			{
				throw new ArgumentNullException("directoryIdentifier");
			}

			return 8 + directoryIdentifier.Length + (directoryIdentifier.Length % 2);
		}
	}
}
