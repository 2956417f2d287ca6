/*
 * Reads and writes a sequence of a version integer, a full Certificate and an attribute set built
 * with 49, in that fixed order. Decode always overwrites Version, and TaggedCertificate holds one
 * of these as its body.
 */
namespace QueryRewriting
{
    internal sealed class VersionedCertificate
    {
        public int Version = 0;
        public Certificate Content = new Certificate();
        public AttributeSet3 TaggedValue = new AttributeSet3(49);

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Version = parser.DecodeInteger();
            this.Content.Decode(parser);
            this.TaggedValue.ReadAttributes(parser);
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteInteger(this.Version);
            this.Content.Encode(builder);
            this.TaggedValue.WriteAttributes(builder);
            builder.EndSequence();
        }

    }
}
