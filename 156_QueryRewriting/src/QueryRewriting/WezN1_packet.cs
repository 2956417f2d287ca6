/*
 * Holds OID-named values and digest records as ASN.1 SEQUENCE readers and writers. NamedGroup
 * pairs an OID with an optional inner SEQUENCE of NamedValue items. Its static ReadAll and
 * WriteAll walk a run of groups inside an element the caller has already opened.
 * DigestAlgorithmInfo and the read-only DigestAndParams store a digest value followed by an
 * optional ParameterBlock.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    ///////////////////////////////////////////////////////////////////////
    internal sealed class DigestAndParams
    {
        public byte[] Digest = CryptoSettings.a;
        public ParameterBlock Parameters = null;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Digest = parser.ReadValueBytes();

            // Any element left after the digest is taken as a ParameterBlock; its tag is not
            // checked first.
            if (parser.HasMoreChildren())
            {
                this.Parameters = new ParameterBlock();
                this.Parameters.N(parser);
            }

            parser.EndSequence();
        }
    } // class

    ///////////////////////////////////////////////////////////////////////

    internal sealed class NamedValue
    {
        public string Name = "";
        public byte[] Data = CryptoSettings.a;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.Name = parser.ReadOid();
            // Data is read with ReadOctetString and written with WriteRawContent; keep these
            // paired, as the other OID-value classes do.
            this.Data = parser.ReadOctetString();

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(this.Name);

            builder.WriteRawContent(this.Data);

            builder.EndSequence();
        }
    } // class

    internal sealed class NamedGroup
    {
        public string GroupName = "";
        public List<NamedValue> Values = null;

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            this.GroupName = parser.ReadOid();
            // Values stays null when only the OID is present and becomes an empty list for an
            // empty inner SEQUENCE. WriteTo writes the inner SEQUENCE only when Values is
            // non-null, so both cases round-trip.
            if (parser.HasMoreChildren())
            {
                this.Values = new List<NamedValue>();

                parser.BeginSequence();

                while (parser.HasMoreChildren())
                {
                    NamedValue value = new NamedValue();
                    value.ReadFrom(parser);

                    Values.Add(value);
                }

                parser.EndSequence();
            }


            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(GroupName);
            if (this.Values != null)
            {
                builder.BeginSequence();
                for (int i = 0; i < this.Values.Count; i++)
                {
                    NamedValue value = this.Values[i];
                    value.WriteTo(builder);
                }
                builder.EndSequence();
            }

            builder.EndSequence();
        }

        /// <summary>
        /// This opens no container itself: the caller must already have entered the enclosing
        /// element. Groups are appended until it runs out of children.
        /// </summary>
        public static void ReadAll(Asn1Parser parser, List<NamedGroup> collection)
        {
            while (parser.HasMoreChildren())
            {
                NamedGroup group = new NamedGroup();
                group.ReadFrom(parser);

                collection.Add(group);
            }
        }

        public static void WriteAll(List<NamedGroup> collection, Asn1Builder builder)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                NamedGroup group = collection[i];
                group.WriteTo(builder);
            }
        }

    } // class

    ///////////////////////////////////////////////////////////////////////

    internal sealed class DigestAlgorithmInfo
    {
        public AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        public byte[] Digest = CryptoSettings.a;    // esscertid.certHash 
        public ParameterBlock Parameters = null;      // esscertid.issuerSerial

        public void ReadFrom(Asn1Parser parser)
        {
            parser.BeginSequence();

            // When the first element is not a SEQUENCE, the algorithm is taken as absent and a
            // fixed default OID is set. WriteTo always encodes Algorithm, so such input is written
            // back with the default OID present.
            if (parser.ReadTag() == 0x30) // params may be absent
            {
                this.Algorithm.Decode(parser);
            }
            else
            {
                this.Algorithm.AlgorithmOid = "2.16.840.1.101.3.4.2.1";
            }

            this.Digest = parser.ReadValueBytes(); // esscertid.certHash 

            // A trailing element, if any, is read as the ParameterBlock and is written back only
            // when non-null.
            if (parser.HasMoreChildren())
            {
                this.Parameters = new ParameterBlock();
                this.Parameters.N(parser);
            }

            parser.EndSequence();
        }

        public void WriteTo(Asn1Builder builder)
        {
            builder.BeginSequence();

            this.Algorithm.Encode(builder);
            builder.WriteOctetString(this.Digest);

            if (this.Parameters != null)
            {
                this.Parameters.I(builder);
            }

            builder.EndSequence();
        }

    } // class

    ///////////////////////////////////////////////////////////////////////
}
