/*
 * Reads and writes, under a caller-chosen tag, a version, PbeParameters, an encryption scheme
 * element and the payload OCTET STRING in that fixed order. RecipientInfoChoice uses it under tag
 * 162. Version starts at 4 and is replaced by the decoded value.
 */
using System;

namespace QueryRewriting
{
    internal sealed class PbeEnvelope
    {
        public int Version = 4;
        public PbeParameters KeyDerivation = new PbeParameters();
        public AsnElement EncryptionScheme = new AsnElement();
        public byte[] Payload = EmptyArrays.edg;

        public void ReadPbeEnvelope(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Version = a.DecodeInteger();
            this.KeyDerivation.ReadPbeParameters(a);
            this.EncryptionScheme.k(a);
            this.Payload = a.ReadOctetString();
            a.EndElement();
        }

        public void WritePbeEnvelope(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            a.WriteInteger(this.Version);
            this.KeyDerivation.WritePbeParameters(a);
            this.EncryptionScheme.B(a);
            a.WriteOctetString(this.Payload);
            a.EndElement();
        }
    }
}
