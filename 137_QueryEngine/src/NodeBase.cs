/*
 * Empty abstract base that SchemaNode2 derives from.
 */
namespace QueryEngine {
	internal abstract class NodeBase {
		protected NodeBase() {
		}
	}
}
