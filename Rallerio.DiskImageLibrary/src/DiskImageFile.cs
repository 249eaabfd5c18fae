namespace Rallerio.DiskImageLibrary
{
	using System.IO;

	/// <summary>
	/// A file of a DiskImage, named and dated after its source file; the data is read from the
	/// source path only when the image is written.
	/// </summary>
	public class DiskImageFile : DiskImageEntry
	{
		private string sourcePath;

		public DiskImageFile(string sourcePath)
			: base(Path.GetFileName(sourcePath), File.GetLastWriteTime(sourcePath))
		{
			this.sourcePath = sourcePath;
		}

		public string SourcePath
		{
			get { return sourcePath; }
		}
	}
}
