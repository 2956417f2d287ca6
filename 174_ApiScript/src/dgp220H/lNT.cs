/*
 * One member row read from a status query: its id, its host:port name and its role.
 */
namespace dgp220H {
    internal sealed class lNT {
        public readonly string R;
        public readonly string W;
        public readonly lNw b;

        internal lNT(string id, string name, lNw role) {
            R = id;
            W = name;
            b = role;
        }
    }
}
