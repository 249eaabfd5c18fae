namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Text;

	/// <summary>
	/// The numerical and character field encodings of ISO 9660 section 7. Offsets are zero-based
	/// and the callers size the buffers.
	/// </summary>
	public static class Iso9660
	{
		/// <summary>
		/// 7.2.1: a 16-bit number, least significant byte first.
		/// </summary>
		public static ushort Read721Integer(byte[] buffer, int offset)
		{
			return (ushort)(buffer[offset] | (buffer[offset + 1] << 8));
		}

		/// <summary>
		/// 7.2.2: a 16-bit number, most significant byte first.
		/// </summary>
		public static ushort Read722Integer(byte[] buffer, int offset)
		{
			return (ushort)((buffer[offset] << 8) | buffer[offset + 1]);
		}

		/// <summary>
		/// 7.3.1: a 32-bit number, least significant byte first.
		/// </summary>
		public static uint Read731Integer(byte[] buffer, int offset)
		{
			return (uint)(buffer[offset] | (buffer[offset + 1] << 8) |
				(buffer[offset + 2] << 16) | (buffer[offset + 3] << 24));
		}

		/// <summary>
		/// 7.3.2: a 32-bit number, most significant byte first.
		/// </summary>
		public static uint Read732Integer(byte[] buffer, int offset)
		{
			return (uint)((buffer[offset] << 24) | (buffer[offset + 1] << 16) |
				(buffer[offset + 2] << 8) | buffer[offset + 3]);
		}

		public static void Write721Integer(ushort value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)value;
			buffer[offset + 1] = (byte)(value >> 8);
		}

		public static void Write722Integer(ushort value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)(value >> 8);
			buffer[offset + 1] = (byte)value;
		}

		public static void Write731Integer(uint value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)value;
			buffer[offset + 1] = (byte)(value >> 8);
			buffer[offset + 2] = (byte)(value >> 16);
			buffer[offset + 3] = (byte)(value >> 24);
		}

		public static void Write732Integer(uint value, byte[] buffer, int offset)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		/// <summary>
		/// Decodes a field of a- or d-characters, one byte per character.
		/// </summary>
		/// <param name="trim">Whether to trim trailing space and zero characters</param>
		public static string ReadString(byte[] buffer, int offset, int length, bool trim)
		{
			string value = Encoding.ASCII.GetString(buffer, offset, length);
			return trim ? value.TrimEnd(' ', '\0') : value;
		}

		/// <summary>
		/// Writes a fixed length field of a- or d-characters, padded with spaces; a longer value
		/// is cut at the field's length.
		/// </summary>
		public static void WriteString(string value, int fixedLength, byte[] buffer, int offset)
		{
			for (int i = 0; i < fixedLength; i++)
			{
				buffer[offset + i] = (i < value.Length) ? (byte)value[i] : (byte)' ';
			}
		}
	}
}
