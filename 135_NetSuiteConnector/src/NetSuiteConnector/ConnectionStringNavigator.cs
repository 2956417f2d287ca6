using System;
using System.Collections.Generic;
using System.Data.Common;

namespace NetSuiteConnector {
    /// <summary>
    /// Reads a connection string pair by pair, in the order written; ReadNext returns null at the end.
    /// </summary>
    internal sealed class ConnectionStringNavigator {
        private readonly List<ConnectionStringNode> pairs = new List<ConnectionStringNode>();
        private int next;

        public ConnectionStringNavigator(string connectionString) {
            // The plain builder knows no keywords, so it parses any key and keeps its quoting rules.
            DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
            parsed.ConnectionString = connectionString;
            foreach (string key in parsed.Keys) {
                pairs.Add(new ConnectionStringNode(key, Convert.ToString(parsed[key])));
            }
        }

        public ConnectionStringNode ReadNext() {
            return next < pairs.Count ? pairs[next++] : null;
        }
    }
}
