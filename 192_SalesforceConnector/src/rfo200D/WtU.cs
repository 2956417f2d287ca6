/*
 * Holds an XAD and a string in public fields, with no behavior.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using EvdeFen.Sdk;

namespace rfo200D{
   internal sealed class WtU {
        public XAD V;
        public string q;
    }
}
