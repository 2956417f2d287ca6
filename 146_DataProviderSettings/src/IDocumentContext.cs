/*
 * Holds a provider, source text and a replaceable query, and can be detached.
 */
namespace DataProviderSettings {
    internal interface IDocumentContext {
        IDataSource GetProvider();
        string GetText();
        CommandRequest GetQuery();
        void SetQuery(CommandRequest ps);
        void Detach();
    }
}
