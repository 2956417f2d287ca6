namespace ODataConnector {
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
internal partial class ODataConnectionStringBuilder {
/// <summary>
/// The string an empty connection string stands for: only Offline, "Offline=False" after Clear.
/// </summary>
private string a() {
return String.Format("Offline={0}", this.offline);
}
/// <summary>
/// Sets the property shown under the keyword in Keys, whitespace and case ignored ("proxyport"
/// and "Proxy Port" alike); its setter also stores the value in the string. A name on the
/// undocumented list is kept aside in GetMetadataCache instead. Any other keyword gives false.
/// </summary>
private bool V(string keyword, object value) {
string name = Regex.Replace(keyword, "\\s+", String.Empty);
foreach (string key in this.Keys) {
if (this.keyComparer.Compare(Regex.Replace(key, "\\s+", String.Empty), name) != 0) {
continue;
}
foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(ODataConnectionStringBuilder))) {
if (property.DisplayName == key) {
// Booleans take "True"/"false" in any case; other text throws FormatException.
property.SetValue(this, property.PropertyType == typeof(bool) ? Convert.ToBoolean(value) : Convert.ToString(value));
return true;
}
}
}
name = name.ToLower();
if (this.GetUndocumentedProperties().Contains(name)) {
this.GetMetadataCache()[name] = Convert.ToString(value);
return true;
}
return false;
}
}
}
