/*
 * Binds command nodes to columns of a table, and has a second entry point that takes a provider
 * exception and a bool array.
 */
namespace DataProviderSettings {
    internal interface IBinder {
        void Bind(IBindingContext context, ClientInfo table, CommandNode node, ColumnInfo column);
        void BindWithError(IBindingContext d, ClientInfo dt, CommandNode node, ProviderException mc, bool[] handled);
    }
}
