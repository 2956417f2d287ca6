namespace App.Records {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;

    partial class SugarCrmConnectionStringBuilder {
        /// <summary>
        /// The string an empty connection string stands for: only Offline, "Offline=False" after
        /// Clear.
        /// </summary>
        private string U() {
            return string.Format("Offline={0}", Offline);
        }

        /// <summary>
        /// Sets a known keyword through its property, which also stores it in the string. A name on
        /// the undocumented list is kept aside in GetCustomOptions instead; any other name gives false.
        /// </summary>
        private bool M(string keyword, object value) {
            PropertyDescriptor property = FindKeywordProperty(keyword);
            if (property != null) {
                if (property.PropertyType == typeof(string)) {
                    property.SetValue(this, Convert.ToString(value));
                } else {
                    property.SetValue(this, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
                return true;
            }
            // Undocumented names are lower-case with no spaces, e.g. "Max Log Size" is "maxlogsize".
            string name = Regex.Replace(keyword.ToLower(), "\\s+", string.Empty);
            if (GetUndocumentedProperties().Contains(name)) {
                GetCustomOptions()[name] = Convert.ToString(value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The property shown under the name in Keys that the keyword gives, in any case; null for
        /// any other keyword.
        /// </summary>
        private PropertyDescriptor FindKeywordProperty(string keyword) {
            foreach (string name in Keys) {
                if (keyComparer.Compare(name, keyword) == 0) {
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(SugarCrmConnectionStringBuilder))) {
                        if (property.DisplayName == name) {
                            return property;
                        }
                    }
                }
            }
            return null;
        }
    }
}
