using System.Collections.Generic;
using System.Security.Cryptography;

namespace Ciphers
{
    /// <summary>
    /// Abstract base whose subclasses supply Combine, Split, CreateKey and ImportKey, sharing the
    /// two BigNumber key fields and the IsReady flag.
    /// </summary>
    internal abstract class KeyWrapAlgorithm : AsymmetricAlgorithm
    {
        internal sealed class KeyPayload
        {
            internal int Length;
            internal byte[] Data;
        }
        internal BigNumber PrimaryKey;
        internal BigNumber SecondaryKey;
        internal bool IsReady;
        public abstract byte[] Combine(byte[][] p0);
        public abstract byte[][] Split(byte[] p0);
        public abstract KeyStore CreateKey(bool p0);
        public abstract void ImportKey(KeyStore p0);
        /// <summary>
        /// Ignores its argument, so XML input never changes the key fields or IsReady.
        /// </summary>
        public override void FromXmlString(string b)
        {
        }
        public override string ToXmlString(bool b)
        {
            // The result comes only from fixed StringTable arguments, never from b or the key
            // fields.
            IEnumerable<char> c=StringTable.DecodeString(1115147794, 0, null);
            return (string)c;
        }
        protected KeyWrapAlgorithm()
        {
        }
    }
}
