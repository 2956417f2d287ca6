/*
 * Pairs a name x with TV content d; hlA.Xo reads both fields to create upload tasks.
 */
namespace owo230N {
    internal sealed class hlX {
        public string x;
        public TV d;
        public hlX(string name, TV content) {
            this.d = content;
            this.x = name;
        }
    }
}
