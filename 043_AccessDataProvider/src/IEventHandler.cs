/*
 * Receives start, error and end callbacks for a rewrite step, on top of generic events.
 */
namespace AccessDataProvider {
    internal interface IEventHandler : IEventSink {
        void OnStart(RewriteStep step);
        void OnError(RewriteStep step, RewriteException error);
        void OnEnd(RewriteStep step);
    }
}
