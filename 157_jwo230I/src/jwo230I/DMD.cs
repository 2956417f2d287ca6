/*
 * Data-only type with no methods: it holds a DfS of further DMD objects, two fgH values over
 * strings, three strings and one more DMD reference.
 */
using jwo230I.Ioh;
using jwo230I.mvW;
using jwo230I.sgN;

namespace jwo230I
{
    internal class DMD
    {
        public DfS<DMD> t = new DfS<DMD>();

        public fgH<string, string> S = new fgH<string, string>();

        public fgH<string, string> A = new fgH<string, string>();

        public string g = null;

        public string m = "";

        public string b = "";

        public DMD B = null;
    }
}
