using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace App.Keyed {
  internal partial class SalesCloudConnectionStringBuilder {
    /// <summary>
    /// Sets the property shown under the keyword in Keys, whitespace and case ignored ("proxyport"
    /// and "Proxy Port" alike); its setter also stores the value in the string. A name on the
    /// additional-keys list is kept aside in GetOptions instead. Any other keyword gives false.
    /// </summary>
    private bool p(String keyword, object value) {
      String name = Regex.Replace(keyword, "\\s+", String.Empty);
      foreach (String key in Keys) {
        if (keyComparer.Compare(Regex.Replace(key, "\\s+", String.Empty), name) != 0) {
          continue;
        }
        foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(SalesCloudConnectionStringBuilder))) {
          if (property.DisplayName == key) {
            // Booleans take "True"/"false" in any case; other text throws FormatException.
            property.SetValue(this, property.PropertyType == typeof(bool) ? Convert.ToBoolean(value) : Convert.ToString(value));
            return true;
          }
        }
      }
      name = name.ToLower();
      if (GetAdditionalKeys().Contains(name)) {
        GetOptions()[name] = Convert.ToString(value);
        return true;
      }
      return false;
    }
  }
}
