/*
 * Reads and writes an issuer-and-serial-number pair as a SEQUENCE of an X.509 name and a serial
 * number. SignerIdentifier uses it for signers identified by issuer and serial.
 */
namespace QueryRewriting
{
    /// <summary> IssuerAndSerialNumber: issuer name and certificate serial number.</summary>
    internal sealed class PrimitiveValue
    {
        public void Decode(Asn1Parser parser)
        {
            parser.BeginSequence();

            // The issuer is a full name read by ResponderX509Name, not a GeneralName list as in
            // ParameterBlock.
            this.Issuer.Decode(parser);
            SerialNumber = parser.ReadValueBytes();

            parser.EndSequence();
        }

        public void Encode(Asn1Builder builder)
        {
            builder.BeginSequence();

            this.Issuer.Encode(builder);
            builder.WriteIntegerBytes(SerialNumber);

            builder.EndSequence();
        }

        public ResponderX509Name Issuer = new ResponderX509Name();
        public byte[] SerialNumber = CryptoSettings.a;
    }
}
