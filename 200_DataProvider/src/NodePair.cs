/*
 * Pairs a ValueConverter3 with an IJoinNode, both fixed at construction in readonly fields and
 * returned by plain getters.
 */
using DataProvider;

namespace DataProvider {
    internal sealed class NodePair {
        private readonly ValueConverter3 start;
        private readonly IJoinNode value;

        public NodePair(ValueConverter3 dataSource, IJoinNode table) {
            this.start = dataSource;
            this.value = table;
        }

        public ValueConverter3 GetStart() {
            return this.start;
        }

        public IJoinNode GetValue() {
            return this.value;
        }
    }
}
