/*
 * Helpers for the connection string builder: one creates the error for an unsupported keyword, the
 * other stores values as text.
 */
namespace ZenraRa {
	public partial class ExcelConnectionStringBuilder: System.Data.Common.DbConnectionStringBuilder {
		/// <summary>
		/// The exception is returned, not thrown, so the caller has to throw it.
		/// </summary>
		private System.Exception InvalidKeyword(string keyword) {
			return new System.ArgumentException(App.Failures.ConnectionStrings.nnn.F("Keyword not supported: '{0}'", new object[] { keyword }));
		}
		private void SetValue(string key, object value) {
			// Null removes the keyword from the base builder; any other value, such as 5, is
			// stored as its string "5".
			base[key] = value == null ? null : System.Convert.ToString(value);
		}
	}
}
