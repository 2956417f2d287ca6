/*
 * Reads and writes, under a caller-chosen tag, a version, an optional [0] originator element, a
 * key-encryption algorithm element and the encrypted key OCTET STRING. RecipientInfoChoice uses it
 * under tag 163.
 */
using System;

namespace QueryRewriting
{
    internal sealed class RecipientInfo
    {
        public int Version = 0;
        public AsnElement OriginatorIdentifier = null;
        public AsnElement KeyEncryptionAlgorithm = new AsnElement();
        public byte[] EncryptedKey = EmptyArrays.edg;

        public void ReadRecipientInfo(AsnParser a, int tag)
        {
            a.BeginElement(tag);
            this.Version = a.DecodeInteger();
            // The originator is read only when tag 160 follows the version. OriginatorIdentifier
            // stays null otherwise, and write emits it under 160 only when non-null.
            if (a.PeekTag() == 160)
            {
                this.OriginatorIdentifier = new AsnElement();
                this.OriginatorIdentifier.j(a, 160);
            }
            this.KeyEncryptionAlgorithm.k(a);
            this.EncryptedKey = a.ReadOctetString();
            a.EndElement();
        }

        public void WriteRecipientInfo(AsnBuilder a, int tag)
        {
            a.BeginElement(tag);
            a.WriteInteger(this.Version);
            if (this.OriginatorIdentifier != null)
                this.OriginatorIdentifier.L(a, 160);
            this.KeyEncryptionAlgorithm.B(a);
            a.WriteOctetString(this.EncryptedKey);
            a.EndElement();
        }        
    }
}
