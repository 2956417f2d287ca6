namespace ZenraRa {
    /// <summary>
    /// Type converter for the Dynamics365ConnectionStringBuilder settings: the same drop-down of
    /// CandidateValueAttribute choices as the XML builder's converter.
    /// </summary>
    public class Dynamics365ConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
