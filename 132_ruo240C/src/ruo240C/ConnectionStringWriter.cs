using System.Data.Common;
using System.Text;

namespace ruo240C {
  /// <summary>
  /// Writes keyword/value pairs as one connection string, quoting values the way
  /// DbConnectionStringBuilder reads them back.
  /// </summary>
  internal sealed class ConnectionStringWriter {
    private readonly StringBuilder _builder = new StringBuilder();

    public void t(string key, string value) {
      DbConnectionStringBuilder.AppendKeyValuePair(_builder, key, value);
    }

    public string G() {
      return _builder.ToString();
    }
  }
}
