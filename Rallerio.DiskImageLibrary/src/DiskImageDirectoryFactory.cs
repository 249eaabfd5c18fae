namespace Rallerio.DiskImageLibrary
{
	using System.IO;

	/// <summary>
	/// Builds DiskImage trees from the file system.
	/// </summary>
	public static class DiskImageDirectoryFactory
	{
		/// <summary>
		/// The tree of a real folder, each directory and file with its last-modified date and
		/// time. A folder that does not exist throws DirectoryNotFoundException.
		/// </summary>
		public static DiskImageDirectory CreateFromRealDirectoryHierarchy(string path)
		{
			DiskImageDirectory directory = new DiskImageDirectory(
				Path.GetFileName(path), Directory.GetLastWriteTime(path));
			foreach (string subdirectory in Directory.GetDirectories(path))
			{
				directory.Add(CreateFromRealDirectoryHierarchy(subdirectory));
			}
			foreach (string file in Directory.GetFiles(path))
			{
				directory.Add(new DiskImageFile(file));
			}
			return directory;
		}
	}
}
