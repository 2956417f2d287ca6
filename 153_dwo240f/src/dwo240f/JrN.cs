/*
 * Declares JrN as a subclass of JNs that adds no members of its own.
 */
using dwo240f;
using MelmeTro;

namespace dwo240f {
    internal class JrN : JNs {
    }
}
