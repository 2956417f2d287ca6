/*
 * Holds a resource's name, catalog, base path and alias, and checks whether a given string refers
 * to that resource by alias, name or base-path-joined name.
 */
using System;
using System.Data.Common;

namespace dwo230R {
	internal sealed class ResourceEntry {
		
		public string Name;
		public string Catalog;
		public string BasePath;
		public string Alias;

		public ResourceEntry(){
			this.Name = "";
			this.Catalog = "";
			this.BasePath = "";
			this.Alias = "";
		}

		/// <summary>
		/// Alias is set to the same value as Name.
		/// </summary>
		public ResourceEntry(string target) {
			this.Name = target;
			this.Catalog = "";
			this.BasePath = "";
			this.Alias = target;
		}

		public ResourceEntry(string catalog, string name, string basePath, string alias) {
			this.Name = name;
			this.Catalog = catalog;
			this.BasePath = basePath;
			this.Alias = alias;
		}
		
		/// <summary>
		/// Adds "/" only when BasePath is non-empty and lacks one, e.g. "res" or "res/" with
		/// "a.png" both give "res/a.png".
		/// </summary>
		public string GetFullPath(){
			string s = this.Name;
			string s2 ;
			bool flag = this.BasePath.Length <= 0 || this.BasePath.EndsWith("/");
			if (!flag){
				s = "/" + s;
			}
			s = this.BasePath + s;
			s2 = s;
			return s2;
		}

		public bool Matches(string b){
			// Checks stop at the first true result; the full path goes to jNR.J as its second
			// argument.
			bool flag = jNR.J(this.Alias, b) || jNR.J(this.Name, b) || jNR.J(b, this.GetFullPath());
			bool result = flag;
			return result;
		}
	}

}
