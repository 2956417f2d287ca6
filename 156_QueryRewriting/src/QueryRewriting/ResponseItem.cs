/*
 * Reads and writes one revoked-certificate entry: a SEQUENCE of serial number, revocation time and
 * an optional extensions list.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary> Revoked certificate entry: serial number, revocation time and optional extensions.</summary>
    internal sealed class ResponseItem
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            SerialNumber = parser.ReadValueBytes();
            // ReadTimeString is used, as in CertificateValidity, and the time is written back from
            // the stored string.
            RevocationDate = parser.ReadTimeString();

            // Any element after the time is read as the extensions SEQUENCE. Extensions stays null
            // when nothing follows, and Encode then omits it.
            if (parser.HasMoreChildren())
            {
                Extensions = new List<ExtensionItem>();
                ExtensionItem.DecodeList(parser, Extensions);
            }
            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteIntegerBytes(SerialNumber);
            builder.WriteTimeString(RevocationDate);
            if (Extensions != null)
            {
                ExtensionItem.EncodeList(Extensions, builder);
            }

            builder.EndSequence();
        }

        public byte[] SerialNumber = CryptoSettings.a;
        public String RevocationDate = "";
        public List<ExtensionItem> Extensions = null;
    }
}
