/*
 * Plain record of seven string fields, all starting empty, plus a UGl list E of child BMH entries.
 */
using System.Security;

namespace dno220A
{
    internal sealed class BMH {
        public string O = "";

        public string u = "";

        public string x = "";

        public string e = "";

        public string D = "";

        public string S = "";

        public string c = "";

        public UGl<BMH> E = new UGl<BMH>();
    }
}
