namespace Rallerio.DiskImageLibrary
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// A directory of a DiskImage and its children, in the order they were added. Names are
	/// compared as written, case included.
	/// </summary>
	public class DiskImageDirectory : DiskImageEntry
	{
		private List<DiskImageEntry> children = new List<DiskImageEntry>();

		public DiskImageDirectory(string name, DateTime modifiedDateTime)
			: base(name, modifiedDateTime)
		{
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public DiskImageEntry this[int index]
		{
			get { return children[index]; }
		}

		public void Add(DiskImageEntry child)
		{
			children.Add(child);
		}

		public bool HasChild(string name)
		{
			return GetChild(name) != null;
		}

		/// <summary>
		/// Returns null where no child has the name.
		/// </summary>
		public DiskImageEntry GetChild(string name)
		{
			foreach (DiskImageEntry child in children)
			{
				if (string.Equals(child.Name, name, StringComparison.Ordinal))
				{
					return child;
				}
			}
			return null;
		}
	}
}
