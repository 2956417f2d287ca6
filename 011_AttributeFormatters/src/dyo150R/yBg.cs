/*
 * Declares an internal class with two private string fields and an empty internal constructor.
 */
using dyo150R;

namespace dyo150R
{
    internal class yBg
    {
        private string assignmentMark = "=";
        private string emptyValue = "";

        internal yBg()
        {
        }
    }
}
