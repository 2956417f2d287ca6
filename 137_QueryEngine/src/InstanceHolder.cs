/*
 * Wraps a Kind; the private constructor limits creation to the class itself, which offers Empty
 * with Kind.None.
 */
namespace QueryEngine {
    internal partial class InstanceHolder {
        internal static InstanceHolder Empty = new InstanceHolder(Kind.None);

        private Kind b;

        private InstanceHolder(Kind kind) {
            b = kind;
        }
    }
}
