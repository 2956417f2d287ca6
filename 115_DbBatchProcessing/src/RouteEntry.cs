/*
 * Holds a file's path, name, base directory and display alias, and builds a full path or tests a
 * keyword against them.
 */
using System;
namespace DbBatchProcessing {
	internal sealed class RouteEntry {
		/// <summary>
		/// 文件名
		/// </summary>
		public string Path;

		public string Name;

		/// <summary>
		/// 根目录
		/// </summary>
		public string BasePath;

		/// <summary>
		/// 用于显示的文件名
		/// </summary>
		public string Alias;

		/// <summary>
		/// Empty strings rather than null let GetFullPath read BasePath.Length without a null
		/// check.
		/// </summary>
		public RouteEntry() {
			this.Path = "";
			this.Name = "";
			this.BasePath = "";
			this.Alias = "";
		}

		public RouteEntry(string path) {
			this.Path = path;
			this.Name = "";
			this.BasePath = "";
			// The alias falls back to the path itself, so the entry shows its path.
			this.Alias = path;
		}

		public RouteEntry(string name, string path, string basePath, string alias) {
			this.Path = path;
			this.Name = name;
			this.BasePath = basePath;
			this.Alias = alias;
		}

		/// <summary>
		/// 获取路径
		/// </summary>
		/// <returns>根目录加上文件名的路径</returns>
		public string GetFullPath() {
			string result = Path;
			// A slash is added only when BasePath is non-empty and lacks one: "data" with "a.txt"
			// gives "data/a.txt", "data/" gives the same, and an empty BasePath gives "a.txt".
			if (BasePath.Length > 0 && !BasePath.EndsWith("/")) {
				result = "/" + result;
			}
			result = BasePath + result;
			return result;
		}

		/// <summary>
		/// 是否与此关键字匹配
		/// </summary>
		public bool Matches(string keyword) {
			// Stops at the first true check; the last call takes the keyword first and the full
			// path second, the reverse of the other two.
			return YNv.R(this.Alias, keyword) || YNv.R(this.Path, keyword) || YNv.R(keyword, this.GetFullPath());
		}
	}
}
