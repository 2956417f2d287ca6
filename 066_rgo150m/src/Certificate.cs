/*
 * An X.509-style certificate: a SEQUENCE (tag 48) of the to-be-signed body, the signature
 * algorithm and a DuR signature value. Both directions take these three fields from the same
 * content strictly in this order, so reordering them breaks decoding.
 */
namespace rgo150m
{
	internal sealed class Certificate : DuI
	{

		internal TbsCertificate TbsCertificate = new TbsCertificate();

		internal AlgorithmIdentifier SignatureAlgorithm = new AlgorithmIdentifier();

		internal DuR SignatureValue = new DuR();

		public Certificate()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.TbsCertificate.ih(content);
			this.SignatureAlgorithm.ih(content);
			this.SignatureValue.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.TbsCertificate.iA(content);
			this.SignatureAlgorithm.iA(content);
			this.SignatureValue.iA(content);
			content.m();
		}
	}
}
