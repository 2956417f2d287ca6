using System.Data.Common;
using System.Text;

namespace Compression {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class ConnectionStringComposer {
        private readonly StringBuilder text = new StringBuilder();

        public void c(string key, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
        }

        public string j() {
            return text.ToString();
        }
    }
}
