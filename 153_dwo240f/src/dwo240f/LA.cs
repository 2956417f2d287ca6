namespace dwo240f {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class LA {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool Gh(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
