namespace fi240Q {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class jF {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool oI(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
