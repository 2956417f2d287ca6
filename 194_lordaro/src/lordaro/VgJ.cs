using System.Collections.Generic;

namespace lordaro {
  /// <summary>
  /// Records each value a connection-string builder stores through SetValue, under the compact
  /// lower-case form of its keyword.
  /// </summary>
  internal class VgJ {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public void s(string key, object value) {
      values[key] = value;
    }
  }
}
