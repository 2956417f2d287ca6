namespace App.Records
{
    internal static class BoolParser
    {
        /// <summary>
        /// True for "true" in any case; false for anything else, null included.
        /// </summary>
        public static bool s(string value)
        {
            return value != null && value.Trim().ToLower() == "true";
        }
    }
}
