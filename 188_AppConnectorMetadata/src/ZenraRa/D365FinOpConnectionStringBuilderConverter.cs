namespace ZenraRa {
    /// <summary>
    /// Type converter for the D365FinOpConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class D365FinOpConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
