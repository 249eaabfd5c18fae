namespace Rallerio.DiskImageLibrary
{
	using System;

	/// <summary>
	/// Thrown where the bytes read are not those of an ISO 9660 disk image, or end too soon.
	/// </summary>
	[Serializable]
	public class InvalidDiskImageException : Exception
	{
		public InvalidDiskImageException(string message)
			: base(message)
		{
		}
	}
}
