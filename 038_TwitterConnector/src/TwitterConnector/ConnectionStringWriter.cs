namespace TwitterConnector
{
    /// <summary>
    /// Writes key=value pairs separated by ';', quoting values as the query engine's writer does.
    /// </summary>
    internal sealed class ConnectionStringWriter : QueryEngine.ConnectionStringBuilder
    {
        public void Append(string key, string value)
        {
            AppendPair(key, value);
        }

        public string GetConnectionString()
        {
            return ToConnectionString();
        }
    }
}
