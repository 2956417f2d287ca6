/*
 * Reads and writes an issuer-and-serial block: a list of issuer names, a serial number and an
 * optional issuer unique ID. The block is a SEQUENCE by default, or carries a caller's tag such as
 * [0] (160) from Holder and V2Form. AddDirectoryName builds the issuer list in code by appending a
 * directory-name GeneralName.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// IssuerSerial as defined in RFC 3281:
    /// issuer names, certificate serial and optional issuer unique ID
    /// </summary>
    internal sealed class ParameterBlock
    {
        public void Decode(Asn1Parser parser)
        {
            Decode(parser, 48);
        }

        public void Decode(Asn1Parser parser, int tag)
        {
            parser.ExpectTag(tag);

            GeneralName.DecodeList(parser, Issuer);
            Serial = parser.ReadValueBytes();

            // Any element after the serial is taken as the issuer UID BIT STRING, with no tag
            // check.
            if (parser.HasMoreChildren())
            {	// issuerUID
                IssuerUid = parser.ReadBitString();
            }

            parser.EndElement();
        }

        public void Encode(Asn1Builder builder)
        {
            this.Encode(builder, 48);
        }

        public void Encode(Asn1Builder builder, int tag)
        {
            builder.BeginElement(tag);

            // The issuer list is always written as a SEQUENCE, whatever tag the block itself uses.
            GeneralName.EncodeList(Issuer, builder);	// issuer name
            builder.WriteIntegerBytes(Serial);	// serial

            if (IssuerUid != null)
            {	// issuerUid
                builder.WriteBitString(IssuerUid);
            }

            builder.EndElement();
        }

        public void AddDirectoryName(List<RelativeDistinguishedName> rdns)
        {
            GeneralName gn = new GeneralName();
            gn.DirectoryName = new ResponderX509Name();		// Directory Name
            // The list is assigned by reference, so later changes the caller makes to it show up
            // in this block.
            gn.DirectoryName.Rdns = rdns;

            Issuer.Add(gn);
        }

        public List<GeneralName> Issuer = new List<GeneralName>();
        public byte[] Serial = CryptoSettings.a;
        public byte[] IssuerUid = null;
    }
}
