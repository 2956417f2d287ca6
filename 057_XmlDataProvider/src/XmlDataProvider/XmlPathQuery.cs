namespace XmlDataProvider {
	/// <summary>
	/// XPath queries over a parsed document, made of its own steps (JN, Jt, vm). Each leaves the
	/// document on the element it was on, except a, which moves to the path it finds.
	/// </summary>
	internal static class XmlPathQuery {
		/// <summary>Moves to xpath when it matches an element.</summary>
		public static bool a(IXmlDocument document, string xpath) {
			if (!document.JN(xpath)) {
				return false;
			}
			document.Jt(xpath);
			return true;
		}

		/// <summary>
		/// The text of the element at xpath, or the value of the attribute named by a last "@name"
		/// step; null when there is none.
		/// </summary>
		public static string j(IXmlDocument document, string xpath) {
			string elementPath = xpath;
			string attribute = null;
			int slash = xpath.LastIndexOf('/');
			if (xpath.Substring(slash + 1).StartsWith("@")) {
				attribute = xpath.Substring(slash + 2);
				elementPath = (slash < 0) ? "." : (slash == 0) ? "/" : xpath.Substring(0, slash);
			}
			if (!document.JN(elementPath)) {
				return null;
			}
			string saved = document.vm();
			document.Jt(elementPath);
			try {
				return (attribute == null) ? document.GetText() : document.LookupMapping(attribute);
			} finally {
				document.Jt(saved);
			}
		}

		/// <summary>
		/// The paths of the elements xpath matches, each ending in its position, as "/a/b[1]",
		/// "/a/b[2]". With recurse, elements of the same name nested in those follow each of them.
		/// </summary>
		public static ObservableList<string> c(IXmlDocument document, string xpath, bool recurse) {
			ObservableList<string> paths = new ObservableList<string>();
			string path = xpath.TrimEnd('/');
			if (path.Length == 0) {
				return paths;
			}
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (path.EndsWith("]")) {
				if (document.JN(path)) {
					Add(document, paths, path, name, recurse);
				}
				return paths;
			}
			for (int index = 1; document.JN(path + "[" + index + "]"); index++) {
				Add(document, paths, path + "[" + index + "]", name, recurse);
			}
			return paths;
		}

		private static void Add(IXmlDocument document, ObservableList<string> paths, string path, string name, bool recurse) {
			paths.Add(path);
			int open = name.IndexOf('[');
			string plainName = (open < 0) ? name : name.Substring(0, open);
			if (recurse && plainName.Length > 0) {
				paths.T(c(document, path + "/" + plainName, true));
			}
		}
	}
}
