namespace ZenraRa {
    /// <summary>
    /// Type converter for the AzureTables builder's string settings: the drop-down of fixed choices
    /// that a property's CandidateValueAttribute names, as for the XML builder.
    /// </summary>
    public class AzureTablesConnectionStringBuilderConverter : XMLConnectionStringBuilderConverter {
    }
}
