/*
 * A SET (tag 49) of ExtendedCertificateOrCertificate choices; SignedData places it under tag 160.
 * Count returns the number of stored items. Reading starts a fresh list and decodes choices until
 * content.N() is true, so each element may take either certificate form.
 */
using System;

namespace rgo150m
{
	internal sealed class ExtendedCertificatesAndCertificates : DuI
	{

		internal TYv Certificates = new TYv();

		public ExtendedCertificatesAndCertificates()
		{
			this.P = 49;
		}

		public int Count()
		{
			return this.Certificates.u();
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			// Items are written in list order. A failing check throws before output.a is called,
			// so output receives nothing.
			for (int index = 0; index < this.Certificates.u(); index++)
			{
				if (!(this.Certificates.o(index) is DuI))
				{
					throw new TwK(222, "Type validation error in ExtendedCertificatesAndCertificates.");
				}
				((ExtendedCertificateOrCertificate)this.Certificates.o(index)).ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Certificates = new TYv();
			while (!content.N())
			{
				ExtendedCertificateOrCertificate certificate = new ExtendedCertificateOrCertificate();
				certificate.iA(content);
				this.Certificates.Add(certificate);
			}
			content.m();
		}
	}
}
