using System.Globalization;

namespace TwitterConnector
{
    internal static class ExceptionFactory
    {
        /// <summary>The message with its {0}-style places filled from args.</summary>
        public static string Format(string message, object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, message, args);
        }
    }
}
