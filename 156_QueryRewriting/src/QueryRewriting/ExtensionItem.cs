/*
 * Reads and writes certificate extensions. One extension is a SEQUENCE of an OID, an optional
 * critical flag and a value OCTET STRING. The static helpers read or write a whole list inside one
 * element, a SEQUENCE (48) by default. The list decoder appends to a list the caller has already
 * created, and the encoder writes items in list order.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Extension ::= SEQUENCE {
    ///     extnID      OBJECT IDENTIFIER,
    ///     critical    BOOLEAN DEFAULT FALSE,
    ///     extnValue   OCTET STRING }
    /// </summary>
    internal sealed class ExtensionItem
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();
            ExtensionOid = parser.ReadOid();

            int sTag = parser.ReadTag();
            // The flag is present only as a BOOLEAN (1). Any other tag means the default of false,
            // and the tag is left for the value.
            if (sTag == 1)
            {
                Critical = parser.ReadBoolean();
            }
            else
            {
                Critical = false;
            }

            Value = parser.ReadValueBytes();
            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteOidString(ExtensionOid);

            // False is never written, matching DEFAULT FALSE. An explicit false in the input is
            // therefore dropped on re-encoding.
            if (Critical)
            {
                builder.WriteBoolean(true);
            }

            builder.WriteOctetString(Value);

            builder.EndSequence();
        }

        public static void DecodeList(Asn1Parser parser, List<ExtensionItem> aset)
        {
            DecodeList(parser, 48, aset);
        }

        /// <summary>
        /// Items are appended, so decoding into a non-empty list keeps its earlier entries.
        /// </summary>
        public static void DecodeList(Asn1Parser parser, int tag, List<ExtensionItem> aset)
        {
            parser.ExpectTag(tag);

            while (parser.HasMoreChildren())
            {
                ExtensionItem extension = new ExtensionItem();
                extension.Decode(parser);
                aset.Add(extension);
            }

            parser.EndElement();
        }

        public static void EncodeList(List<ExtensionItem> aset, Asn1Builder builder)
        {
            EncodeList(aset, 48, builder);
        }

        /// <summary>
        /// An empty list still writes the enclosing element, with no children.
        /// </summary>
        public static void EncodeList(List<ExtensionItem> aset, int tag, Asn1Builder builder)
        {
            builder.BeginElement(tag);

            for (int i = 0; i < aset.Count; i++)
            {
                ExtensionItem extension = aset[i];

                extension.Encode(builder);
            }

            builder.EndElement();
        }

        public String ExtensionOid = "";
        public bool Critical = false;
        public byte[] Value = CryptoSettings.a;
    }
}
