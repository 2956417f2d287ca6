using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace EvdeFen.QuickBooksOnline.Remoting {
  internal partial class QuickBooksOnlineConnectionStringBuilder {
    /// <summary>
    /// Sets the property whose display name is the keyword, spaces and case aside ("AutoCache",
    /// "auto cache"). A keyword in the undocumented list goes to CustomProperties. Returns false
    /// for any other keyword.
    /// </summary>
    private bool SetPropertyValue(string keyword, object value) {
      string key = Regex.Replace(keyword, @"\s+", string.Empty);
      foreach (PropertyInfo property in GetType().GetProperties()) {
        DisplayNameAttribute[] names = (DisplayNameAttribute[])property.GetCustomAttributes(typeof(DisplayNameAttribute), true);
        if (names.Length > 0 && invariantComparer.Compare(Regex.Replace(names[0].DisplayName, @"\s+", string.Empty), key) == 0) {
          if (property.PropertyType == typeof(bool)) {
            property.SetValue(this, Convert.ToBoolean(value), null);
          } else {
            property.SetValue(this, Convert.ToString(value), null);
          }
          return true;
        }
      }
      if (UndocumentedProperties.Contains(key.ToLower())) {
        CustomProperties[key.ToLower()] = Convert.ToString(value);
        return true;
      }
      return false;
    }
  }
}
