/*
 * Holds thirteen public string fields and no behavior; each field starts as an empty string, so a
 * new instance has no null fields.
 */
namespace ralriRen
{
    internal sealed class Bnx
    {
        public string h = "";
        public string l = "";
        public string G = "";
        public string D = "";
        public string w = "";
        public string C = "";
        public string R = "";
        public string t = "";
        public string q = "";
        public string M = "";
        public string K = "";
        public string j = "";
        public string f = "";
    }
}
