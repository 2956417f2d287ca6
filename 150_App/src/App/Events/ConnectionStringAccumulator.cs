using System.Data.Common;
using System.Text;

namespace App.Events {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class ConnectionStringAccumulator {
        private readonly StringBuilder text = new StringBuilder();

        public void Add(string key, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
        }

        public string ToConnectionString() {
            return text.ToString();
        }
    }
}
