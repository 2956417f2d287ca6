using System.Data.Common;
using System.Text;

namespace EvdeFen.Common {
  /// <summary>
  /// Writes keyword/value pairs as one connection string, quoting values the way
  /// DbConnectionStringBuilder reads them back.
  /// </summary>
  internal sealed class ConnectionStringBuilder {
    private readonly StringBuilder _builder = new StringBuilder();

    public void AddConnectionStringPart(string key, string value) {
      DbConnectionStringBuilder.AppendKeyValuePair(_builder, key, value);
    }

    public override string ToString() {
      return _builder.ToString();
    }
  }
}
