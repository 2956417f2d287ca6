/*
 * DMI subtype adding a static byte array Qs, a DfS of strings s, and an fgH over strings t that
 * starts as null.
 */
using jwo230I.mvW;
using jwo230I.sgN;

namespace jwo230I
{
    internal class DMf : DMI
    {
        internal static byte[] Qs;
        public DfS<string> s = new DfS<string>();
        public fgH<string, string> t = null;
    }
}
