/*
 * A plain holder pairing one huR value with one string.
 */
namespace zenrovik {
    internal sealed class CPu {
        public huR v;
        public string D;
        public CPu() {
        }
    }
}
