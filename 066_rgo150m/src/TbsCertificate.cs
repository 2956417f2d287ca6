/*
 * The signed body of a Certificate: a SEQUENCE (tag 48) of an optional version wrapper under 160,
 * then serial number, signature algorithm, issuer, validity, subject and public key info. These
 * are followed by optional issuer and subject unique IDs and extensions under tags 161, 162 and
 * 163. The constructor sets those three tags, calls u(false) on the three DuN fields, and places a
 * CmsVersion inside the version wrapper so it is read as a typed version.
 */
using System;

namespace rgo150m
{
	internal sealed class TbsCertificate : DuI
	{

		internal ExplicitTag Version = new ExplicitTag(160);

		internal CertificateSerialNumber SerialNumber = new CertificateSerialNumber();

		internal AlgorithmIdentifier Signature = new AlgorithmIdentifier();

		internal Name Issuer = new Name();

		internal Validity Validity = new Validity();

		internal Name Subject = new Name();

		internal SubjectPublicKeyInfo SubjectPublicKeyInfo = new SubjectPublicKeyInfo();

		internal DuN IssuerUniqueId = new DuN();

		internal DuN SubjectUniqueId = new DuN();

		internal DuN Extensions = new DuN();

		public TbsCertificate()
		{
			this.P = 48;
			this.IssuerUniqueId.F(161);
			this.SubjectUniqueId.F(162);
			this.Extensions.F(163);
			this.IssuerUniqueId.u(false);
			this.SubjectUniqueId.u(false);
			this.Extensions.u(false);
			this.Version.Content = new CmsVersion();
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			if (this.Version.O)
			{
				this.Version.ih(content);
			}
			this.SerialNumber.ih(content);
			this.Signature.ih(content);
			this.Issuer.ih(content);
			this.Validity.ih(content);
			this.Subject.ih(content);
			this.SubjectPublicKeyInfo.ih(content);
			content.j(this.P);
			if (this.IssuerUniqueId.o())
			{
				this.IssuerUniqueId.F(161);
				this.IssuerUniqueId.ih(content);
			}
			if (this.SubjectUniqueId.o())
			{
				this.SubjectUniqueId.F(162);
				this.SubjectUniqueId.ih(content);
			}
			if (this.Extensions.o())
			{
				this.Extensions.F(163);
				this.Extensions.ih(content);
			}
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			// The version is detected by tag 160 before anything else. Without that tag,
			// Version.u(false) is called and the first element is read as the serial number.
			if (content.uR() == 160)
			{
				this.Version.iA(content);
			}
			else
			{
				this.Version.u(false);
			}
			this.SerialNumber.iA(content);
			this.Signature.iA(content);
			this.Issuer.iA(content);
			this.Validity.iA(content);
			this.Subject.iA(content);
			this.SubjectPublicKeyInfo.iA(content);
			// The three trailing checks run in tag order 161, 162, 163. For example, a body with
			// only extensions fails the first two tests and reads the element tagged 163.
			if (content.uR() == 161)
			{
				this.IssuerUniqueId.u(true);
				this.IssuerUniqueId.iA(content);
			}
			if (content.uR() == 162)
			{
				this.SubjectUniqueId.u(true);
				this.SubjectUniqueId.iA(content);
			}
			if (content.uR() == 163)
			{
				this.Extensions.u(true);
				this.Extensions.iA(content);
			}
			content.m();
		}
	}
}
