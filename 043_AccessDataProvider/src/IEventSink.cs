/*
 * Receives a rewrite event together with the step that raised it.
 */
namespace AccessDataProvider {
    internal interface IEventSink {
        void OnEvent(RewriteStep step, RewriteEvent rewriteEvent);
    }
}
