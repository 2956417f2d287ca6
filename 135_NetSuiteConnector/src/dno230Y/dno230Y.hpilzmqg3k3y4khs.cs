/*
 * Wraps a value in a tyb with null first argument; LSm yields fGh(false, this).
 */
namespace dno230Y {

    internal sealed class fDG : tyb {

        public fDG(object value) : base(null, value) {
        }

        protected internal override tme LSm() {
            tme result = new fGh(false, this);
            return result;
        }
    }
}
