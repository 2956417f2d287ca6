namespace fendavel {
    /// <summary>
    /// String checks of the provider.
    /// </summary>
    internal static class vE {
        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool DZ(string value) {
            return string.IsNullOrEmpty(value);
        }
    }
}
