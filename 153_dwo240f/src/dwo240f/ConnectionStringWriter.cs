using System.Data.Common;
using System.Text;

namespace dwo240f {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class ConnectionStringWriter {
        private readonly StringBuilder text = new StringBuilder();

        public void o(string key, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
        }

        public string K() {
            return text.ToString();
        }
    }
}
