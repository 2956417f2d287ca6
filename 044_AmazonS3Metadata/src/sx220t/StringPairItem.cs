/*
 * Passes a pair of strings, in order, to the base class constructor.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace sx220t
{
    internal sealed class StringPairItem : thD
    {
        public StringPairItem(string first, string second) : base(first, second)
        {
        }
    }
}
