namespace App.Records {
    /// <summary>
    /// One keyword/value pair of a connection string, as ConnectionStringReader yields it.
    /// </summary>
    internal sealed class ConnectionStringPair {
        /// <summary>
        /// The keyword.
        /// </summary>
        internal string u;
        /// <summary>
        /// The value, unquoted.
        /// </summary>
        internal string V;
    }
}
