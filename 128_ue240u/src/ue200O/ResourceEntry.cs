/*
 * Stores a named entry with a parent path and alias, joins parent and name into a full path, and
 * checks a given name against alias, name and full path through Aev.E.
 */
using System;

namespace ue200O {
	internal sealed class ResourceEntry {
		public string Name;

		public string Label;

		public string ParentPath;

		public string Alias;

		public ResourceEntry() {
			this.Name = "";
			this.Label = "";
			this.ParentPath = "";
			this.Alias = "";
		}

		/// <summary>
		/// Alias defaults to the name here.
		/// </summary>
		public ResourceEntry(string name) {
			this.Name = name;
			this.Label = "";
			this.ParentPath = "";
			this.Alias = name;
		}

		public ResourceEntry(string label, string name, string parentPath, string alias) {
			this.Name = name;
			this.Label = label;
			this.ParentPath = parentPath;
			this.Alias = alias;
		}

		public string GetFullPath() {
			string path = this.Name;
			string result;
			// A slash goes in only after a non-empty parent that lacks one: "a" and "b" give
			// "a/b", "a/" gives "a/b", and "" gives "b".
			bool noSeparator = this.ParentPath.Length <= 0 || this.ParentPath.EndsWith("/");
			if (!noSeparator) {
				path = "/" + path;
			}
			path = this.ParentPath + path;
			result = path;
			return result;
		}

		public bool Matches(string name) {
			bool result = Aev.E(this.Alias, name) || Aev.E(this.Name, name) || Aev.E(name, this.GetFullPath());
			return result;
		}
	}
}
