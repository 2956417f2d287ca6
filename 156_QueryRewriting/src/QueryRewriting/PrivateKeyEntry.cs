namespace QueryRewriting {
    /// <summary>
    /// Holds reference objects for later use.
    /// </summary>
    internal sealed class PrivateKeyEntry {
        /// <summary>
        /// These default to empty strings, so comparing ids never meets null even when a bag has no
        /// attributes.
        /// </summary>
        internal string LocalKeyId = "";
        internal string FriendlyName = "";
        internal KeyBag KeyBag = null;
        internal SecretKeyBag SecretBag = null;
    }
}
