namespace alviNor {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class sR {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool TV(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
