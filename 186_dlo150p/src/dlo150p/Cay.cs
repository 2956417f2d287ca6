/*
 * Plain data holder: twelve public string fields, each starting empty, plus a CyB map in bwf; it
 * has no behaviour of its own.
 */
namespace dlo150p
{
    using System.Runtime.CompilerServices;
    internal sealed class Cay
    {
        public string r = "";
        public string b = "";
        public string d = "";
        public string e = "";
        public string w = "";
        public string x = "";
        public string J = "";
        public string o = "";
        public string s = "";
        public string i = "";
        public string p = "";
        public string k = "";
        public CyB bwf = new CyB();

        public Cay()
        {
        }
    }
}
