namespace App.Records
{
    internal static class StringHelper
    {
        /// <summary>
        /// The characters from start up to, not including, end.
        /// </summary>
        public static string X(string s, int start, int end)
        {
            return s.Substring(start, end - start);
        }

        /// <summary>
        /// The characters from start on.
        /// </summary>
        public static string b(string s, int start)
        {
            return s.Substring(start);
        }
    }
}
