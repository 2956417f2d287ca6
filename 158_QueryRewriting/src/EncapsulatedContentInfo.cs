/*
 * Reads and writes a content-type OID with optional explicit [0] content. For the timestamp-token
 * content type, the OCTET STRING body is parsed into TimestampInfo and its bytes are also captured
 * as RawContent. Other types keep only the raw content.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
    internal sealed class EncapsulatedContentInfo
    {
        public string ContentType = "";
        public byte[] RawContent = null;
        public TimestampInfo ParsedContent = null;

        public void ReadEncapsulatedContent(AsnParser decoder)
        {
            decoder.BeginSequence();
            ContentType = decoder.ReadObjectIdentifier();
            if (decoder.HasMoreChildren())
            {
                decoder.BeginElement(160);

                // BeginRawData before the parse and EndRawData after it bracket the TimestampInfo
                // bytes, so RawContent holds exactly the bytes that were parsed.
                if (ContentType.Equals("1.2.840.113549.1.9.16.1.4"))
                {
                    decoder.BeginElement(4);
                    decoder.BeginRawData();
                    this.ParsedContent = new TimestampInfo();
                    this.ParsedContent.ReadTimestampInfo(decoder);
                    this.RawContent = decoder.EndRawData();
                    decoder.EndElement();
                }
                else
                    this.RawContent = decoder.ReadContent();
                decoder.EndElement();
            }
            decoder.EndSequence();
        }

        public void WriteEncapsulatedContent(AsnBuilder encoder)
        {
            encoder.BeginSequence();
            encoder.WriteObjectIdentifier(ContentType);
            // RawContent takes precedence, so after a read the captured bytes are written back
            // instead of re-encoding ParsedContent; ParsedContent is encoded only when RawContent
            // is null.
            if (this.RawContent != null)
            {
                encoder.BeginElement(160);
                encoder.WriteOctetString(this.RawContent);
                encoder.EndElement();
            }
            else if (this.ParsedContent != null)
            {
                encoder.BeginElement(160);
                encoder.BeginElement(4);
                this.ParsedContent.WriteTimestampInfo(encoder);
                encoder.EndElement();
                encoder.EndElement();
            }
            encoder.EndSequence();
        }
    }
}
