namespace TorreDex {
    /// <summary>
    /// Offers the comma-separated choices of a Facebook setting's CandidateValueAttribute as
    /// standard values, as the AuthorizeDotNet converter of this namespace does.
    /// </summary>
    public class FacebookConnectionStringBuilderConverter : AuthorizeDotNetConnectionStringBuilderConverter {
    }
}
