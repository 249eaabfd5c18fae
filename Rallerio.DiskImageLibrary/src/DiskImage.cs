namespace Rallerio.DiskImageLibrary
{
	using System;

	/// <summary>
	/// The tree and volume data of an image to be written. A new image has an empty root, the
	/// current time and the default label.
	/// </summary>
	public class DiskImage
	{
		public const string DefaultVolumeIdentifier = "CDROM";

		private DiskImageDirectory root = new DiskImageDirectory(string.Empty, DateTime.Now);
		private string volumeIdentifier = DefaultVolumeIdentifier;
		private DateTime volumeCreationDateTime = DateTime.Now;

		public DiskImageDirectory Root
		{
			get { return root; }
			set { root = value; }
		}

		public string VolumeIdentifier
		{
			get { return volumeIdentifier; }
			set { volumeIdentifier = value; }
		}

		public DateTime VolumeCreationDateTime
		{
			get { return volumeCreationDateTime; }
			set { volumeCreationDateTime = value; }
		}
	}
}
