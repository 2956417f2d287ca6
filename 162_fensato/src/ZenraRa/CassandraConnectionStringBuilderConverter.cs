namespace ZenraRa {
    /// <summary>
    /// Type converter for the CassandraConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class CassandraConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
