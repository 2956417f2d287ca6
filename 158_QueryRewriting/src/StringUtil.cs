using System;

namespace QueryRewriting {
	/// <summary>
	/// Name helpers: Gn gives the lower-case form names are stored and looked up under, GQ the
	/// upper-case form.
	/// </summary>
	internal static class StringUtil {
		public static string Gn(string name) {
			return name.ToLowerInvariant();
		}

		public static string GQ(string name) {
			return name.ToUpperInvariant();
		}
	}
}
