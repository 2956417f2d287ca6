/*
 * Declares an internal class whose only member is a private static ASCII encoding.
 */
using System.Text;
using dyo150R;

namespace dyo150R
{
    internal class yBA
    {
        private static readonly System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;
    }
}
