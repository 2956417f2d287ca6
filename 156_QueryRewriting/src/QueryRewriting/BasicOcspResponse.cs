/*
 * Decodes a signed structure made of response data, a signature algorithm and a signature bit
 * string, and can encode it again.
 */
namespace QueryRewriting
{
	internal sealed class BasicOcspResponse
	{
		public TbsResponseData ResponseData = new TbsResponseData();
		public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
		public byte[] Signature = CryptoSettings.a;
		public byte[] CertificatesRaw = CryptoSettings.a;
		public byte[] SignedDataRaw = CryptoSettings.a;

		public void Decode(Asn1Parser d)
		{
			// The outer raw capture spans the whole sequence, while the inner one brackets only
			// ResponseData.Decode, so SignedDataRaw holds just those bytes.
			d.BeginRawData();
			d.BeginSequence();
			d.BeginRawData();
			ResponseData.Decode(d);
			SignedDataRaw = d.EndRawData();
			SignatureAlgorithm.Decode(d);
			Signature = d.ReadBitString();
			d.EndSequence();
			CertificatesRaw = d.EndRawData();
		}

		public void Encode(Asn1Builder d)
		{
			// After a decode, a non-empty CertificatesRaw is written back as-is; the fields are
			// serialized one by one only when it is empty.
			if (CertificatesRaw.Length > 0)
			{
				d.WriteRawContent(CertificatesRaw);
				return;
			}
			d.BeginSequence();
			ResponseData.Encode(d);
			SignatureAlgorithm.Encode(d);
			d.WriteBitString(Signature);
			d.EndSequence();
		}
	}
}
