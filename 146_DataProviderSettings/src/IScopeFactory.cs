/*
 * Validates requests or gives default scopes, and gets or applies a data source context.
 */
namespace DataProviderSettings {
    internal interface IScopeFactory {
        IEntryScope ValidateRequest(CommandRequest df);
        IEntryScope GetDefaultResult(CommandRequest df);
        IDataSource GetContext();
        void ApplyContext(IDataSource source);
    }
}
