/*
 * Receives visited nodes one at a time.
 */
namespace AccessDataProvider {
    internal interface IVisitorSink {
        void Visit(VisitorNode node);
    }
}
