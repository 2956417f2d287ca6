using System.Collections.Generic;

namespace ConnectionProperties {
  /// <summary>
  /// Settings by name: the values a user gave a connection builder, and the settings a provider
  /// writes out.
  /// </summary>
  internal class PropertyMap : Dictionary<string, object> {
    /// <summary>
    /// Sets the value under the name, replacing one already there: a builder records each value
    /// a user gives a setting, and a setting may be given more than once.
    /// </summary>
    public new void Add(string name, object value) {
      this[name] = value;
    }

    /// <summary>
    /// Sets the value under the name, replacing one already there.
    /// </summary>
    public void j(string name, string value) {
      this[name] = value;
    }
  }
}
