/*
 * Reads and writes a caller-tagged element holding a digested-object type number, an optional OID,
 * an algorithm element and digest bits, in that order.
 */
namespace QueryRewriting
{
    internal sealed class ObjectDigestInfo
    {
        public int DigestedObjectType = 0;
        public string OtherObjectTypeId = null;

        public AsnElement DigestAlgorithm = new AsnElement();
        public byte[] ObjectDigest = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);

            this.DigestedObjectType = parser.ReadInteger();

            // The OID is taken only when the next tag is 0x06, and Encode writes it only when it
            // is non-null, so a missing OID stays missing.
            if (parser.PeekTag() == 0x06)
            {
                this.OtherObjectTypeId = parser.ReadObjectIdentifier();
            }

            this.DigestAlgorithm.k(parser);

            this.ObjectDigest = parser.ReadBitString();

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);

            builder.WriteEnumerated(this.DigestedObjectType);

            if (this.OtherObjectTypeId != null)
            {
                builder.WriteObjectIdentifier(this.OtherObjectTypeId);
            }

            this.DigestAlgorithm.B(builder);

            builder.WriteBitString(this.ObjectDigest);

            builder.EndElement();
        }

    }
}
