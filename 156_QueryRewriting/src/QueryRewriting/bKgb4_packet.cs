/*
 * Reads and writes three small ASN.1 SEQUENCE types: a version followed by ContentData, a set of
 * optional integers, and an AlgorithmIdentifier followed by a value. Each writer emits its fields
 * in the order its reader expects.
 */
using System;

namespace QueryRewriting
{
    ///////////////////////////////////////////////////////////////////////
    // CMS 1.2.840.113549.1.7.6 EncryptedData Content Type - RFC 2630 
    internal sealed class DigestedData
    {
        public int Version = 0;
        internal ContentData Content = new ContentData();

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Version = parser.ReadInt32();
            this.Content.ReadFrom(parser);

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(this.Version);
            this.Content.WriteTo(builder);

            builder.EndSequence();

        }
    } // class

    internal sealed class IntegerParameterSet
    {
        public int Version = 0;
        public int KeyBits = 0;
        public int Rounds = 0;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // The three integers are optional and must appear in this order: universal INTEGER
            // 0x02, then implicit context tags 0x80 and 0x81. Each check first asks
            // HasMoreChildren, so a short or empty SEQUENCE leaves the remaining fields at 0.
            if (parser.HasMoreChildren() && parser.ReadTag() == 0x02)
            {
                this.Version = parser.ReadInt32();
            }
            if (parser.HasMoreChildren() && parser.ReadTag() == 0x80)
            {
                this.KeyBits = parser.ReadInt32();
            }
            if (parser.HasMoreChildren() && parser.ReadTag() == 0x81)
            {
                this.Rounds = parser.ReadInt32();
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            // Zero or a negative value means absent. For example, KeyBits 0 writes no 0x80 element
            // and reading that output gives KeyBits 0 again; a Version of 0 is also omitted.
            if (this.Version > 0)
            {
                builder.WriteInteger(this.Version);
            }
            if (this.KeyBits > 0)
            {
                builder.WriteTaggedInteger(0x80, this.KeyBits);
            }
            if (this.Rounds > 0)
            {
                builder.WriteTaggedInteger(0x81, this.Rounds);
            }

            builder.EndSequence();
        }

    } // class

    internal sealed class AlgorithmAndParams
    {
        internal static byte[] CachedBytes;

        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] Parameters = CryptoSettings.a; // parameters

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Algorithm.Decode(parser);
            // TimestampInfo uses this type for the first part of its message imprint.
            this.Parameters = parser.ReadValueBytes();

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            this.Algorithm.Encode(builder);
            builder.WriteOctetString(this.Parameters);

            builder.EndSequence();
        }

    } // class

    ///////////////////////////////////////////////////////////////////////
}
