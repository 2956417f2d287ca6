using System.Data.Common;
using System.Text;

namespace JiraConnector {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class ConnectionStringWriter {
        private readonly StringBuilder text = new StringBuilder();

        public void Append(string key, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
        }

        public override string ToString() {
            return text.ToString();
        }
    }
}
