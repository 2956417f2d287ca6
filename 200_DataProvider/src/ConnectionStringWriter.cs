/*
 * Builds a connection string by appending key=value pairs separated by semicolons, quoting values
 * when they need it.
 */
using System.Text.RegularExpressions;

namespace DataProvider {

	internal class ConnectionStringWriter {
		/// <summary>
		/// Matches values with no quotes, equals signs, semicolons, whitespace or control
		/// characters, which can be written unquoted.
		/// </summary>
		private static Regex PlainValue = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);

		private SqlBuilder builder = new SqlBuilder();

		public void AppendPair(string key, string value) {
			AppendPair(builder, key, value);
		}

		public string BuildString() {
			return builder.ToString();
		}

		private static void AppendPair(SqlBuilder builder, string key, string value) {
			if (key == null) {
				return;
			}
			if (builder.I() > 0 && builder.A(builder.I() - 1) != ';') {
				builder.NM(";");
			}
			// Equals signs inside a key are doubled, and a null value leaves just "key=".
			builder.NM(key.Replace("=", "=="));
			builder.NM("=");
			if (value == null) {
				return;
			}
			// Examples: "abc" stays abc, and an empty value becomes ''. The value say "hi" becomes
			// 'say "hi"', and a b becomes "a b", with any double quotes in it doubled.
			if (PlainValue.IsMatch(value)) {
				builder.NM(value.Equals("") ? "''" : value);
			} else if (value.IndexOf('"') > -1 && value.IndexOf('\'') == -1) {
				builder.NM('\'');
				builder.NM(value);
				builder.NM('\'');
			} else {
				builder.NM('"');
				builder.NM(value.Replace("\"", "\"\""));
				builder.NM('"');
			}
		}
	}
}
