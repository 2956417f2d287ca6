using System.Data.Common;
using System.Text;

namespace ConnectionStrings {
  /// <summary>
  /// Writes keyword/value pairs as one connection string, quoting values the way
  /// DbConnectionStringBuilder reads them back.
  /// </summary>
  internal sealed class ConnectionStringWriter {
    private readonly StringBuilder _builder = new StringBuilder();

    public void Append(string key, string value) {
      DbConnectionStringBuilder.AppendKeyValuePair(_builder, key, value);
    }

    public string ToConnectionString() {
      return _builder.ToString();
    }
  }
}
