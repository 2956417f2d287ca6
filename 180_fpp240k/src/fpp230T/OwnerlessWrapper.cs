/*
 * Wraps a value, passing null as the base's first argument, and builds an RKe around itself.
 */
namespace fpp230T {
    internal sealed class OwnerlessWrapper : XzT {

        public OwnerlessWrapper(object value) : base(null, value) { }

        protected internal override XAp Ypr() {
            XAp result = new RKe(false, (XzT)this);
            return result;
        }
    }
}
