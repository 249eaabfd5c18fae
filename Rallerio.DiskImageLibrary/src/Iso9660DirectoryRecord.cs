/*
 * Holds one directory record's fields and moves them between objects and the ISO 9660 byte layout.
 * A record is made either by the public constructor, which derives its length from the encoded
 * identifier, or by ReadFromBuffer, which fills a blank instance through Read. Names pass through
 * the virtual EncodeName and DecodeName, so a subclass can change the identifier bytes, and with
 * them the record length, without touching the layout code; "." and ".." bypass both as the single
 * bytes 0 and 1.
 */
namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Text;

	/// <summary>
	/// One record of a directory extent (ISO 9660 9.1), which can be read from or written to a
	/// buffer. The identifiers "." and ".." stand for the bytes 0 and 1 that name a directory
	/// itself and its parent.
	/// </summary>
	public class Iso9660DirectoryRecord
	{
		/// <summary>
		/// Bit 1 of the flags byte at offset 25; the constructor sets no other bit, while Read
		/// keeps all bits as stored.
		/// </summary>
		private const byte DirectoryFlag = 0x02;

		private byte recordLength;
		private byte xaLength;
		private uint extentLocation;
		private uint dataLength;
		private DateTime recordingDateTime;
		private byte flags;
		private ushort volumeSequenceNumber;
		private string identifier;

		protected Iso9660DirectoryRecord()
		{
		}

		public Iso9660DirectoryRecord(
			uint extentLocation,
			uint dataLength,
			DateTime recordingDateTime,
			bool isDirectory,
			string identifier)
		{
			this.extentLocation = extentLocation;
			this.dataLength = dataLength;
			this.recordingDateTime = recordingDateTime;
			this.flags = isDirectory ? DirectoryFlag : (byte)0;
			this.volumeSequenceNumber = 1;
			this.identifier = identifier;
			// EncodeName is virtual, so a subclass's override already runs here, and the length
			// counts encoded bytes, not characters: "A.TXT;1" is 7 bytes, giving 33 + 7 + 0 = 40,
			// while a two-character Joliet name of 4 bytes gives 33 + 4 + 1 = 38.
			int identifierLength = EncodeIdentifier().Length;
			// Records have an even length: an even identifier length is followed by a pad byte.
			this.recordLength = (byte)(33 + identifierLength + (1 - identifierLength % 2));
		}

		public byte RecordLength
		{
			get { return recordLength; }
		}

		public byte ExtendedAttributeRecordLength
		{
			get { return xaLength; }
		}

		public uint ExtentLocation
		{
			get { return extentLocation; }
		}

		public uint DataLength
		{
			get { return dataLength; }
		}

		public DateTime RecordingDateTime
		{
			get { return recordingDateTime; }
		}

		public byte Flags
		{
			get { return flags; }
		}

		public ushort VolumeSequenceNumber
		{
			get { return volumeSequenceNumber; }
		}

		public string Identifier
		{
			get { return identifier; }
		}

		public bool IsDirectory
		{
			get { return (flags & DirectoryFlag) != 0; }
		}

		public static Iso9660DirectoryRecord ReadFromBuffer(byte[] buffer, int offset)
		{
			Iso9660DirectoryRecord record = new Iso9660DirectoryRecord();
			record.Read(buffer, offset);
			return record;
		}

		protected void Read(byte[] buffer, int offset)
		{
			recordLength = buffer[offset];
			// Rejects a zero or too short length byte, a record running past the buffer, and a
			// name longer than the record holds; a length of 34 fits a name of at most 1 byte.
			if ((recordLength < 34) || (offset + recordLength > buffer.Length) ||
				(33 + buffer[offset + 32] > recordLength))
			{
				throw new InvalidDiskImageException("Invalid directory record");
			}

			xaLength = buffer[offset + 1];
			// Only the little-endian halves are read; the big-endian copies at 6, 14 and 30 are
			// ignored.
			extentLocation = Iso9660.Read731Integer(buffer, offset + 2);
			dataLength = Iso9660.Read731Integer(buffer, offset + 10);
			recordingDateTime = ReadDateTime(buffer, offset + 18);
			flags = buffer[offset + 25];
			volumeSequenceNumber = Iso9660.Read721Integer(buffer, offset + 28);
			byte identifierLength = buffer[offset + 32];
			// A one-byte name of 0 or 1 is the self or parent entry; any other one-byte name is
			// decoded normally.
			if ((identifierLength == 1) && (buffer[offset + 33] <= 1))
			{
				identifier = (buffer[offset + 33] == 0) ? "." : "..";
			}
			else
			{
				identifier = DecodeName(buffer, offset + 33, identifierLength);
			}
		}

		/// <summary>
		/// Writes the record into a zeroed buffer and returns its length.
		/// </summary>
		public virtual int WriteToBuffer(byte[] buffer, int offset)
		{
			// Bytes 26 and 27 and the pad byte after an even-length name are never written, which
			// is why the buffer must be zeroed.
			byte[] identifierBytes = EncodeIdentifier();
			buffer[offset] = recordLength;
			buffer[offset + 1] = xaLength;
			Iso9660.Write731Integer(extentLocation, buffer, offset + 2);
			Iso9660.Write732Integer(extentLocation, buffer, offset + 6);
			Iso9660.Write731Integer(dataLength, buffer, offset + 10);
			Iso9660.Write732Integer(dataLength, buffer, offset + 14);
			WriteDateTime(recordingDateTime, buffer, offset + 18);
			buffer[offset + 25] = flags;
			Iso9660.Write721Integer(volumeSequenceNumber, buffer, offset + 28);
			Iso9660.Write722Integer(volumeSequenceNumber, buffer, offset + 30);
			buffer[offset + 32] = (byte)identifierBytes.Length;
			Array.Copy(identifierBytes, 0, buffer, offset + 33, identifierBytes.Length);
			return recordLength;
		}

		private byte[] EncodeIdentifier()
		{
			if (identifier == ".")
			{
				return new byte[] { 0 };
			}
			else if (identifier == "..")
			{
				return new byte[] { 1 };
			}
			return EncodeName(identifier);
		}

		protected virtual byte[] EncodeName(string name)
		{
			return Encoding.ASCII.GetBytes(name);
		}

		protected virtual string DecodeName(byte[] buffer, int offset, int length)
		{
			return Iso9660.ReadString(buffer, offset, length, /* trim */ false);
		}

		/// <summary>
		/// 9.1.5: years since 1900, month, day, hour, minute, second and the offset from GMT in
		/// 15 minute steps. A zero month means no date, read as DateTime.MinValue.
		/// </summary>
		private static DateTime ReadDateTime(byte[] buffer, int offset)
		{
			// Only the month byte is tested; a nonzero month with an out-of-range day or hour
			// makes the DateTimeOffset constructor throw ArgumentOutOfRangeException.
			if (buffer[offset + 1] == 0)
			{
				return DateTime.MinValue;
			}
			// The last byte is a signed count of 15 minute steps: 0xF8 is -8, giving -120 minutes;
			// the result is then converted to the machine's local time.
			return new DateTimeOffset(
				1900 + buffer[offset],
				buffer[offset + 1],
				buffer[offset + 2],
				buffer[offset + 3],
				buffer[offset + 4],
				buffer[offset + 5],
				TimeSpan.FromMinutes(15 * (sbyte)buffer[offset + 6])).LocalDateTime;
		}

		private static void WriteDateTime(DateTime value, byte[] buffer, int offset)
		{
			// A UTC value gets offset 0 and a local or unspecified one the machine's zone, and the
			// clock fields are written in that zone: +02:00 is 120 minutes, stored as 120 / 15 =
			// 8.
			DateTimeOffset date = new DateTimeOffset(value);
			buffer[offset] = (byte)(date.Year - 1900);
			buffer[offset + 1] = (byte)date.Month;
			buffer[offset + 2] = (byte)date.Day;
			buffer[offset + 3] = (byte)date.Hour;
			buffer[offset + 4] = (byte)date.Minute;
			buffer[offset + 5] = (byte)date.Second;
			buffer[offset + 6] = (byte)(sbyte)(date.Offset.TotalMinutes / 15);
		}
	}
}
