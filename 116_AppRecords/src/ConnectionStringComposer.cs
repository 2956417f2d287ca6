using System.Data.Common;
using System.Text;

namespace App.Records {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class ConnectionStringComposer {
        private readonly StringBuilder text = new StringBuilder();

        public void V(string keyword, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, keyword, value);
        }

        public string K() {
            return text.ToString();
        }
    }
}
