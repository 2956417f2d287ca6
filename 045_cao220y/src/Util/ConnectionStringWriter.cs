using System.Data.Common;
using System.Text;

namespace Util {
  /// <summary>
  /// Writes keyword/value pairs as one connection string, quoting values the way
  /// DbConnectionStringBuilder reads them back.
  /// </summary>
  internal sealed class ConnectionStringWriter {
    private readonly StringBuilder _builder = new StringBuilder();

    public void Add(string key, string value) {
      DbConnectionStringBuilder.AppendKeyValuePair(_builder, key, value);
    }

    public string Build() {
      return _builder.ToString();
    }
  }
}
