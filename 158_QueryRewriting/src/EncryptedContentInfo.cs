/*
 * Reads and writes a content-type OID, an encryption algorithm element and optional encrypted
 * content collected in a BufferUtils. EncryptedContent is null when the content is absent, and
 * write then emits nothing for it.
 */
namespace QueryRewriting
{
    internal sealed class EncryptedContentInfo
    {
        public void ReadEncryptedContentInfo(AsnParser a)
        {
            a.BeginSequence();
            ContentType = a.ReadObjectIdentifier();
            this.ContentEncryptionAlgorithm.k(a);
            if (a.HasMoreChildren())
            {
                this.EncryptedContent = new BufferUtils();
                // Bit 32 marks a constructed encoding. The content is then read as a [0] wrapper
                // of OCTET STRING segments, each passed to P; otherwise a single value is read.
                if ((a.PeekTag() & 32) == 32)
                {
                    a.BeginElement(160);
                    while (a.HasMoreChildren())
                        this.EncryptedContent.P(a.ReadOctetString());
                    a.EndElement();
                }
                else
                    this.EncryptedContent.P(a.ReadOctetString());
            }
            a.EndSequence();
        }

        public void WriteEncryptedContentInfo(AsnBuilder a)
        {
            a.BeginSequence();
            a.WriteObjectIdentifier(ContentType);
            this.ContentEncryptionAlgorithm.B(a);
            if (this.EncryptedContent != null)
            {
                // UseImplicitTag defaults to true and writes one primitive [0] element (tag 128).
                // False writes a constructed [0] wrapper around an OCTET STRING.
                if (UseImplicitTag)
                    a.WriteElement(128, this.EncryptedContent.u());
                else
                {
                    a.BeginElement(160);
                    a.WriteOctetString(this.EncryptedContent.u());
                    a.EndElement();
                }
            }
            a.EndSequence();
        }

        public string ContentType = "";
        public AsnElement ContentEncryptionAlgorithm = new AsnElement();
        public BufferUtils EncryptedContent = null;
        public bool UseImplicitTag = true;
    }
}
