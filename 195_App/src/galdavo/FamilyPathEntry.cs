/*
 * Holds one node of a table family's path tree: its alias, its path, its parent's path, and
 * whether it is an array.
 */
using ck230g;

namespace galdavo
{
	internal class FamilyPathEntry
	{
		public string Alias;
		public string Path;
		public string ParentPath;
		public bool IsArray;

		public FamilyPathEntry(string alias, string path, string parentPath, bool isArray)
		{
			Alias = alias;
			Path = path;
			this.ParentPath = parentPath;
			this.IsArray = isArray;
		}
	}
}
