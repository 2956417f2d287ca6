namespace ZenraRa {
    /// <summary>
    /// Type converter for the SAPHANAConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class SAPHANAConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
