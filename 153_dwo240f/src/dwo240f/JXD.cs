/*
 * Declares an empty internal class with no members or behavior.
 */
using dwo240f;

namespace dwo240f
{
    internal class JXD
    {
    }
}
