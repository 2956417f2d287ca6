using System;
using System.Data.Common;
using ProviderMetadata;
using System;
using System.Data.Common;
namespace ZenraRa {
	public partial class JSONConnectionStringBuilder : DbConnectionStringBuilder {
		private static System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\s+");
			#region Exceptions
		
		/// <summary>
		/// An exception thrown when an unknown keyword is specified in the connection string.
		/// </summary>
		/// <param name="keyword">The keyword in the connection string which was not recognized.</param>
		/// <returns>An ArgumentException to throw to the client application</returns>
		private Exception InvalidKeyword(string keyword) {
			// The exception is returned, not thrown, so the caller must throw it.
			return new ArgumentException(StringUtil.e("Keyword not supported: '{0}'", keyword));
		}
	#endregion

		#region Setter
		
		private void SetValue(string key, object value) {
			// A null value removes the key, because the base indexer drops entries set to null.
			// Any other value is stored as text formatted with the current culture.
			base[key] = null == value ? null : Convert.ToString(value);
		}
	
		#endregion
    }
}
