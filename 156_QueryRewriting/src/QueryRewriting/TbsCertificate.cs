/*
 * Reads and writes the to-be-signed body of an X.509 certificate. Decode takes an optional
 * explicit version [0], then serial, signature algorithm, issuer, validity, subject and public key
 * info in fixed order. After that it reads any of issuer unique ID [1], subject unique ID [2] and
 * extensions [3] in a loop. Encode writes the same order and leaves out absent parts. Names go to
 * ResponderX509Name, times to CertificateValidity and extensions to ExtensionItem lists.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>The signed part of an X.509 certificate (TBSCertificate).</summary>
    internal sealed class TbsCertificate
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();
            int aTag = parser.ReadTag();

            // The version is optional, and without [0] it becomes 0. Encode likewise leaves it out
            // when it is 0, so a decoded body without it re-encodes without it.
            if (aTag == 160)
            {
                // Version in explicit tag [0]
                parser.ExpectTag(160);
                Version = parser.ReadInt32();
                parser.EndElement();
            }
            else
            {
                Version = 0;
            }

            SerialNumber = parser.ReadRawValue();
            SignatureAlgorithm.Decode(parser);
            Issuer.Decode(parser);
            Validity.Decode(parser);
            Subject.Decode(parser);
            SubjectPublicKeyInfo.Decode(parser);

            while (parser.HasMoreChildren())
            {
                aTag = parser.ReadTag();

                // The unique IDs use primitive context tags 129 and 130 ([1] and [2]) and are
                // written back under the same tags with WriteTaggedBitString.
                if (aTag == 129)
                {       // issuerUniqueID
                    IssuerUniqueId = parser.ReadBitString();
                }
                else if (aTag == 130)
                { // subjectUniqueID
                    SubjectUniqueId = parser.ReadBitString();
                }
                else if (aTag == 163)
                {
                    // Extensions are explicitly tagged: the [3] wrapper holds an ordinary
                    // SEQUENCE, which DecodeList reads.
                    parser.ExpectTag(aTag);

                    Extensions = new List<ExtensionItem>();
                    ExtensionItem.DecodeList(parser, Extensions);

                    parser.EndElement();
                }
                else
                {
                    // Any other trailing tag aborts decoding with PgpException.
                    throw new PgpException(446, "Unsupported TBSCertificate tag " + aTag);
                }
            }
            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            // 0 is the default and is left out; any other value gets the explicit wrapper. For
            // example, Version 2 is written as [0] holding INTEGER 2.
            if (Version != 0)
            {
                builder.BeginElement(160);
                builder.WriteInteger(Version);
                builder.EndElement();
            }

            builder.WriteIntegerBytes(SerialNumber);

            SignatureAlgorithm.Encode(builder);
            Issuer.Encode(builder);
            Validity.Encode(builder);
            Subject.Encode(builder);
            SubjectPublicKeyInfo.Encode(builder);

            if (IssuerUniqueId != null)
            {
                builder.WriteTaggedBitString(129, IssuerUniqueId);
            }

            if (SubjectUniqueId != null)
            {
                builder.WriteTaggedBitString(130, SubjectUniqueId);
            }

            if (Extensions != null)
            {
                // Mirrors Decode by wrapping the extension SEQUENCE in [3].
                builder.BeginElement(163);
                ExtensionItem.EncodeList(Extensions, builder);
                builder.EndElement();
            }

            builder.EndSequence();
        }

        public int Version = 0;
        public byte[] SerialNumber = CryptoSettings.a;
        public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
        public ResponderX509Name Issuer = new ResponderX509Name();
        public CertificateValidity Validity = new CertificateValidity();
        public ResponderX509Name Subject = new ResponderX509Name();
        public SubjectPublicKeyInfo SubjectPublicKeyInfo = new SubjectPublicKeyInfo();
        public byte[] IssuerUniqueId = null;
        public byte[] SubjectUniqueId = null;
        /// <summary>
        /// Null means no extensions. An empty list would still write a [3] wrapper around an empty
        /// SEQUENCE.
        /// </summary>
        public List<ExtensionItem> Extensions = null;
    }
}
