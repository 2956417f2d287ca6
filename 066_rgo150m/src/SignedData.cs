/*
 * A CMS-style SignedData: a SEQUENCE (tag 48) of a version, the digest algorithm set, the
 * encapsulated ContentInfo, optional certificates under [0] (160), optional CRLs under [1] (161)
 * and the signer set. The constructor sets the certificates tag and calls Crls.u(false). Writing
 * emits each optional part only when its o() holds, passing its tag to F first.
 */
using System;

namespace rgo150m
{
	internal sealed class SignedData : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal DigestAlgorithmIdentifiers DigestAlgorithms = new DigestAlgorithmIdentifiers();

		internal ContentInfo ContentInfo = new ContentInfo(true);

		internal ExtendedCertificatesAndCertificates Certificates = new ExtendedCertificatesAndCertificates();

		internal DuN Crls = new DuN();

		internal SignerInfos SignerInfos = new SignerInfos();

		public SignedData()
		{
			this.P = 48;
			this.Certificates.P = 160;
			this.Crls.u(false);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.DigestAlgorithms.ih(content);
			this.ContentInfo.ih(content);
			if (this.Certificates.o())
			{
				this.Certificates.F(160);
				this.Certificates.ih(content);
			}
			if (this.Crls.o())
			{
				this.Crls.F(161);
				this.Crls.ih(content);
			}
			this.SignerInfos.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.DigestAlgorithms.iA(content);
			this.ContentInfo.iA(content);
			// Optional parts are found by checking the next tag: 160 reads certificates, then 161
			// reads CRLs. Either may be missing, and SignerInfos is read last in every case.
			if (content.uR() == 160)
			{
				this.Certificates.u(true);
				this.Certificates.iA(content);
			}
			else
			{
				this.Certificates.u(false);
			}
			if (content.uR() == 161)
			{
				this.Crls.u(true);
				this.Crls.iA(content);
			}
			else
			{
				this.Crls.u(false);
			}
			this.SignerInfos.iA(content);
			content.m();
		}
	}
}
