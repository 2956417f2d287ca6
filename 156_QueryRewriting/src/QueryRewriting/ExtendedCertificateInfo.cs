/*
 * Reads and writes the info part of an extended certificate: a SEQUENCE of an integer version, a
 * full X.509 certificate and a collection of attributes.
 */
using System;

namespace QueryRewriting
{
    /// <summary> Extended certificate info: version, certificate and attributes.</summary>
    internal sealed class ExtendedCertificateInfo
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            Version = parser.ReadInt32();

            Certificate.Decode(parser);
            Attributes.ReadEntries(parser);

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteInteger(Version);

            Certificate.Encode(builder);
            Attributes.WriteEntries(builder);

            builder.EndSequence();
        }

        public int Version = 0;
        public CertificateItem Certificate = new CertificateItem();
        /// <summary>
        /// The attribute certificate forms pass 48 here; this one passes 49, so these attributes
        /// are framed differently from theirs.
        /// </summary>
        public EntryCollection Attributes = new EntryCollection(49);		// 49 = 0x31 = SET

    }
}
