/*
 * An RSA public key as a SEQUENCE (tag 48) of the modulus followed by the public exponent.
 * SubjectPublicKeyInfo decodes one from the key bytes when the algorithm OID is rsaEncryption.
 */
namespace rgo150m
{
	internal sealed class RsaPublicKey : DuI
	{

		internal DuF Modulus = new DuF();

		internal DuF PublicExponent = new DuF();

		public RsaPublicKey()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Modulus.ih(content);
			this.PublicExponent.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Modulus.iA(content);
			this.PublicExponent.iA(content);
			content.m();
		}
	}
}
