/*
 * Declares an empty internal class with no members.
 */
using MelmeTro;

namespace dwo230R
{
    internal class jsI
    {
    }
}
