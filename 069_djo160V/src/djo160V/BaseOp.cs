/*
 * Base for operations, with an overridable Prepare hook that does nothing by default.
 */
namespace djo160V {
	internal class BaseOp {
		public virtual void Prepare(gB connection) {
		}
	}
}
