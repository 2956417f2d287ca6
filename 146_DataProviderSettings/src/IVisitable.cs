/*
 * Has a long id and attaches to or detaches from a data source.
 */
namespace DataProviderSettings {
    internal interface IVisitable {
        long GetId();
        void Attach(IDataSource source);
        void Detach();
    }
}
