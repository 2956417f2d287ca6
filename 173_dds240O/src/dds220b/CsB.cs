/*
 * Immutable pair of a name string and a Csk value, both fixed by the constructor and read back
 * through N and U.
 */
namespace dds220b {
    public sealed class CsB {
        private readonly string name; private readonly Csk value;
        public CsB(string name, Csk value) {
            this.name = name; this.value = value;
        }
        public string N() {
            string result = name;
            return result;
        }
        public Csk U() {
            Csk result = this.value;
            return result;
        }
    }
}
