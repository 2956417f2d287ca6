using System;
using System.IO;

namespace XmlDataProvider {
	/// <summary>
	/// Text helpers of the operations.
	/// </summary>
	internal static class StringHelper {
		/// <summary>True for null or empty text.</summary>
		public static bool LJ(string value) {
			return string.IsNullOrEmpty(value);
		}
		/// <summary>The value, or the fallback when the value is null or empty.</summary>
		public static string bt(string value, string fallback) {
			return LJ(value) ? fallback : value;
		}
		/// <summary>"true"/"false" (any case) and "1"/"0"; anything else gives the fallback.</summary>
		public static bool bF(string value, bool fallback) {
			if (LJ(value)) {
				return fallback;
			}
			string text = value.Trim();
			if (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1") {
				return true;
			}
			if (text.Equals("false", StringComparison.OrdinalIgnoreCase) || text == "0") {
				return false;
			}
			return fallback;
		}
		/// <summary>Compares two texts ignoring case.</summary>
		public static bool bo(string first, string second) {
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}
		/// <summary>
		/// The entries whose name matches a pattern ending in '*' (such as "map:*"), named by the
		/// part the '*' stands for.
		/// </summary>
		public static SeenSet ad(SeenSet values, string pattern) {
			string prefix = pattern.EndsWith("*") ? pattern.Substring(0, pattern.Length - 1) : pattern;
			SeenSet found = new SeenSet();
			KeyEnumerator keys = values.S();
			while (keys.Zp()) {
				string name = (string)keys.ZQ();
				if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.Length > prefix.Length) {
					found.G(name.Substring(prefix.Length), values.H(name));
				}
			}
			return found;
		}
		/// <summary>The message of an exception.</summary>
		public static string VV(Exception ex) {
			return ex.Message;
		}
		/// <summary>Opens the file at uri for writing; overwrite false appends to it.</summary>
		public static Stream w(IExecutionContext context, string uri, bool overwrite) {
			return new FileStream(uri, overwrite ? FileMode.Create : FileMode.Append, FileAccess.Write);
		}
		/// <summary>Splits text at a separator, leaving out empty parts when asked.</summary>
		public static string[] lO(string value, bool removeEmpty, char separator) {
			return value.Split(new char[] { separator }, removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}
		/// <summary>"true" or "false".</summary>
		public static string Ln(bool value) {
			return value ? "true" : "false";
		}
	}
}
