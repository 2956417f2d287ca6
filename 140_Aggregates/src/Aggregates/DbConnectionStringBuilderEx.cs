using System.Data.Common;
using System.Text;

namespace Aggregates {
    /// <summary>
    /// Writes keyword/value pairs as one connection string, quoting values the way
    /// DbConnectionStringBuilder reads them back.
    /// </summary>
    internal sealed class DbConnectionStringBuilderEx {
        private readonly StringBuilder text = new StringBuilder();

        public void AppendKeyValuePair(string key, string value) {
            DbConnectionStringBuilder.AppendKeyValuePair(text, key, value);
        }

        public string ToConnectionString() {
            return text.ToString();
        }
    }
}
