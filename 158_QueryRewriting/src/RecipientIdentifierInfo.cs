/*
 * Reads and writes a SEQUENCE of a version, an ImplicitKeyChoice, a key-encryption algorithm
 * element and the encrypted key in a fixed order with no optional parts. RecipientInfoChoice
 * selects it when the next tag is 48, a universal SEQUENCE.
 */
using System;

namespace QueryRewriting
{
    internal sealed class RecipientIdentifierInfo
    {
        public void ReadRecipientIdentifierInfo(AsnParser a)
        {
            a.BeginSequence();
            this.Version = a.DecodeInteger();
            RecipientKey.ReadImplicitKeyChoice(a);
            KeyEncryptionAlgorithm.k(a);
            EncryptedKey = a.ReadContent();
            a.EndSequence();
        }

        public void WriteRecipientIdentifierInfo(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteInteger(this.Version);
            RecipientKey.WriteImplicitKeyChoice(a);
            KeyEncryptionAlgorithm.B(a);
            a.WriteOctetString(EncryptedKey);
            a.EndSequence();
        }

        public int Version = 0;
        public ImplicitKeyChoice RecipientKey = new ImplicitKeyChoice();
        public AsnElement KeyEncryptionAlgorithm = new AsnElement();
        public byte[] EncryptedKey = EmptyArrays.edg;
    }
}
