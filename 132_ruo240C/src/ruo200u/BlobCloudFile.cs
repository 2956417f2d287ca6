/*
 * Stores a blob's name, container, directory and cache key, and builds a directory-and-name path
 * used in matching.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace ruo200u {
	internal sealed class BlobCloudFile {
		public String Name;
		public String Container;
		public String Directory;
		public String CacheKey; // for cache

		public BlobCloudFile() {
			this.Name = "";
			this.Container = "";
			this.Directory = "";
			this.CacheKey = "";
		}

		public BlobCloudFile(String p_url) {
			this.Name = p_url;
			this.Container = "";
			this.Directory = "";
			this.CacheKey = p_url;
		}
		public BlobCloudFile(String container, String name, String directory, String cache) {
			this.Name = name;
			this.Container = container;
			this.Directory = directory;
			this.CacheKey = cache;
		}

		/// <summary>
		/// Adds a slash only when Directory is non-empty without a trailing one: "docs"+"a.txt" and
		/// "docs/"+"a.txt" both give "docs/a.txt"; empty gives "a.txt".
		/// </summary>
		public String GetFullPath() {
			String nm = this.Name;
			if (this.Directory.Length > 0 && !this.Directory.EndsWith("/"))
			nm = "/" + nm;
			nm = this.Directory + nm;
			return nm;
		}

		public bool Matches(String pm) {
			// The full-path check passes pm as FCQ.L's first argument, unlike the other two
			// checks.
			return (FCQ.L(this.CacheKey, pm) || FCQ.L(this.Name, pm) || FCQ.L(pm, this.GetFullPath()));
		}
	}
}
