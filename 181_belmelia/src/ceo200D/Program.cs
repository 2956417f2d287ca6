/*
 * Defines a static method M that takes no input and always returns false.
 */
using System.Windows.Forms;

namespace ceo200D
{
    static class nSf
    {

        public static bool M()
        {
            return false;
        }
    }
}
