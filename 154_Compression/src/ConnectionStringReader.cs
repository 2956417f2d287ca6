using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Compression {
    /// <summary>
    /// Reads a connection string pair by pair, in the order written; i returns null at the end.
    /// </summary>
    internal sealed class ConnectionStringReader {
        private readonly List<ConnectionEntry> pairs = new List<ConnectionEntry>();
        private int next;

        public ConnectionStringReader(string connectionString) {
            // The plain builder knows no keywords, so it parses any key and keeps its quoting rules.
            DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
            parsed.ConnectionString = connectionString;
            foreach (string key in parsed.Keys) {
                pairs.Add(new ConnectionEntry(key, Convert.ToString(parsed[key])));
            }
        }

        public ConnectionEntry i() {
            return next < pairs.Count ? pairs[next++] : null;
        }
    }
}
