/*
 * Holds a named resource with an id, parent path and alias, and matches a string against the
 * alias, the name or the parent-joined path.
 */
using System;

namespace rjo150g
{
	internal sealed class ResourcePath
	{
		public string Name = "";

		public string Id = "";

		public string Parent = "";

		public string Alias = "";

		public ResourcePath()
		{
			this.Name = "";
			this.Id = "";
			this.Parent = "";
			this.Alias = "";
		}

		public ResourcePath(string name)
		{
			this.Name = name;
			this.Id = "";
			this.Parent = "";
			this.Alias = name;
		}

		public ResourcePath(string id, string name, string parent, string alias)
		{
			this.Name = name;
			this.Id = id;
			this.Parent = parent;
			this.Alias = alias;
		}

		public string GetFullPath()
		{
			string path = this.Name;
			// A separator is added only when Parent is non-empty and lacks a trailing slash: ("a",
			// "b") gives "a/b", ("a/", "b") gives "a/b", and ("", "b") gives "b".
			bool flag = this.Parent.Length > 0 && !this.Parent.EndsWith("/");
			if (flag)
			{
				path = "/" + path;
			}
			path = this.Parent + path;
			return path;
		}

		public bool Matches(string value)
		{
			// The full path goes to Xry.K as the second argument, the reverse of the alias and
			// name tests.
			bool result = Xry.K(this.Alias, value) || Xry.K(this.Name, value) || Xry.K(value, this.GetFullPath());
			return result;
		}
	}
}
