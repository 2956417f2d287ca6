using System.Data.Common;
using System.Text;

namespace alviNor {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class ConnectionStringWriter {
        private readonly StringBuilder text = new StringBuilder();

        public void h(string key, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
        }

        public string a() {
            return text.ToString();
        }
    }
}
