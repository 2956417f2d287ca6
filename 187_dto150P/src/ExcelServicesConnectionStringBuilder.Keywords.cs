using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace dto150P {
  internal partial class ExcelServicesConnectionStringBuilder {
    /// <summary>
    /// Routes a keyword to the typed property whose setter stores it: the keyword must match the
    /// display name it is stored under, compared case-insensitively but literally ("Auth Scheme", "auth
    /// scheme"). A name from the undocumented list (lowercase, no whitespace) is kept aside as text
    /// instead. Any other keyword gives false, which the indexer turns into "Keyword not supported".
    /// </summary>
    private bool F(string keyword, object value) {
      string key = Regex.Replace(keyword, @"\s+", string.Empty);
      foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
        DisplayNameAttribute display = (DisplayNameAttribute)Attribute.GetCustomAttribute(property, typeof(DisplayNameAttribute));
        if (display != null && (keyComparer.Compare(keyword, display.DisplayName) == 0)) {
          // Convert.ToBoolean accepts a bool or the text "true"/"false" in any case.
          property.SetValue(this, property.PropertyType == typeof(bool) ? Convert.ToBoolean(value) : Convert.ToString(value), null);
          return true;
        }
      }
      key = key.ToLower();
      if (GetUndocumentedProperties().Contains(key)) {
        GetAdditionalProperties()[key] = Convert.ToString(value);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The connection string an empty builder is given: only Offline, with its current value
    /// ("Offline=False" right after Clear).
    /// </summary>
    private string h() {
      return string.Format("Offline={0}", Offline);
    }
  }
}
