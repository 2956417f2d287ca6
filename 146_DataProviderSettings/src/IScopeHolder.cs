/*
 * Gets and sets a data source as context.
 */
namespace DataProviderSettings {
    internal interface IScopeHolder {
        void SetContext(IDataSource obs);
        IDataSource GetContext();
    }
}
