/*
 * Holds a path entry's name, source, directory and alias, joins directory and name into a full
 * path, and checks a given value against the alias, the name and that full path.
 */
using System;
using System.Text;

namespace fpp240k
{
	internal sealed class PathEntry
	{
		public string Name;

		public string Source;

		public string Directory;

		public string Alias;

		public PathEntry()
		{
			Name = "";
			Source = "";
			Directory = "";
			Alias = "";
		}

		public PathEntry(string name)
		{
			Name = name;
			Source = "";
			Directory = "";
			Alias = name;
		}

		public PathEntry(string source, string name, string directory, string alias)
		{
			Name = name;
			Source = source;
			Directory = directory;
			Alias = alias;
		}

		public string GetFullPath()
		{
			// Directory "a" with Name "b" gives "a/b", "a/" gives "a/b", and an empty Directory
			// gives just "b".
			StringBuilder stringBuilder = new StringBuilder(Name);
			if (Directory.Length > 0 && !Directory.EndsWith("/"))
			{
				stringBuilder.Insert(0, "/");
			}
			stringBuilder.Insert(0, Directory);
			return stringBuilder.ToString();
		}

		public bool Matches(string value)
		{
			// The full path is passed as the second argument here, unlike the first two checks.
			return Npe.O(Alias, value) || Npe.O(Name, value) || Npe.O(value, GetFullPath());
		}
	}
}
