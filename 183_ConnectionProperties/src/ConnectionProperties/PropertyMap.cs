using System.Collections.Generic;

namespace ConnectionProperties {
  /// <summary>
  /// Settings by name: the values a user gave a connection builder, and the settings a provider
  /// writes out.
  /// </summary>
  internal class PropertyMap : Dictionary<string, object> {
    /// <summary>
    /// Sets the value under the name, replacing one already there.
    /// </summary>
    public void j(string name, string value) {
      this[name] = value;
    }
  }
}
