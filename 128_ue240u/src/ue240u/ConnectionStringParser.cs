using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ue240u {
  /// <summary>
  /// Reads a connection string pair by pair, in the order written; ReadNext returns null at the end.
  /// </summary>
  internal sealed class ConnectionStringParser {
    private readonly List<ConnectionStringEntry> _pairs = new List<ConnectionStringEntry>();
    private int _next;

    public ConnectionStringParser(string connectionString) {
      // The plain builder knows no keywords, so it parses any key and keeps its quoting rules.
      DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
      parsed.ConnectionString = connectionString;
      foreach (string key in parsed.Keys) {
        _pairs.Add(new ConnectionStringEntry(key, Convert.ToString(parsed[key])));
      }
    }

    public ConnectionStringEntry ReadNext() {
      return _next < _pairs.Count ? _pairs[_next++] : null;
    }
  }
}
