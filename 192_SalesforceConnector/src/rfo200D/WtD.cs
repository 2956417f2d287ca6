/*
 * Holds five public string fields and has no behavior.
 */
using System.Security.Cryptography;
using EvdeFen.Sdk;

namespace rfo200D{
   internal sealed class WtD {
        public string L;
        public string d;
        public string a;
        public string q;
        public string w;
    }
}
