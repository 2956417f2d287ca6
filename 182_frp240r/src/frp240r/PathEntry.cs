/*
 * Stores a path entry's name, label, parent path and alias, joins parent and name into a full
 * path, and tests a string against alias, name or full path.
 */
namespace frp240r
{
	internal sealed class PathEntry
	{
		public string Name;
		public string Label;
		public string ParentPath;
		public string Alias;

		public PathEntry()
		{
			this.Name = "";
			this.Label = "";
			this.ParentPath = "";
			this.Alias = "";
		}

		public PathEntry(string name)
		{
			this.Name = name;
			this.Label = "";
			this.ParentPath = "";
			this.Alias = name;
		}

		public PathEntry(string label, string name, string parentPath, string alias)
		{
			this.Name = name;
			this.Label = label;
			this.ParentPath = parentPath;
			this.Alias = alias;
		}

		public string GetFullPath()
		{
			string str = this.Name;
			// A slash is added only when the parent is non-empty and lacks one: "a"+"b" gives
			// "a/b", "a/"+"b" gives "a/b", ""+"b" gives "b".
			if (this.ParentPath.Length > 0 && !this.ParentPath.EndsWith("/"))
				str = "/" + str;
			return this.ParentPath + str;
		}

		public bool Matches(string value)
		{
			return OKV.B(this.Alias, value) || OKV.B(this.Name, value) || OKV.B(value, this.GetFullPath());
		}
	}
}
