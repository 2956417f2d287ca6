/*
 * Declares an internal class whose only member is an empty public constructor.
 */
using dyo150R;

namespace dyo150R
{
    internal class yBQ
    {
        public yBQ()
        {
        }
    }
}
