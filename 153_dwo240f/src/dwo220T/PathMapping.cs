/*
 * Holds a relative path with an optional base path, alias and label, and joins base and relative
 * path into one full path. Matches tests a value against the alias, the relative path and that
 * joined path.
 */
using System;

namespace dwo220T
{
	internal sealed class PathMapping
	{
		public PathMapping()
		{
			this.RelativePath = "";
			this.Label = "";
			this.BasePath = "";
			this.Alias = "";
		}

		public PathMapping(string relativePath)
		{
			this.RelativePath = relativePath;
			this.Label = "";
			this.BasePath = "";
			// The alias defaults to the relative path.
			this.Alias = relativePath;
		}

		public PathMapping(string label, string relativePath, string basePath, string alias)
		{
			this.RelativePath = relativePath;
			this.Label = label;
			this.BasePath = basePath;
			this.Alias = alias;
		}

		public string GetFullPath()
		{
			string text = this.RelativePath;
			// A slash is added only for a non-empty base lacking one: base "a" with "b" gives
			// "a/b", base "a/" gives "a/b", and an empty base gives "b".
			bool flag = this.BasePath.Length > 0 && !this.BasePath.EndsWith("/");
			if (flag)
			{
				text = "/" + text;
			}
			text = this.BasePath + text;
			string result = text;
			return result;
		}

		public bool Matches(string value)
		{
			// The third check passes value first, unlike the other two.
			return PkH.W(this.Alias, value) || PkH.W(this.RelativePath, value) || PkH.W(value, this.GetFullPath());
		}

		public string RelativePath;

		public string Label;

		public string BasePath;

		public string Alias;
	}
}
