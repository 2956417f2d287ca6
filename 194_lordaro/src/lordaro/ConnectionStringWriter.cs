using System.Data.Common;
using System.Text;

namespace lordaro {
  /// <summary>
  /// Writes keyword/value pairs as one connection string, quoting values the way
  /// DbConnectionStringBuilder reads them back.
  /// </summary>
  internal sealed class ConnectionStringWriter {
    private readonly StringBuilder _builder = new StringBuilder();

    public void g(string key, string value) {
      DbConnectionStringBuilder.AppendKeyValuePair(_builder, key, value);
    }

    public string O() {
      return _builder.ToString();
    }
  }
}
