/*
 * Reads and writes an X.509 validity period: a SEQUENCE of two Time values, notBefore then
 * notAfter, kept as strings. It uses ReadTimeString and WriteTimeString, whereas
 * AttributeValidityPeriod reads both values as GeneralizedTime.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Validity ::= SEQUENCE {
    ///     notBefore      Time,
    ///     notAfter       Time }
    /// </summary> 
    internal sealed class CertificateValidity
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            NotBefore = parser.ReadTimeString();
            NotAfter = parser.ReadTimeString();

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteTimeString(NotBefore);
            builder.WriteTimeString(NotAfter);

            builder.EndSequence();
        }

        public String NotBefore = "";
        public String NotAfter = "";
    }
}
