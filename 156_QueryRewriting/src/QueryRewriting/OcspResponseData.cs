/*
 * Parses a signed body made of responder data, a signature algorithm, a signature, and an optional
 * [0] list of certificates. It keeps raw bytes of the responder part in RawTbs and of the whole in
 * CertificatesRaw.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
	internal sealed class OcspResponseData
	{
		public byte[] RawTbs = null;
		public ResponderIdentifier ResponderId = new ResponderIdentifier();
		public AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();
		public byte[] Signature = CryptoSettings.a;
		public List<CertificateItem> Certificates = null;
		public byte[] CertificatesRaw = CryptoSettings.a;

		public void Decode(Asn1Parser d)
		{
			d.BeginRawData();
			d.BeginSequence();
			// The inner capture brackets only ResponderId.Decode.
			d.BeginRawData();
			ResponderId.Decode(d);
			RawTbs = d.EndRawData();
			SignatureAlgorithm.Decode(d);
			Signature = d.ReadBitString();
			if (d.HasMoreChildren())
			{
				// Certificates stays null when the [0] wrapper is absent; when the wrapper is
				// present it becomes a list, possibly empty.
				d.ExpectTag(0xA0);
				Certificates = new List<CertificateItem>();
				d.BeginSequence();
				while(d.HasMoreChildren())
				{
					CertificateItem l = new CertificateItem();
					l.U(d);
					Certificates.Add(l);
				}
				d.EndSequence();
				d.EndElement();
			}
			d.EndSequence();
			CertificatesRaw = d.EndRawData();
		}
	}
}
