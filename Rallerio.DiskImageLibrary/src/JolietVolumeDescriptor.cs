namespace Rallerio.DiskImageLibrary
{
	using System;

	/// <summary>
	/// A supplementary volume descriptor with a Joliet escape sequence. It has the primary
	/// descriptor's layout, with identifiers in big endian UCS-2 and a Joliet root directory.
	/// </summary>
	public class JolietVolumeDescriptor : Iso9660PrimaryVolumeDescriptor
	{
		private const int EscapeSequencesOffset = 88;
		private const int EscapeSequencesLength = 32;

		/// <summary>
		/// "%/E", UCS-2 level 3, the one written.
		/// </summary>
		private static readonly byte[] Level3EscapeSequence = { 0x25, 0x2F, 0x45 };

		private byte[] escapeSequences = Level3EscapeSequence;

		private JolietVolumeDescriptor()
		{
		}

		public JolietVolumeDescriptor(
			string volumeIdentifier,
			uint volumeSpaceSize,
			uint pathTableSize,
			uint typeLPathTableLocation,
			uint typeMPathTableLocation,
			JolietDirectoryRecord rootDirectoryRecord,
			DateTime volumeCreationDateTime)
			: base(volumeIdentifier, volumeSpaceSize, pathTableSize, typeLPathTableLocation,
				typeMPathTableLocation, rootDirectoryRecord, volumeCreationDateTime)
		{
		}

		public byte[] EscapeSequences
		{
			get { return escapeSequences; }
		}

		public JolietDirectoryRecord JolietRootDirectoryRecord
		{
			get { return (JolietDirectoryRecord)RootDirectoryRecord; }
		}

		/// <summary>
		/// Whether the sector at offset is a supplementary volume descriptor whose escape
		/// sequences name one of the three UCS-2 levels of Joliet: "%/@", "%/C" or "%/E".
		/// </summary>
		public static bool StartingAt(byte[] buffer, int offset)
		{
			byte level = buffer[offset + EscapeSequencesOffset + 2];
			return (buffer[offset] == (byte)DescriptorType.SupplementaryVolumeDescriptor) &&
				(buffer[offset + EscapeSequencesOffset] == 0x25) &&
				(buffer[offset + EscapeSequencesOffset + 1] == 0x2F) &&
				((level == 0x40) || (level == 0x43) || (level == 0x45));
		}

		public static new JolietVolumeDescriptor ReadFromBuffer(byte[] buffer, int offset)
		{
			JolietVolumeDescriptor descriptor = new JolietVolumeDescriptor();
			descriptor.Read(buffer, offset);
			int length = EscapeSequencesLength;
			while ((length > 0) && (buffer[offset + EscapeSequencesOffset + length - 1] == 0))
			{
				length--;
			}
			descriptor.escapeSequences = new byte[length];
			Array.Copy(buffer, offset + EscapeSequencesOffset, descriptor.escapeSequences, 0, length);
			return descriptor;
		}

		public override void WriteToBuffer(byte[] buffer, int offset)
		{
			base.WriteToBuffer(buffer, offset);
			buffer[offset] = (byte)DescriptorType.SupplementaryVolumeDescriptor;
			Array.Copy(escapeSequences, 0, buffer, offset + EscapeSequencesOffset, escapeSequences.Length);
		}

		protected override string ReadText(byte[] buffer, int offset, int length)
		{
			return Joliet.ReadString(buffer, offset, length, /* trim */ true);
		}

		/// <summary>
		/// Pads with UCS-2 spaces; an odd field length leaves its last byte zero.
		/// </summary>
		protected override void WriteText(string value, byte[] buffer, int offset, int length)
		{
			Joliet.WriteString(value.PadRight(length / 2), length, buffer, offset);
		}

		protected override Iso9660DirectoryRecord ReadRootDirectoryRecord(byte[] buffer, int offset)
		{
			return JolietDirectoryRecord.ReadFromBuffer(buffer, offset);
		}
	}
}
