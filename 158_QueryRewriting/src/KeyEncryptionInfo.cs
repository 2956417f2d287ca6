/*
 * Reads and writes a SEQUENCE of a KeyChoice followed by the encrypted key OCTET STRING.
 * KeyAgreementInfo reads and writes a list of these in order.
 */
namespace QueryRewriting
{
    internal sealed class KeyEncryptionInfo
    {
        public KeyChoice Choice = new KeyChoice();
        public byte[] EncryptedKey = EmptyArrays.edg;

        public void ReadKeyEncryptionInfo(AsnParser a)
        {
            a.BeginSequence();
            this.Choice.ReadKeyChoice(a);
            this.EncryptedKey = a.ReadContent();
            a.EndSequence();
        }

        public void WriteKeyEncryptionInfo(AsnBuilder a)
        {
            a.BeginSequence();
            this.Choice.WriteKeyChoice(a);
            a.WriteOctetString(EncryptedKey);
            a.EndSequence();
        }        
    }
}
