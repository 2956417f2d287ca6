/*
 * DMI subtype with two DfS<DMI> fields, K and D, which DMI.M does not copy.
 */
using jwo230I.sgN;

namespace jwo230I
{
    internal class DME : DMI
    {
        public DfS<DMI> K = new DfS<DMI>();
        public DfS<DMI> D = new DfS<DMI>();
    }
}
