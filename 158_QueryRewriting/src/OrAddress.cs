/*
 * Keeps a caller-tagged element's children as raw bytes: a required first element, then an
 * optional one with tag 48 and another with tag 49, each checked once and in that order. Encode
 * writes back whichever optional parts are non-null after Address, so the decoded order is
 * preserved.
 */
namespace QueryRewriting
{
    internal sealed class OrAddress
    {
        public byte[] Address = EmptyArrays.edg;
        public byte[] Secondary = null;
        public byte[] Tertiary = null;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);
            this.Address = parser.ReadRawElement();
            if (parser.HasMoreChildren() && parser.PeekTag() == 48)
            {
                this.Secondary = parser.ReadRawElement();
            }

            if (parser.HasMoreChildren() && parser.PeekTag() == 49)
            {
                this.Tertiary = parser.ReadRawElement();
            }
            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);
            builder.WriteRawContent(this.Address);
            if (this.Secondary != null)
            {
                builder.WriteRawContent(this.Secondary);
            }

            if (this.Tertiary != null)
            {
                builder.WriteRawContent(this.Tertiary);
            }

            builder.EndElement();
        }

    }
}
