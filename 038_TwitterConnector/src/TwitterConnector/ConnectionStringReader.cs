namespace TwitterConnector
{
    /// <summary>
    /// Reads a connection string one entry at a time, with the query engine's parser.
    /// </summary>
    internal sealed class ConnectionStringReader : QueryEngine.ConnectionStringParser
    {
        public ConnectionStringReader(string connectionString) : base(connectionString)
        {
        }

        /// <summary>The next entry, or null once the whole string has been read.</summary>
        public ConnectionStringEntry Read()
        {
            QueryEngine.ConnectionSettings entry = ReadNextPair();
            if (entry == null)
                return null;
            ConnectionStringEntry row = new ConnectionStringEntry();
            row.Key = entry.Value;
            row.Value = entry.Description;
            return row;
        }
    }

    /// <summary>One key and its unescaped value (null when none was given).</summary>
    internal sealed class ConnectionStringEntry
    {
        public string Key;

        public string Value;
    }
}
