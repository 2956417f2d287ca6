using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace App.Web {
    partial class ProviderConnectionStringBuilder {
        /// <summary>
        /// The string an empty connection string stands for: only Offline, "Offline=False" after
        /// Clear.
        /// </summary>
        private string C() {
            return string.Format("Offline={0}", this.offline);
        }

        /// <summary>
        /// Sets a known keyword through its property, which also stores it in the string. A name on
        /// the undocumented list is kept aside in GetCustomValues instead; any other name gives false.
        /// </summary>
        private bool o(string keyword, object value) {
            foreach (string name in this.Keys) {
                if (this.comparer.Compare(name, keyword) != 0) {
                    continue;
                }
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(ProviderConnectionStringBuilder))) {
                    if (property.DisplayName == name) {
                        property.SetValue(this, property.PropertyType == typeof(string) ? Convert.ToString(value) : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                        return true;
                    }
                }
            }
            // Undocumented names are lower-case with no spaces, e.g. "Max Log Size" is "maxlogsize".
            string undocumented = Regex.Replace(keyword.ToLower(), "\\s+", string.Empty);
            if (this.GetUndocumentedProperties().Contains(undocumented)) {
                this.GetCustomValues()[undocumented] = Convert.ToString(value);
                return true;
            }
            return false;
        }
    }
}
