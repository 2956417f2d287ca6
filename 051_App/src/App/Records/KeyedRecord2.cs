/*
 * Sealed record type whose constructor passes its key and options unchanged to RecordBase2.
 */
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace App.Records {
    internal sealed class KeyedRecord2 : RecordBase2 {
        public KeyedRecord2(string key, RecordOptions options) : base(key, options) {
        }
    }
}
