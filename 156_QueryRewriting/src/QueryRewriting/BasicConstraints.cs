/*
 * Decodes a SEQUENCE that holds an optional boolean and an optional integer limit. There is no
 * Encode.
 */
namespace QueryRewriting
{
    /// <summary> Optional boolean flag followed by an optional integer limit.</summary>
    internal sealed class BasicConstraints
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            // Each field is read only while children remain, so an empty SEQUENCE leaves both
            // defaults in place.
            if (parser.HasMoreChildren())
            {
                IsCertificateAuthority = parser.ReadBoolean();
            }

            if (parser.HasMoreChildren())
            {
                PathLengthConstraint = parser.ReadInt32();
            }

            parser.EndSequence();
        }

        public bool IsCertificateAuthority = false;
        /// <summary>
        /// Stays -1 when the SEQUENCE holds no integer.
        /// </summary>
        public int PathLengthConstraint = -1;
    }
}
