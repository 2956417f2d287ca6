/*
 * Validates a client table against a binding context in a single call.
 */
namespace DataProviderSettings {
    internal interface IBindWriter {
        void Validate(IBindingContext d, ClientInfo dt);
    }
}
