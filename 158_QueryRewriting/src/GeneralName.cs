/*
 * Represents one general name as a set of nullable fields, of which Decode fills exactly one,
 * chosen by the next tag; list helpers read or write many names inside one element. Encode checks
 * the fields in declaration order and writes the first non-null one, so when two fields are set
 * only the earlier is written. String forms go out through WriteElement under their context tag
 * after passing through StringHelper.qr, while structured forms delegate to their own Decode and
 * Encode with the same tag.
 */
namespace QueryRewriting
{
    internal sealed class GeneralName
    {
        public OtherNameValue OtherName = null;
        public string Rfc822Name = null;
        public string DnsName = null;
        public OrAddress X400Address = null;
        public MBD DirectoryName = null;
        public EdiPartyName EdiParty = null;
        public string UniformResourceId = null;
        public string IpAddress = null;
        public string RegisteredId = null;

        public void Decode(AsnParser parser)
        {
            // Context tags 0x81, 0x82 and 0x86 hold text read with ReadIA5String, 0x87 is read as
            // ASCII and 0x88 as an OID, while 0xA0, 0xA3 and 0xA5 hand the element to their own
            // types.
            int tag = parser.PeekTag();
            int choice = tag;
            switch (choice)
            {
                case 0xA0:
                    this.OtherName = new OtherNameValue();
                    this.OtherName.Decode(parser, tag);
                    break;
                case 0x81:
                    this.Rfc822Name = parser.ReadIA5String();
                    break;
                case 0x82:
                    this.DnsName = parser.ReadIA5String();
                    break;
                case 0xA3:
                    this.X400Address = new OrAddress();
                    this.X400Address.Decode(parser, tag);
                    break;
                case 0xA4:
                    // The directory name is the only form whose wrapper element is opened and
                    // closed here rather than inside its own type.
                    parser.BeginElement(tag);
                    this.DirectoryName = new MBD();
                    this.DirectoryName.r(parser);
                    parser.EndElement();
                    break;
                case 0xA5:
                    this.EdiParty = new EdiPartyName();
                    this.EdiParty.Decode(parser, tag);
                    break;
                case 0x86:
                    this.UniformResourceId = parser.ReadIA5String();
                    break;
                case 0x87:
                    this.IpAddress = parser.ReadAsciiString();
                    break;
                case 0x88:
                    this.RegisteredId = parser.ReadObjectIdentifier();
                    break;
                // Any other tag, such as the unlisted 0x84, stops decoding with error 446 and
                // leaves every field null.
                default:
                    throw new As4Exception(446, "Unsupported GeneralName tag " + tag);
            }
        }

        public void Encode(AsnBuilder builder)
        {
            if (this.OtherName != null)
            {
                this.OtherName.Encode(builder, 0xA0);
            }
            else if (this.Rfc822Name != null)
            {
                builder.WriteElement(0x81, StringHelper.qr(this.Rfc822Name));
            }
            else if (this.DnsName != null)
            {
                builder.WriteElement(0x82, StringHelper.qr(this.DnsName));
            }
            else if (this.X400Address != null)
            {
                this.X400Address.Encode(builder, 0xA3);
            }
            else if (this.DirectoryName != null)
            {
                builder.BeginElement(0xA4);
                this.DirectoryName.N(builder);
                builder.EndElement();
            }
            else if (this.EdiParty != null)
            {
                this.EdiParty.Encode(builder, 0xA5);
            }
            else if (this.UniformResourceId != null)
            {
                builder.WriteElement(0x86, StringHelper.qr(this.UniformResourceId));
            }
            else if (this.IpAddress != null)
            {
                builder.WriteElement(0x87, StringHelper.qr(this.IpAddress));
            }
            else if (this.RegisteredId != null)
            {
                // RegisteredId is written with its own tagged-OID call rather than with
                // WriteElement.
                builder.WriteTaggedObjectIdentifier(0x88, this.RegisteredId);
            }
            else
            {
                throw new As4Exception(445, "GeneralName must be specified.");
            }
        }

        public static void DecodeList(AsnParser parser, System.Collections.Generic.List<GeneralName> list)
        {
            DecodeListTagged(parser, 48, list);
        }

        /// <summary>
        /// Names are appended to the caller's list until the element has no more children. An empty
        /// element adds nothing, and a bad child throws partway through, leaving the names decoded
        /// before it in the list.
        /// </summary>
        public static void DecodeListTagged(AsnParser parser, int tag, System.Collections.Generic.List<GeneralName> list)
        {
            parser.BeginElement(tag);
            while (parser.HasMoreChildren())
            {
                GeneralName item = new GeneralName();
                item.Decode(parser);
                list.Add(item);
            }

            parser.EndElement();
        }

        public static void EncodeList(System.Collections.Generic.List<GeneralName> list, AsnBuilder builder)
        {
            EncodeListTagged(list, 48, builder);
        }

        /// <summary>
        /// Writes the list in index order; an empty list gives an empty element.
        /// </summary>
        public static void EncodeListTagged(System.Collections.Generic.List<GeneralName> list, int tag, AsnBuilder builder)
        {
            builder.BeginElement(tag);
            int index = 0;
            while (index < list.Count)
            {
                GeneralName item = list[index];
                item.Encode(builder);
                index++;
            }

            builder.EndElement();
        }

    }
}
