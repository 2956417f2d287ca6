/*
 * Holds a path's raw, relative and base forms plus a name, joins base and relative into a full
 * path, and checks a value against those forms.
 */
namespace DataProvider {
	internal sealed class UrlPath {

		public string RelativePath;
		public string Name;
		public string BasePath;
		public string RawPath;

		public UrlPath() {
			RelativePath = "";
			Name = "";
			BasePath = "";
			RawPath = "";
		}

		public UrlPath(string path) {
			RelativePath = path;
			Name = "";
			BasePath = "";
			RawPath = path;
		}

		public UrlPath(string name, string relativePath, string basePath, string rawPath) {
			RelativePath = relativePath;
			Name = name;
			BasePath = basePath;
			RawPath = rawPath;
		}

		public string GetFullPath() {
			string path = this.RelativePath;
			string result;
			// A slash goes between the parts only when BasePath is non-empty and lacks a trailing
			// one: base "api" with "items" gives "api/items", and an empty base gives "items".
			bool noSeparatorNeeded = this.BasePath.Length <= 0 || this.BasePath.EndsWith("/");
			if (!noSeparatorNeeded) {
				path = "/" + path;
			}
			path = this.BasePath + path;
			result = path;
			return result;
		}

		public bool Matches(string value) {
			// The third check passes the value first, reversing the argument order of the first
			// two.
			bool matched = StringHelper.W(this.RawPath, value) || StringHelper.W(this.RelativePath, value) || StringHelper.W(value, this.GetFullPath());
			return matched;
		}
	}
}
