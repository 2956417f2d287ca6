/*
 * Certificate identifier made of a hash algorithm, issuer name hash, issuer key hash and serial
 * number, read and written in that fixed order.
 */
namespace QueryRewriting
{
	internal sealed class CertIdentifier
	{
		public AlgorithmIdentifier HashAlgorithm = new AlgorithmIdentifier();
		public byte[] IssuerNameHash = CryptoSettings.a;
		public byte[] IssuerKeyHash = CryptoSettings.a;
		public byte[] SerialNumber = CryptoSettings.a;

		public void Decode(Asn1Parser d)
		{
			d.BeginSequence();
			HashAlgorithm.Decode(d);
			// All three values are read as raw value bytes. On encode the two hashes go out as
			// octet strings and the serial as integer bytes, so the order must match on both
			// sides.
			IssuerNameHash = d.ReadValueBytes();
			IssuerKeyHash = d.ReadValueBytes();
			SerialNumber = d.ReadValueBytes();
			d.EndSequence();
		}

		public void Encode(Asn1Builder d)
		{
			d.BeginSequence();
			HashAlgorithm.Encode(d);
			d.WriteOctetString(IssuerNameHash);
			d.WriteOctetString(IssuerKeyHash);
			d.WriteIntegerBytes(SerialNumber);
			d.EndSequence();
		}
	}
}
