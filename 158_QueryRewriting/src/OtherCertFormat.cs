/*
 * Reads and writes a caller-tagged element made of a format OID followed by one element kept as
 * raw bytes, so any content after the OID passes through unchanged.
 */
namespace QueryRewriting
{
    internal sealed class OtherCertFormat
    {
        public string FormatId = "";
        public byte[] Data = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);
            this.FormatId = parser.ReadObjectIdentifier();

            this.Data = parser.ReadRawElement();

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);
            builder.WriteObjectIdentifier(this.FormatId);

            builder.WriteRawContent(this.Data);
            builder.EndElement();
        }

    }
}
