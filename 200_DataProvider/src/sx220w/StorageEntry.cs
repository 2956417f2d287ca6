/*
 * Holds a stored item's name, id, folder and alias, builds its folder-qualified path, and tests a
 * string against alias, name or path.
 */
using System;
using System.CodeDom.Compiler;
using System.Data.Common;

namespace sx220w
{
	internal sealed class StorageEntry
	{
		public string Name;

		public string Id;

		public string Folder;

		public string Alias;

		public StorageEntry()
		{
			this.Name = "";
			this.Id = "";
			this.Folder = "";
			this.Alias = "";
		}

		public StorageEntry(string name)
		{
			this.Name = name;
			this.Id = "";
			this.Folder = "";
			// Alias defaults to the name.
			this.Alias = name;
		}

		public StorageEntry(string id, string name, string folder, string alias)
		{
			this.Name = name;
			this.Id = id;
			this.Folder = folder;
			this.Alias = alias;
		}

		public string GetFullPath()
		{
			string fullPath = this.Name;
			// Folder "docs" or "docs/" with name "a.txt" both give "docs/a.txt"; an empty folder
			// gives "a.txt".
			if (this.Folder.Length > 0 && !this.Folder.EndsWith("/"))
			{
				fullPath = "/" + fullPath;
			}
			fullPath = this.Folder + fullPath;
			string result = fullPath;
			return result;
		}

		public bool Matches(string value)
		{
			// Stops at the first hit; for the path, the value is passed as the first argument
			// instead of the second.
			bool result = CMC.i(this.Alias, value) || CMC.i(this.Name, value) || CMC.i(value, this.GetFullPath());
			return result;
		}
	}
}
