namespace frp230P
{
	internal sealed class PathEntry
	{
		public PathEntry()
		{
			Name = "";
			Owner = "";
			ParentPath = "";
			Id = "";
		}

		/// <summary>
		/// The name doubles as the identifier here.
		/// </summary>
		public PathEntry(string name)
		{
			Name = name;
			Owner = "";
			ParentPath = "";
			Id = name;
		}

		public PathEntry(string owner, string name, string parentPath, string id)
		{
			Name = name;
			Owner = owner;
			ParentPath = parentPath;
			Id = id;
		}

		public string GetFullPath()
		{
			string text;
			// A separator is added only when the parent is non-empty and lacks a trailing slash,
			// e.g. "a/b" + "c" gives "a/b/c", "a/" + "c" gives "a/c", "" + "c" gives "c".
			if (ParentPath.Length > 0 && !ParentPath.EndsWith("/"))
			{
				text = "/" + Name;
			}
			else
			{
				text = Name;
			}
			string text2 = ParentPath + text;
			return text2;
		}

		public bool Matches(string value)
		{
			bool result;
			// The full path is compared only after both identifier and name fail.
			if (!TTa.T(Id, value) && !TTa.T(Name, value))
			{
				result = TTa.T(value, GetFullPath());
			}
			else
			{
				result = true;
			}
			return result;
		}

		public string Name;
		public string Owner;
		public string ParentPath;
		public string Id;
	}
}
