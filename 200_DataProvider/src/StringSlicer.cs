namespace DataProvider {
	internal static class StringSlicer {
		/// <summary>
		/// The text of the buffer from start up to, not including, end.
		/// </summary>
		public static string j(SqlBuilder text, int start, int end) {
			return text.ToString().Substring(start, end - start);
		}
	}
}
