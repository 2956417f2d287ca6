/*
 * A Yio node that passes null and its owner to the base constructor.
 */
namespace fu230w {
    internal sealed class DefaultNode : Yio {
        public DefaultNode(object owner) : base(null, owner) {
        }
        protected internal override YmK CjO() {
            // Each call returns a new EEB holding false and this node.
            YmK result = new EEB(false, (Yio)this);
            return result;
        }
    }
}
