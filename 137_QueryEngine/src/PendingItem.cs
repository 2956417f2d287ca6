/*
 * Pairs an expression that could not be translated with the execution level expected to handle it;
 * QueryTranslator always uses Client.
 */
namespace QueryEngine {
    internal class PendingItem {
        public object Item;
        public IExecutionLevel Kind;
        public PendingItem(object item, IExecutionLevel kind) {
            Item = item;
            Kind = kind;
        }
    }
}
