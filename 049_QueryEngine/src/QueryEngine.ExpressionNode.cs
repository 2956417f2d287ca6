/*
 * An Expression-kind query node that pairs an optional source field with a node operation. The
 * one-argument constructor leaves the source null, and both values are fixed once built.
 */
namespace QueryEngine {
	internal sealed class ExpressionNode : QueryNode {
		public ExpressionNode(QueryField source, NodeOperation operation) : base(ActionKind.Expression) {
			this.source = source;
			this.operation = operation;
		}

		public ExpressionNode(NodeOperation operation) : this((QueryField)null, operation) {
		}

		public NodeOperation GetOperation() {
			NodeOperation result = operation;
			return result;
		}

		public QueryField GetSource() {
			QueryField result = source;
			return result;
		}

		private readonly QueryField source;
		private readonly NodeOperation operation;
	}
}
