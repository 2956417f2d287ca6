using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace App.Results
{
    internal partial class HubSpotConnectionStringBuilder
    {
        /// <summary>
        /// Sets a known keyword through its property, which also stores it in the string. A name on
        /// the undocumented list is kept aside in GetCustomValues instead; any other name gives false.
        /// </summary>
        private bool p(string keyword, object value)
        {
            foreach (string name in Keys)
            {
                if (this.keyComparer.Compare(name, keyword) != 0)
                {
                    continue;
                }
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(HubSpotConnectionStringBuilder)))
                {
                    if (property.DisplayName == name)
                    {
                        property.SetValue(this, property.PropertyType == typeof(string) ? Convert.ToString(value) : Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                        return true;
                    }
                }
            }
            // Undocumented names are lower-case with no spaces, e.g. "Max Log Size" is "maxlogsize".
            string undocumented = Regex.Replace(keyword.ToLower(), "\\s+", string.Empty);
            if (this.GetUndocumentedProperties().Contains(undocumented))
            {
                this.GetCustomValues()[undocumented] = Convert.ToString(value);
                return true;
            }
            return false;
        }
    }
}
