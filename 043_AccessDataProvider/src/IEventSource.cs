/*
 * Raises events for a rewrite step within a settable context, and exposes a name.
 */
namespace AccessDataProvider {
    internal interface IEventSource {
        void Raise(RewriteStep step);
        void SetContext(EventContext context);
        string GetName();
    }
}
