using System.Collections.Generic;

namespace ruo240C {
  /// <summary>
  /// Records each value a connection-string builder stores through SetValue, under the compact
  /// lower-case form of its keyword.
  /// </summary>
  internal class KtB {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>();

    public void O(string key, object value) {
      values[key] = value;
    }
  }
}
