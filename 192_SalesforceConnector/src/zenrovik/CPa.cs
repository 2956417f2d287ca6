/*
 * A plain holder of five public string fields with no behaviour.
 */
namespace zenrovik {
    internal sealed class CPa {
        public string V;
        public string n;
        public string O;
        public string h;
        public string X;
        public CPa() {
        }
    }
}
