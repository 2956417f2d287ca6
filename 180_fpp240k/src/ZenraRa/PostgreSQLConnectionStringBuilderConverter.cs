namespace ZenraRa {
    /// <summary>
    /// Type converter for the PostgreSQLConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class PostgreSQLConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
