namespace BigQueryConnector {
    /// <summary>
    /// Default texts that ConnectionOptionSetter.HasSetting restores one setting to. Each is the
    /// value ResetSettings gives the same member, as the builder's DefaultValue attributes declare.
    /// </summary>
    internal static class SettingDefaults {
        internal const string bX = "";
        internal const string bz = "";
        internal const string cg = "";
        internal const string ch = "";
        internal const string ci = "";
        internal const string cj = "";
        internal const string ct = "";
        internal const string cu = "";
        internal const string cy = "";
        internal const string da = "";
        internal const string dm = "";
    }
}
