namespace XmlDataProvider {
	/// <summary>
	/// Name and path text helpers of the XPath walk.
	/// </summary>
	internal static class PathComparer {
		/// <summary>True when two names are the same text.</summary>
		public static bool q(string first, string second) {
			return string.Equals(first, second);
		}
		/// <summary>The text from start to its end.</summary>
		public static string P(string value, int start) {
			return value.Substring(start);
		}
		/// <summary>The text from start up to (not including) end.</summary>
		public static string P(string value, int start, int end) {
			return value.Substring(start, end - start);
		}
	}
}
