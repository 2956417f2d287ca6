/*
 * Supplies the builder's shared helpers: one builds the error for an unsupported keyword, and one
 * stores a setting in string form.
 */
using System;
using System.Data.Common;

namespace ZenraRa
{
	using rxo220u;
	 public partial class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
	 {
		private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
		 private static System.Exception InvalidKeyword(string keyword) {
			return new System.ArgumentException(GJ.i("Keyword not supported: '{0}'", new object[] { keyword }));
		}
		private void SetValue(string key, object value) {
			// A null value removes the key. Any other value is stored as text through
			// Convert.ToString, so 5 becomes "5".
			base[key] = (value == null) ? null : Convert.ToString(value);
		}
	}
}
