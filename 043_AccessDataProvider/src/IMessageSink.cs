/*
 * Carries a message text and sends it to a wrapped context.
 */
namespace AccessDataProvider {
    internal interface IMessageSink {
        string GetMessage();
        void Send(IWrapper context);
    }
}
