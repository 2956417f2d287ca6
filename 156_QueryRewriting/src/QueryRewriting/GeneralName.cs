/*
 * Represents one GeneralName CHOICE. Decode reads the next context tag and fills exactly one of
 * nine fields; Encode writes the first non-null field in declaration order. Simple forms are
 * stored as strings and the registered ID as an OID string. Other name, X.400 address, directory
 * name and EDI party name go to their own classes. The static list helpers read or write a run of
 * names inside one element, a SEQUENCE (48) by default, as issuer and holder fields need.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary> GeneralName as defined in RFC 2459</summary>
    internal sealed class GeneralName
    {
        public void Decode(Asn1Parser parser)
        {
            // Primitive forms use 128 plus the CHOICE number: 129 = [1], 130 = [2], 134 = [6], 135
            // = [7], 136 = [8]. Constructed forms use 160 plus the number, for example 164 = [4].
            int genNameTag = parser.ReadTag();
            switch (genNameTag)
            {
                case 160:
                    OtherName = new OtherName();
                    OtherName.Decode(parser, genNameTag);
                    break;
                case 129:
                    Rfc822Name = parser.ReadUtf8String();
                    break;
                case 130:
                    DnsName = parser.ReadUtf8String();
                    break;
                case 163:
                    X400Address = new OrAddress();
                    X400Address.Decode(parser, genNameTag);
                    break;
                case 164:
                    // The directory name is explicitly tagged. The [4] wrapper is entered and
                    // closed here around an ordinary name, which ResponderX509Name reads.
                    parser.ExpectTag(genNameTag);
                    DirectoryName = new ResponderX509Name();
                    DirectoryName.Decode(parser);
                    parser.EndElement();
                    break;
                case 165:
                    EdiPartyName = new EdiPartyName();
                    EdiPartyName.Decode(parser, genNameTag);
                    break;
                case 134:
                    UniformResourceIdentifier = parser.ReadUtf8String();
                    break;
                case 135:
                    // The IP address is read with ReadAnyString, so it is kept as a string rather
                    // than as an octet array.
                    IpAddress = parser.ReadAnyString();
                    break;
                case 136:
                    RegisteredId = parser.ReadOid();
                    break;
                default:
                    // Any other tag throws, so one unsupported name aborts the whole DecodeList
                    // that contains it.
                    throw new PgpException(446, "Unsupported GeneralName tag " + genNameTag);
            }
        }

        public void Encode(Asn1Builder builder)
        {
            // If several fields were set in code, only the first in this order is written and the
            // rest are ignored.
            if (OtherName != null)
            {
                OtherName.Encode(builder, 160);
            }
            else if (Rfc822Name != null)
            {
                // String forms pass through StringHelper2.al and go out as one element under the
                // form's own tag.
                builder.WriteElement(129, StringHelper2.al(Rfc822Name));
            }
            else if (DnsName != null)
            {
                builder.WriteElement(130, StringHelper2.al(DnsName));
            }
            else if (X400Address != null)
            {
                X400Address.Encode(builder, 163);
            }
            else if (DirectoryName != null)
            {
                // Mirrors Decode by wrapping the name in an explicit [4] element.
                builder.BeginElement(164);
                DirectoryName.Encode(builder);
                builder.EndElement();
            }
            else if (EdiPartyName != null)
            {
                EdiPartyName.Encode(builder, 165);
            }
            else if (UniformResourceIdentifier != null)
            {
                builder.WriteElement(134, StringHelper2.al(UniformResourceIdentifier));
            }
            else if (IpAddress != null)
            {
                builder.WriteElement(135, StringHelper2.al(IpAddress));
            }
            else if (RegisteredId != null)
            {
                builder.WriteTaggedOid(136, RegisteredId);
            }
            else
            {
                throw new PgpException(445, "GeneralName must be specified.");
            }
        }

        public static void DecodeList(Asn1Parser parser, List<GeneralName> aset)
        {
            DecodeList(parser, 48, aset);
        }

        /// <summary>
        /// Names are appended in input order. If one name throws, the list keeps the names read
        /// before it.
        /// </summary>
        public static void DecodeList(Asn1Parser parser, int tag, List<GeneralName> aset)
        {
            parser.ExpectTag(tag);

            while (parser.HasMoreChildren())
            {
                GeneralName gn = new GeneralName();
                gn.Decode(parser);
                aset.Add(gn);
            }

            parser.EndElement();
        }

        public static void EncodeList(List<GeneralName> aset, Asn1Builder builder)
        {
            EncodeList(aset, 48, builder);
        }

        /// <summary>
        /// The tag is a parameter because Holder writes its names directly under [1] (161) instead
        /// of a SEQUENCE.
        /// </summary>
        public static void EncodeList(List<GeneralName> aset, int tag, Asn1Builder builder)
        {
            builder.BeginElement(tag);				// Sequence normally

            for (int i = 0; i < aset.Count; i++)
            {
                GeneralName gn = aset[i];
                gn.Encode(builder);
            }

            builder.EndElement();
        }

        /// <summary>
        /// Decode sets only one of these fields, and Encode reads only the first non-null one.
        /// </summary>
        public OtherName OtherName = null;	// [0] otherName
        public String Rfc822Name = null;	// [1] rfc822Name
        public String DnsName = null; // [2] dNSName
        public OrAddress X400Address = null;	// [3] x400Address
        public ResponderX509Name DirectoryName = null;	// [4] directoryName
        public EdiPartyName EdiPartyName = null;	// [5] ediPartyName
        public String UniformResourceIdentifier = null;	// [6] uniformResourceIdentifier
        public String IpAddress = null;	// [7] iPAddress
        public String RegisteredId = null;	// [8] registeredID
    }
}
