/*
 * One signer of SignedData: a SEQUENCE (tag 48) of a version, issuer and serial number, digest
 * algorithm, optional authenticated attributes under [0] (160), digest encryption algorithm,
 * encrypted digest and optional unauthenticated attributes under [1] (161). The constructor calls
 * u(false) on both attribute fields and sets their tags, so both start out marked absent.
 */
using System;

namespace rgo150m
{
	internal sealed class SignerInfo : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal IssuerAndSerialNumber IssuerAndSerialNumber = new IssuerAndSerialNumber();

		internal DigestAlgorithmIdentifier DigestAlgorithm = new DigestAlgorithmIdentifier();

		internal AttributeSet AuthenticatedAttributes = new AttributeSet();

		internal DigestEncryptionAlgorithmIdentifier DigestEncryptionAlgorithm = new DigestEncryptionAlgorithmIdentifier();

		internal EncryptedDigest EncryptedDigest = new EncryptedDigest();

		internal DuN UnauthenticatedAttributes = new DuN();

		public SignerInfo()
		{
			this.P = 48;
			this.AuthenticatedAttributes.u(false);
			this.UnauthenticatedAttributes.u(false);
			this.AuthenticatedAttributes.P = 160;
			this.UnauthenticatedAttributes.P = 161;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.IssuerAndSerialNumber.ih(content);
			this.DigestAlgorithm.ih(content);
			// The authenticated attributes sit between the two algorithm identifiers, so they must
			// be written before DigestEncryptionAlgorithm for the result to decode in the same
			// order.
			if (this.AuthenticatedAttributes.o())
			{
				this.AuthenticatedAttributes.F(160);
				this.AuthenticatedAttributes.ih(content);
			}
			this.DigestEncryptionAlgorithm.ih(content);
			this.EncryptedDigest.ih(content);
			if (this.UnauthenticatedAttributes.o())
			{
				this.UnauthenticatedAttributes.F(161);
				this.UnauthenticatedAttributes.ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.IssuerAndSerialNumber.iA(content);
			this.DigestAlgorithm.iA(content);
			// Presence is decided by the tag that comes next. For example, a 160 after the digest
			// algorithm reads an AttributeSet, while the 48 that starts the next algorithm
			// identifier skips straight to DigestEncryptionAlgorithm.
			if (content.uR() == 160)
			{
				this.AuthenticatedAttributes.u(true);
				this.AuthenticatedAttributes.iA(content);
			}
			else
			{
				this.AuthenticatedAttributes.u(false);
			}
			this.DigestEncryptionAlgorithm.iA(content);
			this.EncryptedDigest.iA(content);
			if (content.uR() == 161)
			{
				this.UnauthenticatedAttributes.u(true);
				this.UnauthenticatedAttributes.iA(content);
			}
			else
			{
				this.UnauthenticatedAttributes.u(false);
			}
			content.m();
		}
	}
}
