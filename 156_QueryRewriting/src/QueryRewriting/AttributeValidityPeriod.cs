/*
 * Reads and writes the validity period of an attribute certificate: a SEQUENCE of two
 * GeneralizedTime values, notBefore then notAfter, kept as strings.
 */
using System;

namespace QueryRewriting
{
    /// <summary> AttCertValidityPeriod: two generalized times.</summary>
    internal sealed class AttributeValidityPeriod
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();
            this.NotBefore = parser.ReadGeneralizedTimeString();
            NotAfter = parser.ReadGeneralizedTimeString();

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            builder.WriteGeneralizedTimeString(this.NotBefore);
            builder.WriteGeneralizedTimeString(NotAfter);

            builder.EndSequence();
        }

        /// <summary>
        /// The strings go to the builder exactly as stored; no date parsing or range check happens
        /// here.
        /// </summary>
        public String NotBefore = "";
        public String NotAfter = "";
    }
}
