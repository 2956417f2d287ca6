using System;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Buffering
{
    partial class XeroConnectionStringBuilder
    {
        /// <summary>
        /// Routes a keyword to the typed property whose setter stores it: the keyword must match the
        /// display name it is stored under or, without its spaces, the property name, in any case ("Auto
        /// Cache", "autocache"). A name from the undocumented list (lowercase, no whitespace) is kept aside
        /// as text instead. Any other keyword gives false, which the indexer turns into "Keyword not
        /// supported".
        /// </summary>
        private bool TrySetValue(string keyword, object value)
        {
            string key = Regex.Replace(keyword, @"\s+", string.Empty);
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                DisplayNameAttribute display = (DisplayNameAttribute)Attribute.GetCustomAttribute(property, typeof(DisplayNameAttribute));
                if (display != null && (keywordComparer.Compare(keyword, display.DisplayName) == 0 || keywordComparer.Compare(key, property.Name) == 0))
                {
                    // Convert.ToBoolean accepts a bool or the text "true"/"false" in any case.
                    property.SetValue(this, property.PropertyType == typeof(bool) ? Convert.ToBoolean(value) : Convert.ToString(value), null);
                    return true;
                }
            }
            key = key.ToLower();
            if (GetKnownProperties().Contains(key))
            {
                GetValueCache()[key] = Convert.ToString(value);
                return true;
            }
            return false;
        }
    }
}
