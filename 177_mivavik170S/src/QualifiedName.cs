/*
 * Holds a name with prefix, base path and URI, joins base path and name into one path, and checks
 * a string against the URI, the name and that path via AEl.K.
 */
using System;

namespace mivavik170S
{
	internal sealed class QualifiedName
	{
		public string Name = "";
		public string Prefix = "";
		public string BasePath = "";
		public string Uri = "";

		public QualifiedName()
		{
			this.Name = "";
			this.Prefix = "";
			this.BasePath = "";
			this.Uri = "";
		}

		/// <summary>
		/// The URI is set to the name as well, so Matches checks the same text twice.
		/// </summary>
		public QualifiedName(string name)
		{
			this.Name = name;
			this.Prefix = "";
			this.BasePath = "";
			this.Uri = name;
		}

		public QualifiedName(string prefix, string name, string basePath, string uri)
		{
			this.Name = name;
			this.Prefix = prefix;
			this.BasePath = basePath;
			this.Uri = uri;
		}

		public string GetFullPath()
		{
			string path = this.Name;
			string result;

			// A slash goes in only when one is needed: base "a" with name "b" gives "a/b", base
			// "a/" gives "a/b", and an empty base gives "b".
			if (this.BasePath.Length > 0 && !this.BasePath.EndsWith("/"))
			{
				path = "/" + path;
			}

			path = this.BasePath + path;

			result = path;

			return result;
		}

		public bool Matches(string value)
		{
			// full match on uri, name, or base path + name
			bool matches = (AEl.K(this.Uri, value) || AEl.K(this.Name, value) || AEl.K(value, this.GetFullPath()));

			return matches;
		}
	}
}
