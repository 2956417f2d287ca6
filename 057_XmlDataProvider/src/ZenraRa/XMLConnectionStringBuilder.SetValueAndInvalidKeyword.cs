/*
 * Helpers for the connection string builder: one builds the unsupported-keyword error, one stores
 * values as strings.
 */
using System;
using System.Data.Common;

namespace ZenraRa {
	public partial class XMLConnectionStringBuilder : DbConnectionStringBuilder {
		/// <summary>
		/// Matches any run of one or more whitespace characters.
		/// </summary>
		private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
		private Exception InvalidKeyword(String keyword) {
			return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
		}
		private void SetValue(String key, Object value) {
			// Null is passed through unconverted, which removes the key from the base builder.
			base[key] = (value == null ? null : Convert.ToString(value));
		}
	}
}
