/*
 * Holds public mutable fields with defaults: A and bjb start as new UBW and UBn objects, J as "*"
 * and g as null. The other strings start empty, X and bja start true, and the remaining flags
 * start false.
 */
namespace dorvaTor {
    sealed class UUo {
        public UBW A = new UBW();
        public bool V = false;
        public bool X = true;
        public bool biz = false;
        public bool bja = true;
        public UBn bjb = new UBn();
        public string g = null;
        public string u = "";
        public string M = "";
        public string J = "*";
        public string p = "";
        public bool G = false;
        public string O = "";
        public string K = "";
        public string L = "";
        public string w = "";
        public string C = "";
        public string F = "";
        public string Y = "";
        public string b = "";
        public string S = "";
    }
}
