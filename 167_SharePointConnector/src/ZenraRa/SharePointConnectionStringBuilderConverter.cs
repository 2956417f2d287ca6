namespace ZenraRa {
    /// <summary>
    /// Type converter for the SharePointConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class SharePointConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
