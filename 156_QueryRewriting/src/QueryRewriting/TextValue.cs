using System;

namespace QueryRewriting {
  /// <summary>
  /// Holds a single text value.
  /// </summary>
  internal class TextValue {
    private readonly String table;
    /// <summary>
    /// The value is stored as given and may be null.
    /// </summary>
    public TextValue(String tableName) {
      table = tableName;
    }
    public String GetText() {
      return table;
    }
  }
}
