namespace TwitterConnector
{
    internal static class ExceptionFactory
    {
        /// <summary>The message with its {0}-style places filled from args.</summary>
        public static string Format(string message, object[] args)
        {
            return QueryEngine.ErrorFactory.Format(message, args);
        }
    }
}
