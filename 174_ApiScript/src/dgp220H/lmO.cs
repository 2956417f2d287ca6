/*
 * Stores every row passed to Wi in a list and always returns false. WP reads a row by index, cd
 * counts the rows and cZ clears them.
 */
namespace dgp220H {
    internal sealed class lmO : lmq {
        private readonly Xma<object[]> rows;
        public lmO() {
            rows = new Xma<object[]>();
        }
        public bool Wi(object[] b) {
            rows.Add(b);
            return false;
        }
        public object[] WP(int b) {
            return rows.Ay(b);
        }
        public int cd() {
            return rows.bc();
        }
        public void cZ() {
            rows.Clear();
        }
    }
}
