/*
 * Swaps the base record's name encoding for the Joliet one: the base constructor and Read reach
 * these overrides through EncodeName and DecodeName, so they decide the identifier bytes and the
 * record length, while "." and ".." still map to bytes 0 and 1.
 */
namespace Rallerio.DiskImageLibrary
{
	using System;

	/// <summary>
	/// A directory record of the Joliet tree, whose identifiers are big endian UCS-2.
	/// </summary>
	public class JolietDirectoryRecord : Iso9660DirectoryRecord
	{
		private JolietDirectoryRecord()
		{
		}

		public JolietDirectoryRecord(
			uint extentLocation,
			uint dataLength,
			DateTime recordingDateTime,
			bool isDirectory,
			string identifier)
			: base(extentLocation, dataLength, recordingDateTime, isDirectory, identifier)
		{
		}

		/// <summary>
		/// Hides the base factory so reading yields a Joliet record, whose name the overridden
		/// DecodeName decodes.
		/// </summary>
		public static new JolietDirectoryRecord ReadFromBuffer(byte[] buffer, int offset)
		{
			JolietDirectoryRecord record = new JolietDirectoryRecord();
			record.Read(buffer, offset);
			return record;
		}

		protected override byte[] EncodeName(string name)
		{
			byte[] bytes = new byte[Joliet.GetStringLength(name)];
			Joliet.WriteString(name, bytes, 0);
			return bytes;
		}

		protected override string DecodeName(byte[] buffer, int offset, int length)
		{
			return Joliet.ReadString(buffer, offset, length, /* trim */ false);
		}
	}
}
