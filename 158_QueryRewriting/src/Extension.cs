/*
 * Reads and writes one extension as a sequence of an OID, an optional critical flag and a value,
 * and provides helpers that read or write a whole list of extensions inside one element. The list
 * helpers use tag 48 unless a caller passes another tag.
 */
namespace QueryRewriting
{
    internal sealed class Extension
    {
        public string ExtnId = "";
        public bool Critical = false;
        public byte[] ExtnValue = EmptyArrays.edg;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.ExtnId = parser.ReadObjectIdentifier();
            // The critical flag is optional: only a 0x01 tag is read as a boolean, and otherwise
            // Critical stays false.
            int tag = parser.PeekTag();
            if (tag == 0x01)
            {
                this.Critical = parser.ReadBoolean();
            }
            else
            {
                this.Critical = false;
            }

            this.ExtnValue = parser.ReadContent();
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteObjectIdentifier(this.ExtnId);
            // Only a true flag is written, so a false flag decoded from the stream is not written
            // again on re-encode.
            if (this.Critical)
            {
                builder.WriteBoolean(true);
            }

            builder.WriteOctetString(this.ExtnValue);
            builder.EndSequence();
        }

        public static void DecodeList(AsnParser parser, System.Collections.Generic.List<Extension> list)
        {
            DecodeListTagged(parser, 48, list);
        }

        /// <summary>
        /// Items are appended to the caller's list, so a non-empty list keeps its old entries ahead
        /// of the new ones.
        /// </summary>
        public static void DecodeListTagged(AsnParser parser, int tag, System.Collections.Generic.List<Extension> list)
        {
            parser.BeginElement(tag);
            while (parser.HasMoreChildren())
            {
                Extension item = new Extension();
                item.Decode(parser);
                list.Add(item);
            }

            parser.EndElement();
        }

        public static void EncodeList(System.Collections.Generic.List<Extension> list, AsnBuilder builder)
        {
            EncodeListTagged(list, 48, builder);
        }

        public static void EncodeListTagged(System.Collections.Generic.List<Extension> list, int tag, AsnBuilder builder)
        {
            builder.BeginElement(tag);
            int index = 0;
            while (index < list.Count)
            {
                Extension item = list[index];
                item.Encode(builder);
                index++;
            }

            builder.EndElement();
        }

    }
}
