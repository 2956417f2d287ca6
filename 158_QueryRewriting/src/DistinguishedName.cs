/*
 * Reads and writes a tagged element that holds a list of general names, an integer content value
 * and an optional trailing bit string. Decode and Encode use tag 48, while the Tagged variants let
 * callers such as HolderSource and V2IssuerForm use 0xA0.
 */
namespace QueryRewriting
{
    internal sealed class DistinguishedName
    {
        public System.Collections.Generic.List<GeneralName> Names = new System.Collections.Generic.List<GeneralName>();
        public byte[] RawBytes = EmptyArrays.edg;
        public byte[] Extra = null;

        public void Decode(AsnParser parser)
        {
            DecodeTagged(parser, 48);
        }

        public void DecodeTagged(AsnParser parser, int tag)
        {
            parser.BeginElement(tag);

            GeneralName.DecodeList(parser, this.Names);

            this.RawBytes = parser.ReadContent();

            // Extra is read only when a child remains after RawBytes, and Encode writes it only
            // when it is not null, so whether it is present survives a round trip.
            if (parser.HasMoreChildren())
            {
                this.Extra = parser.ReadBitString();
            }

            parser.EndElement();
        }

        public void Encode(AsnBuilder builder)
        {
            EncodeTagged(builder, 48);
        }

        public void EncodeTagged(AsnBuilder builder, int tag)
        {
            builder.BeginElement(tag);

            GeneralName.EncodeList(this.Names, builder);

            builder.WriteInteger(this.RawBytes);

            if (this.Extra != null)
            {
                builder.WriteBitString(this.Extra);
            }

            builder.EndElement();
        }

        public void AddDirectoryName(System.Collections.Generic.List<AttributeSet> attributes)
        {
            GeneralName name = new GeneralName();
            name.DirectoryName = new MBD();
            name.DirectoryName.H = attributes;

            this.Names.Add(name);
        }

    }
}
