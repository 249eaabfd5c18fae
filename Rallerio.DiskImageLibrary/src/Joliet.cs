namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Text;

	/// <summary>
	/// <para>
	/// The character set used in a Joliet disk image. Although a standard
	/// UCS-2 encoding, the characters are stored in big endian byte ordering,
	/// which is not supported natively by System.Text.Encoding.Unicode.
	/// Hence the need for this custom class for converting Joliet file
	/// identifiers to and from .Net strings.
	/// </para>
	/// <para>
	/// Note: The text encoding returned by Encoding.Unicode in .Net version
	/// 1.1 is 2 bytes per character and does not surrogate encode characters
	/// > 0xffff, whereas in the .Net 2.0 (and above?) framework the encoding
	/// returned by Encoding.Unicode appears to always create surrogate pairs
	/// for characters > 0xffff. Therefore to avoid the problem of writing
	/// over- or under-sized file identifiers when run under different .Net
	/// frameworks, it is best to always use this class for encoding and
	/// decoding Joliet identifiers, rather than any use of System.Text.Encoding.
	/// These classes always encode 1 .Net character (char) per 2 byte
	/// character, even if the number of bytes in a Unicode character exceeds 2.
	/// </para>
	/// </summary>
	public static class Joliet
	{
		/// <summary>
		/// Decodes a section of a byte array into a string, treating the input
		/// byte array as <b>big endian</b> UCS-2.
		/// </summary>
		/// <param name="buffer">The byte array to decode</param>
		/// <param name="offset">The position in the byte array to start decoding</param>
		/// <param name="length">The number of bytes to decode</param>
		/// <param name="trim">Whether to trim trailing space and zero characters</param>
		/// <returns>The decoded string</returns>
		public static string ReadString(
			byte[] buffer,
			int offset,
			int length,
			bool trim)
		{
			char[] decodedChars = new char[length];
			int nBytesUsed;
			int nCharsUsed;
			bool isCompleted;

			// With flush set to true, a trailing odd byte or broken surrogate is dropped by the
			// empty replacement fallback, so fewer chars than length/2 may result.
			unicodeDecoder.Convert(
				buffer,
				offset,
				length,
				decodedChars,
				0,
				decodedChars.Length,
				true,
				out nBytesUsed,
				out nCharsUsed,
				out isCompleted);

			if (trim)
			{
				// Trailing spaces and NULs are trimmed back one char at a time, but inner ones are
				// kept.
				for (; nCharsUsed > 0; nCharsUsed--)
				{
					if ((decodedChars[nCharsUsed - 1] != 0) &&
						(decodedChars[nCharsUsed - 1] != ' '))
					{
						break;
					}
				}
			}

			return new string(decodedChars, 0, nCharsUsed);
		}

		/// <summary>
		/// Encodes a string into a byte array, as <b>big endian</b> UCS-2.
		/// </summary>
		/// <param name="value">The string to encode</param>
		/// <param name="buffer">The byte array to write the encoded string into</param>
		/// <param name="offset">The position in the byte array to start writing</param>
		/// <returns>The number of encoded bytes written</returns>
		public static int WriteString(string value, byte[] buffer, int offset)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			else if (buffer == null)
			{
				throw new ArgumentNullException("buffer");
			}

			char[] chars = value.ToCharArray();
			int nCharsUsed;
			int nBytesUsed;
			bool isCompleted;
			// The whole of the rest of the buffer is offered, so the caller must size it
			// beforehand, for example with GetStringLength.
			unicodeEncoder.Convert(
				chars,
				0,
				chars.Length,
				buffer,
				offset,
				buffer.Length - offset,
				true,
				out nCharsUsed,
				out nBytesUsed,
				out isCompleted);

			return nBytesUsed;
		}

		public static void WriteString(
			string value,
			int fixedLength,
			byte[] buffer,
			int offset)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			char[] chars = value.ToCharArray();
			int nCharsUsed;
			int nBytesUsed;
			bool isCompleted;
			// The output is limited to fixedLength bytes; if the string does not fit, Convert
			// throws instead of truncating.
			unicodeEncoder.Convert(
				chars,
				0,
				chars.Length,
				buffer,
				offset,
				fixedLength,
				true,
				out nCharsUsed,
				out nBytesUsed,
				out isCompleted);

			// Pad the remaining bytes of the fixed length field with zeros
			Array.Clear(buffer, offset + nBytesUsed, fixedLength - nBytesUsed);
		}

		public static int GetStringLength(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			char[] chars = value.ToCharArray();
			// This gives two bytes per char, so "abc" counts as 6.
			return unicodeEncoder.GetByteCount(chars, 0, chars.Length, true);
		}

		private static Decoder CreateDecoder()
		{
			Decoder decoder =
				(new UnicodeEncoding(/* bigEndian */ true, false)).GetDecoder();
			// Undecodable input is dropped rather than replaced with a visible character.
			decoder.Fallback =
				new DecoderReplacementFallback(String.Empty);
			return decoder;
		}

		private static Encoder CreateEncoder()
		{
			// The byte order mark is turned off so that no preamble is written into fixed fields.
			return (new UnicodeEncoding(/* bigEndian */ true, false)).GetEncoder();
		}

		/// <summary>
		/// These instances are shared and static, and Encoder and Decoder keep state, so concurrent
		/// calls are not coordinated and each call flushes to reset that state.
		/// </summary>
		static readonly Decoder unicodeDecoder = CreateDecoder();
		static readonly Encoder unicodeEncoder = CreateEncoder();
	}
}
