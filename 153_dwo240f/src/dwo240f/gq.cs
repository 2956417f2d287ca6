/*
 * Adds a private string-array field to one part of this sealed partial class.
 */
using dwo240f;

namespace dwo240f {
    internal sealed partial class gq : gJ {
        private string[] h;
    }
}
