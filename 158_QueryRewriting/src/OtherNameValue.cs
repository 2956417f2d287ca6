/*
 * Reads and writes a caller-tagged element holding a type OID and one value element kept as raw
 * bytes; Encode writes them back in the same order.
 */
namespace QueryRewriting
{
    internal sealed class OtherNameValue
    {
        public string TypeId = "";
        public byte[] Value = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);
            this.TypeId = parser.ReadObjectIdentifier();

            this.Value = parser.ReadRawElement();

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);
            builder.WriteObjectIdentifier(this.TypeId);
            builder.WriteRawContent(this.Value);
            builder.EndElement();
        }

    }
}
