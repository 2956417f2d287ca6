/*
 * A SEQUENCE (tag 48) of an ExtendedCertificateInfo, a signature algorithm and a DuR signature,
 * written and read in that order. ExtendedCertificateOrCertificate creates one when input.uR() is
 * 160.
 */
namespace rgo150m
{
	internal sealed class ExtendedCertificate : DuI
	{

		internal ExtendedCertificateInfo Info = new ExtendedCertificateInfo();

		internal SignatureAlgorithmIdentifier SignatureAlgorithm = new SignatureAlgorithmIdentifier();

		internal DuR Signature = new DuR();

		public ExtendedCertificate()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Info.ih(content);
			this.SignatureAlgorithm.ih(content);
			this.Signature.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Info.iA(content);
			this.SignatureAlgorithm.iA(content);
			this.Signature.iA(content);
			content.m();
		}
	}
}
