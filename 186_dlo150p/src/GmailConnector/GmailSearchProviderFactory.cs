namespace GmailConnector
{
    /// <summary>
    ///   Creates the Gmail search provider.
    /// </summary>
    internal sealed class GmailSearchProviderFactory : ProviderFactoryBase
    {
        /// <summary>
        /// Each call returns a new provider instance.
        /// </summary>
        public override SearchProvider MC() => new GmailSearchProvider();
    }
}
