using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace App.Identity
{
	internal partial class ProviderConnectionStringBuilder
	{
		/// <summary>
		/// The string an empty connection string stands for: only Offline, "Offline=False" after
		/// Clear.
		/// </summary>
		private string A()
		{
			return string.Format("Offline={0}", this.offline);
		}

		/// <summary>
		/// Sets the property shown under the keyword in Keys, whitespace and case ignored ("proxyport"
		/// and "Proxy Port" alike); its setter also stores the value in the string. A name on the
		/// undocumented list is kept aside in GetCachedValues instead. Any other keyword gives false.
		/// </summary>
		private bool T(string keyword, object value)
		{
			string name = Regex.Replace(keyword, "\\s+", string.Empty);
			foreach (string key in this.Keys)
			{
				if (this.comparer.Compare(Regex.Replace(key, "\\s+", string.Empty), name) != 0)
				{
					continue;
				}
				foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(ProviderConnectionStringBuilder)))
				{
					if (property.DisplayName == key)
					{
						// Booleans take "True"/"false" in any case; other text throws FormatException.
						property.SetValue(this, property.PropertyType == typeof(bool) ? Convert.ToBoolean(value) : Convert.ToString(value));
						return true;
					}
				}
			}
			name = name.ToLower();
			if (this.GetUndocumentedProperties().Contains(name))
			{
				this.GetCachedValues()[name] = Convert.ToString(value);
				return true;
			}
			return false;
		}
	}
}
