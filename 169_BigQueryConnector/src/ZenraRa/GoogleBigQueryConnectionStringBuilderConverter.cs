namespace ZenraRa {
    /// <summary>
    /// Type converter for the GoogleBigQueryConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class GoogleBigQueryConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
