using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ruo240C {
  /// <summary>
  /// Reads a connection string pair by pair, in the order written; I returns null at the end.
  /// </summary>
  internal sealed class ConnectionStringReader {
    private readonly List<ConnectionStringPair> _pairs = new List<ConnectionStringPair>();
    private int _next;

    public ConnectionStringReader(string connectionString) {
      // The plain builder knows no keywords, so it parses any key and keeps its quoting rules.
      DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
      parsed.ConnectionString = connectionString;
      foreach (string key in parsed.Keys) {
        _pairs.Add(new ConnectionStringPair(key, Convert.ToString(parsed[key])));
      }
    }

    public ConnectionStringPair I() {
      return _next < _pairs.Count ? _pairs[_next++] : null;
    }
  }
}
