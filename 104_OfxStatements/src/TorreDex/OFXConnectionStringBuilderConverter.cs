namespace TorreDex {
    /// <summary>
    /// Offers the comma-separated choices of a OFX setting's CandidateValueAttribute as
    /// standard values, as the AuthorizeDotNet converter of this namespace does.
    /// </summary>
    public class OFXConnectionStringBuilderConverter : AuthorizeDotNetConnectionStringBuilderConverter {
    }
}
