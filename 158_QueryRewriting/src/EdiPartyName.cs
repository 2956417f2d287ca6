/*
 * Keeps an optional name-assigner element and a party-name element as raw bytes inside one
 * caller-tagged element. The assigner is taken only when the first child has tag 0xA0; Encode
 * writes it only when it is non-null, then always writes PartyName.
 */
namespace QueryRewriting
{
    internal sealed class EdiPartyName
    {
        public byte[] NameAssigner = null;
        public byte[] PartyName = EmptyArrays.edg;

        public void Decode(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);
            if (parser.PeekTag() == 0xA0)
            {
                this.NameAssigner = parser.ReadRawElement();
            }

            this.PartyName = parser.ReadRawElement();
            parser.EndElement();
        }

        public void Encode(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);
            if (this.NameAssigner != null)
            {
                builder.WriteRawContent(this.NameAssigner);
            }

            builder.WriteRawContent(this.PartyName);
            builder.EndElement();
        }

    }
}
