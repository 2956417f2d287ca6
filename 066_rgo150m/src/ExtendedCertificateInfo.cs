/*
 * A SEQUENCE (tag 48) of a version, a full Certificate and a DuN attributes element, in that
 * order. Because the Certificate nests a complete TbsCertificate, reading walks the whole
 * certificate before it reaches the attributes.
 */
using System;

namespace rgo150m
{
	internal sealed class ExtendedCertificateInfo : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal Certificate Certificate = new Certificate();

		internal DuN Attributes = new DuN();

		public ExtendedCertificateInfo()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.Certificate.ih(content);
			this.Attributes.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.Certificate.iA(content);
			this.Attributes.iA(content);
			content.m();
		}
	}
}
