/*
 * Holds a path entry's name, category, prefix and alias, builds a full name from prefix and name,
 * and checks a value against alias, name and full name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace rvp220Y
{
	internal sealed class PathEntry
	{
		public string Name;
		public string Category;
		public string Prefix;
		public string Alias;

		public PathEntry()
		{
			this.Name = "";
			this.Category = "";
			this.Prefix = "";
			this.Alias = "";
		}

		/// <summary>
		/// The alias starts out equal to the name.
		/// </summary>
		public PathEntry(string name)
		{
			this.Name = name;
			this.Category = "";
			this.Prefix = "";
			this.Alias = name;
		}

		public PathEntry(string category, string name, string prefix, string alias)
		{
			this.Name = name;
			this.Category = category;
			this.Prefix = prefix;
			this.Alias = alias;
		}

		public string GetFullName()
		{
			string fullName = this.Name;
			string result;
			// A slash is added only between a non-empty prefix and the name: prefix "a" with name
			// "b" gives "a/b", "a/" gives "a/b", and "" gives "b".
			bool flag = this.Prefix.Length > 0 && !this.Prefix.EndsWith("/");
			if (flag)
			{
				fullName = "/" + fullName;
			}
			fullName = this.Prefix + fullName;
			result = fullName;
			return result;
		}

		public bool Matches(string value)
		{
			// The checks stop at the first true result, and the third call passes the value first.
			bool result = VSG.H(this.Alias, value) || VSG.H(this.Name, value) || VSG.H(value, this.GetFullName());
			return result;
		}
	}
}
