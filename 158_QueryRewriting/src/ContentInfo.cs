/*
 * Reads and writes a content-type OID followed by an explicit [0] wrapper whose body depends on
 * that OID: data bytes, SignedData, EnvelopedData or EncryptedData. On read, one content field is
 * filled, and any other OID raises As4Exception 446. On write, the first non-null field in the
 * order RawContent, SignedData, EnvelopedData, EncryptedData is emitted; ContentType is written as
 * stored and is not compared with that field.
 */
using System;

namespace QueryRewriting
{
    internal sealed class ContentInfo
    {
        public string ContentType = "";
        public byte[] RawContent = null;
        public SignedData SignedData = null;
        public EnvelopedData EnvelopedData = null;
        public EncryptedData EncryptedData = null; 
    
        public void ReadContentInfo(AsnParser d)
        {
            d.BeginSequence();
            this.ContentType = d.ReadObjectIdentifier();

            d.BeginElement(160);
            // For the data type, tag 36 is the constructed OCTET STRING form, whose segments are
            // read child by child into a BufferUtils; a primitive OCTET STRING is read in one
            // call.
            if (this.ContentType.Equals("1.2.840.113549.1.7.1"))
            {
                if (d.PeekTag() == 36)
                {
                    BufferUtils buffer = new BufferUtils();
                    d.BeginElement(36);
                    while (d.HasMoreChildren())
                        buffer.P(d.ReadRawContent());
                    d.EndElement();
                    this.RawContent = buffer.u();
                }
                else
                    this.RawContent = d.ReadRawContent();
            }
            else if (this.ContentType.Equals("1.2.840.113549.1.7.2"))
            {
                this.SignedData = new SignedData();
                this.SignedData.ReadSignedData(d);
            }
            else if (this.ContentType.Equals("1.2.840.113549.1.7.3"))
            {
                this.EnvelopedData = new EnvelopedData();
                this.EnvelopedData.ReadEnvelopedData(d);
            }
            else if (this.ContentType.Equals("1.2.840.113549.1.7.6"))
            {
                this.EncryptedData = new EncryptedData();
                this.EncryptedData.ReadEncryptedData(d);
            }
            else
            {
                throw new As4Exception(446, "Unsupported ContentInfo.contentType " + this.ContentType);
            }
            d.EndElement();
        
            d.EndSequence();
        }
        
        public void WriteContentInfo(AsnBuilder d)
        {
            d.BeginSequence();
            d.WriteObjectIdentifier(this.ContentType);
            
            d.BeginElement(160);
            {
                // Raw content is always written as a single primitive OCTET STRING, even if it was
                // read in segmented form.
                if (this.RawContent != null)
                    d.WriteOctetString(this.RawContent);
                else if (this.SignedData != null)
                    this.SignedData.WriteSignedData(d);
                else if (this.EnvelopedData != null)
                    this.EnvelopedData.WriteEnvelopedData(d);
                else if (this.EncryptedData != null)
                    this.EncryptedData.WriteEncryptedData(d);
                else
                    throw new As4Exception(445, "SignedData must be specified.");
            }
            d.EndElement();
            
            d.EndSequence();
        }        
    }
}
