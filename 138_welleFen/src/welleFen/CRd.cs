/*
 * Plain holder of twelve public string fields that start empty, plus one Cmw created per instance.
 */
namespace welleFen
{
    sealed class CRd
    {
        public string p = "";
        public string s = "";
        public string m = "";
        public string L = "";
        public string A = "";
        public string i = "";
        public string f = "";
        public string R = "";
        public string Q = "";
        public string j = "";
        public string G = "";
        public string x = "";

        public Cmw bjq = new Cmw();
    }
#pragma warning restore 1591
}
