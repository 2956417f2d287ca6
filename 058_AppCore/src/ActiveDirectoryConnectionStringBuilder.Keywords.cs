namespace App.Core {
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text.RegularExpressions;

    internal partial class ActiveDirectoryConnectionStringBuilder {
        /// <summary>
        /// The string a new or emptied builder starts from: "Offline=False" after Clear.
        /// </summary>
        private string _defaultConnectionString() {
            return string.Format("Offline={0}", Offline);
        }

        /// <summary>
        /// Sets a known keyword through its property, which also stores it in the string. A name on
        /// the undocumented list is kept aside in GetPropertyCache instead; any other name gives false.
        /// </summary>
        private bool _SetValue(string keyword, object value) {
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
            if (_undocumentedPropertyList.Contains(name)) {
                GetPropertyCache()[name] = Convert.ToString(value);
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
                if (InvariantCompareNoCase.Compare(name, keyword) == 0) {
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(ActiveDirectoryConnectionStringBuilder))) {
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
