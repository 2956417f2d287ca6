/*
 * Encodes and decodes SignedData with certificates and crls treated as optional. Both constructors
 * set Version.g to CmsVersion.V1 and Certificates.k to 160, and call Crls.D(false). Decode does
 * not decode again any member whose X is already true. Presence of Certificates and Crls is
 * decided once each from the value c gives at the current offset, and both Encode and Decode read
 * that decision back through M().
 */
using System;

namespace Aggregates{
	/**
		* SignedData ::= SEQUENCE {
		* version CMSVersion,
		* digestAlgorithms DigestAlgorithmIdentifiers,
		* encapContentInfo EncapsulatedContentInfo,
		* certificates [0] IMPLICIT CertificateSet OPTIONAL,
		* crls [1] IMPLICIT CertificateRevocationLists OPTIONAL,
		* signerInfos SignerInfos 
		* }
		*/
	internal sealed class SignedData : Asn1Element{

		internal Asn1Version Version = new Asn1Version (); //version
		internal DigestAlgorithmSet Digests = new DigestAlgorithmSet ();//digestAlgorithms
		internal Asn1AnyValue Content = new Asn1AnyValue ();// encapContentInfo
		internal CertificateSet Certificates = new CertificateSet ();//certificates
		internal Asn1TaggedBool Crls = new Asn1TaggedBool ();//crls
		internal SignerInfoList SignerInfos = new SignerInfoList (); //signerinfos
		/// <summary>
		/// Each flag lets its presence check run at most once per instance; later Decode calls keep
		/// the first decision.
		/// </summary>
		private bool certificatesChecked = false;
		private bool crlsChecked = false;
		
		public SignedData () {
			k = 48;
			this.Version.g = CmsVersion.V1;
			Certificates.k = 160;
			Crls.D(false);
		}

		public SignedData(Asn1InputStream stream)
		{
			Content = new Asn1AnyValue(stream);
			this.k = 48;
			this.Version.g = CmsVersion.V1;
			this.Certificates.k = 160;
			this.Crls.D(false);
		}

		public override void Encode(Asn1Writer writer) {
			Asn1Writer inner = new Asn1Writer ();
			// Encoding writes the version as decoded or set; new instances start at version 1.
			this.Version.Encode (inner);
			this.Digests.Encode (inner);
			this.Content.Encode(inner);
			if (((Asn1Element)this.Certificates).M ()) {
				// F(160) and F(161) are applied just before encoding and match the values the
				// presence checks compare against.
				this.Certificates.F (160);
				this.Certificates.Encode (inner);
			}
			if (this.Crls.M ()) {
				this.Crls.F (161);
				this.Crls.Encode (inner);
			}
			this.SignerInfos.Encode (inner);
			inner.H (k);
			writer.a (inner.nu());
		}
		
		protected internal override int Decode(byte[] data, int offset) {

			if (!this.Version.X) {
				offset = this.Version.DecodeInto (data, offset);
				if (!this.Version.X)
					return offset;
			}
			if (!Digests.X) {
				offset = Digests.DecodeInto (data, offset);
				if (!Digests.X)
					return offset;
			}
			if (!this.Content.X) {
				offset = this.Content.DecodeInto (data, offset);
				if (!this.Content.X)
					return offset;
			}

			if (!certificatesChecked) {
				// If the content ends the data, Decode returns here before deciding about
				// certificates and without applying H.
				if (offset >= data.Length)
					return offset;
				this.CheckCertificatesTag (data, offset);
			}
			if (((Asn1Element)this.Certificates).M ()) {
				if (!this.Certificates.X) {
					offset = this.Certificates.DecodeInto (data, offset);
					if (!this.Certificates.X)
						return offset;
				}
			}
			if (!crlsChecked) {
				// When certificates were absent the offset has not moved, so this check reads the
				// same byte as the previous one; for example, a 161 marks Certificates absent and
				// Crls present.
				if (offset >= data.Length)
					return offset;
				CheckCrlsTag (data, offset);
			}
			if (this.Crls.M ()) {
				if (!this.Crls.X) {
					offset = this.Crls.DecodeInto (data, offset);
					if (!this.Crls.X)
						return offset;
				}
			}
			// SignerInfos has no presence check and is decoded whenever the earlier steps succeed.
			if (!this.SignerInfos.X) {
				offset = this.SignerInfos.DecodeInto (data, offset);
				if (!this.SignerInfos.X)
					return offset;
			}
			offset = H (data, offset);
			return offset;
		}
		private void CheckCertificatesTag(byte[] data, int offset) {
			if (c (data, offset) == 160) {
				this.Certificates.D (true);
			} else {
				this.Certificates.D (false);
			}
			certificatesChecked = true;
		}

		private void CheckCrlsTag(byte[] data, int offset) {
			if (c (data, offset) == 161) {
				Crls.D (true);
			} else {
				Crls.D (false);
			}
			crlsChecked = true;
		}
	}
}
