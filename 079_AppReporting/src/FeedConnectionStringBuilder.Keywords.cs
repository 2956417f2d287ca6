using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace App.Reporting
{
	internal partial class FeedConnectionStringBuilder
	{
		/// <summary>
		/// The string a builder given no connection string holds: the Offline setting alone, as
		/// "Offline=False" right after Clear.
		/// </summary>
		public string GetDefaultConnectionString()
		{
			return string.Format("Offline={0}", Offline);
		}

		/// <summary>
		/// Sets a known keyword through its property, which also stores it in the string. A name on
		/// the undocumented list is kept aside in GetOrCreateUndocumentedPropertyValues instead; any
		/// other name gives false.
		/// </summary>
		private bool SetKeywordValue(string keyword, object value)
		{
			foreach (string name in Keys) {
				if (_comparer.Compare(name, keyword) != 0) {
					continue;
				}
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(FeedConnectionStringBuilder))) {
					if (property.DisplayName == name) {
						property.SetValue(this, property.PropertyType == typeof(string) ? Convert.ToString(value) : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
						return true;
					}
				}
			}
			// Undocumented names are lower-case with no spaces, e.g. "Max Log Size" is "maxlogsize".
			string undocumented = Regex.Replace(keyword.ToLower(), @"\s+", string.Empty);
			if (GetUndocumentedProperties().Contains(undocumented)) {
				GetOrCreateUndocumentedPropertyValues()[undocumented] = Convert.ToString(value);
				return true;
			}
			return false;
		}
	}
}
