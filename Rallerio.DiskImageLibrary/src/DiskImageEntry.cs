namespace Rallerio.DiskImageLibrary
{
	using System;

	/// <summary>
	/// A file or directory of a DiskImage: its name in the image and its recording date.
	/// </summary>
	public abstract class DiskImageEntry
	{
		private string name;
		private DateTime modifiedDateTime;

		protected DiskImageEntry(string name, DateTime modifiedDateTime)
		{
			this.name = name;
			this.modifiedDateTime = modifiedDateTime;
		}

		public string Name
		{
			get { return name; }
		}

		public DateTime ModifiedDateTime
		{
			get { return modifiedDateTime; }
			set { modifiedDateTime = value; }
		}
	}
}
