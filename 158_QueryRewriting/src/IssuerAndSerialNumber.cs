/*
 * Pairs an issuer, handled through MBD's r and N calls, with serial bytes in one sequence. The
 * serial is read with ReadContent and written with WriteInteger.
 */
namespace QueryRewriting
{
    internal sealed class IssuerAndSerialNumber
    {
        public MBD Issuer = new MBD();
        public byte[] SerialNumber = EmptyArrays.edg;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Issuer.r(parser);
            this.SerialNumber = parser.ReadContent();

            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            this.Issuer.N(builder);
            builder.WriteInteger(this.SerialNumber);
            builder.EndSequence();
        }

    }
}
