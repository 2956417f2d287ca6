/*
 * Reads and writes the encapsulated content of a signed structure, several tag-selected value
 * choices, and the ContentData block shared by SignedPayload2 and DigestedData.
 * EncapsulatedTimestamp parses a timestamp payload when its content type is the timestamp-info
 * OID, and it also keeps the bytes it came from. The choice classes peek at the next tag to decide
 * which field to fill, and their writers emit whichever field is set.
 */
using System;

namespace QueryRewriting
{
    ///////////////////////////////////////////////////////////////////////
    internal sealed class EncapsulatedTimestamp
    {
        public string ContentType = "";
        public byte[] RawContent = null;

        public TimestampInfo TimestampContent = null; // 1.2.840.113549.1.9.16.1.4

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.ContentType = parser.ReadOid();

            // The [0] content is optional. Without it, both RawContent and TimestampContent stay
            // null and WriteTo writes only the OID.
            if (parser.HasMoreChildren()) // optional
            {
                parser.ExpectTag(0xA0); // specific class
                if ("1.2.840.113549.1.9.16.1.4".Equals(this.ContentType))
                {
                    parser.ExpectTag(4); // octet string
                    // RawContent is set from EndRawData after the parse, so for timestamp content
                    // both fields end up set.
                    parser.BeginRawData();
                    this.TimestampContent = new TimestampInfo();
                    this.TimestampContent.ReadFrom(parser);
                    this.RawContent = parser.EndRawData();
                    // Two EndElement calls close the OCTET STRING here and the [0] wrapper below.
                    parser.EndElement();
                }
                else
                {
                    this.RawContent = parser.ReadValueBytes();
                }
                parser.EndElement();
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(this.ContentType);

            // RawContent is checked first, so after ReadFrom the timestamp is written back from
            // RawContent. Changes to TimestampContent reach the output only if RawContent is set
            // to null.
            if (this.RawContent != null)
            {
                builder.BeginElement(0xA0); // specific class
                builder.WriteOctetString(this.RawContent);
                builder.EndElement();
            }
            else if (this.TimestampContent != null)
            {
                builder.BeginElement(0xA0); // specific class
                // When built from TimestampContent, the info is encoded inside an OCTET STRING
                // inside [0], the same nesting ReadFrom expects.
                builder.BeginElement(0x04); // octet string
                this.TimestampContent.WriteTo(builder);
                builder.EndElement();
                builder.EndElement();
            }

            builder.EndSequence();
        }
    } // class

    internal sealed class PrimitiveOrRaw
    {
        public PrimitiveValue Primitive = null;
        public byte[] Raw = null;

        // decode
        public void ReadFrom(Asn1Parser parser)
        {
            int tag = parser.ReadTag();
            // Implicit context tag 0x80 selects the raw bytes; any other tag is handed to
            // PrimitiveValue.
            if (tag == 0x80) // 128
            {
                this.Raw = parser.ReadValueBytes();
            }
            else
            {
                this.Primitive = new PrimitiveValue();
                this.Primitive.Y(parser);
            }
        }

        // encode
        public void WriteTo(Asn1Builder builder)
        {
            if (Raw != null)
                builder.WriteElement(0x80, this.Raw);
            else if (Primitive != null)
                this.Primitive.D(builder);
        }
    } // class

    internal sealed class ValueChoice
    {
        public PrimitiveValue Primitive = null;
        public byte[] Raw = null;

        public TaggedAlgorithm Tagged = null;

        public void ReadFrom(Asn1Parser parser)
        {
            // Tag 0x80 gives Raw, 0xA1 gives a TaggedAlgorithm read under that tag, and anything
            // else gives a PrimitiveValue.
            int tag = parser.ReadTag();
            if (tag == 0x80) // 128
            {
                this.Raw = parser.ReadValueBytes();
            }
            else if (tag == 0xA1)
            {
                this.Tagged = new TaggedAlgorithm();
                this.Tagged.ReadTagged(parser, tag);
            }
            else
            {
                this.Primitive = new PrimitiveValue();
                this.Primitive.Y(parser);
            }
        }

        public void WriteTo(Asn1Builder builder)
        {
            // Write precedence is Primitive, then Raw, then Tagged, unlike PrimitiveOrRaw, which
            // checks Raw first; with none set, nothing is written.
            if (Primitive != null)
                this.Primitive.D(builder);
            else if (this.Raw != null)
                builder.WriteElement(0x80, this.Raw);
            else if (this.Tagged != null)
                this.Tagged.WriteTagged(builder, 0xA1);
        }
    } // class

    internal sealed class TaggedAlgorithm
    {
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] Parameters = CryptoSettings.a;

        public void ReadTagged(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            Algorithm.Decode(parser);
            this.Parameters = parser.ReadBitString();

            // The element is opened with ExpectTag and closed with EndElement, like the other
            // tagged readers.
            parser.EndElement();
        }

        public void WriteTagged(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            Algorithm.Encode(builder);
            builder.WriteBitString(Parameters);

            builder.EndElement();
        }
    } // class

    internal sealed class ContentData
    {
        public string ContentType = "";
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public ByteBuffer2 Content = null; // is OCT STRING, OPTIONAL

        /// <summary>
        /// ReadFrom never sets IsConstructed, so it stays true unless a caller changes it. True
        /// selects the single 0x80 element in WriteTo, and false selects the [0] wrapper around an
        /// OCTET STRING.
        /// </summary>
        public bool IsConstructed = true;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.ContentType = parser.ReadOid();
            Algorithm.Decode(parser);

            if (parser.HasMoreChildren())
            {
                this.Content = new ByteBuffer2();
                // Bit 0x20 is the ASN.1 constructed flag. A constructed element is opened with
                // ExpectTag(0xA0), and each child's raw value is handed to the ByteBuffer2 in
                // turn. A primitive element contributes one raw value.
                if ((parser.ReadTag() & 0x20) == 0x20) // constructed
                {
                    parser.ExpectTag(0xA0);
                    while (parser.HasMoreChildren())
                    {
                        this.Content.q(parser.ReadRawValue());
                    }
                    parser.EndElement();
                }
                else
                {
                    this.Content.q(parser.ReadRawValue());
                }
            }
            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(this.ContentType);
            Algorithm.Encode(builder);

            // When Content is null, the optional content is left out entirely.
            if (this.Content != null)
            {
                if (this.IsConstructed)
                {
                    builder.WriteElement(0x80, this.Content.b());
                }
                else
                {
                    builder.BeginElement(0xA0);
                    builder.WriteOctetString(this.Content.b());
                    builder.EndElement();
                }
            }

            builder.EndSequence();
        }
    } // class

    ///////////////////////////////////////////////////////////////////////
}
