/*
 * Reads and writes a holder as a sequence with up to three optional parts, tagged 0xA0, 0xA1 and
 * 0xA2, each kept in its own field. Decode looks for them only in that order, and Encode writes
 * only the non-null ones in the same order, so an empty sequence round-trips as all nulls.
 */
namespace QueryRewriting
{
    internal sealed class HolderSource
    {
        public DistinguishedName EntityName = null;

        public System.Collections.Generic.List<GeneralName> Entities = null;

        public ObjectDigestInfo Digest = null;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();

            // Each check also asks HasMoreChildren, so a short or empty sequence stops without
            // peeking past its end.
            if (parser.HasMoreChildren() && parser.PeekTag() == 0xA0)
            {
                this.EntityName = new DistinguishedName();
                this.EntityName.DecodeTagged(parser, 0xA0);
            }

            if (parser.HasMoreChildren() && parser.PeekTag() == 0xA1)
            {
                this.Entities = new System.Collections.Generic.List<GeneralName>();
                GeneralName.DecodeListTagged(parser, 0xA1, this.Entities);
            }

            if (parser.HasMoreChildren() && parser.PeekTag() == 0xA2)
            {
                this.Digest = new ObjectDigestInfo();
                this.Digest.Decode(parser, 0xA2);
            }

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();

            if (this.EntityName != null)
            {
                this.EntityName.EncodeTagged(builder, 0xA0);
            }

            if (this.Entities != null)
            {
                GeneralName.EncodeListTagged(this.Entities, 0xA1, builder);
            }

            if (this.Digest != null)
            {
                this.Digest.Encode(builder, 0xA2);
            }

            builder.EndSequence();
        }

    }
}
