/*
 * Extends wV with an xFn.yO value given at construction and returned by v().
 */
namespace lko230y {
    internal class xFk : wV {
        internal xFn.yO UpperResult;

        public xFk(wJ conn, BRp exec_status, xFn.yO upper_result) : base(conn, exec_status) {
            this.UpperResult = upper_result;
        }

        public xFn.yO v() { xFn.yO result = this.UpperResult; return result; }
    }

}
