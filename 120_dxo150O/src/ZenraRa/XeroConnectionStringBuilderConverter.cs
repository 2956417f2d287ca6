namespace ZenraRa {
    /// <summary>
    /// Type converter for the XeroConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class XeroConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
