namespace JiraConnector {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class ConnectionStringParser {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool Kp(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
