namespace DataProvider {
	internal static class StringUtil {
		/// <summary>
		/// The normalized (lower-case, culture-independent) form of a name; null stays null.
		/// </summary>
		public static string vS(string name) {
			return name == null ? null : name.ToLowerInvariant();
		}

		/// <summary>
		/// True for a null or empty text.
		/// </summary>
		public static bool vO(string value) {
			return string.IsNullOrEmpty(value);
		}
	}
}
