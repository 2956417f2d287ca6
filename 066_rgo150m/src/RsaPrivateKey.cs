/*
 * An RSA private key as a SEQUENCE (tag 48) of a version and eight DuF integers: modulus, public
 * exponent, private exponent, the two primes, the two prime exponents and the coefficient. An
 * optional other-prime-info element may follow them. Reading and writing must keep this order,
 * because each integer is taken from content by position alone.
 */
using System;

namespace rgo150m
{
	internal sealed class RsaPrivateKey : DuI
	{

		internal CmsVersion Version = new CmsVersion();

		internal DuF Modulus = new DuF();

		internal DuF PublicExponent = new DuF();

		internal DuF PrivateExponent = new DuF();

		internal DuF Prime1 = new DuF();

		internal DuF Prime2 = new DuF();

		internal DuF Exponent1 = new DuF();

		internal DuF Exponent2 = new DuF();

		internal DuF Coefficient = new DuF();

		internal DgM OtherPrimeInfos = new DgM();

		public RsaPrivateKey()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Version.ih(content);
			this.Modulus.ih(content);
			this.PublicExponent.ih(content);
			this.PrivateExponent.ih(content);
			this.Prime1.ih(content);
			this.Prime2.ih(content);
			this.Exponent1.ih(content);
			this.Exponent2.ih(content);
			this.Coefficient.ih(content);
			// Other-prime info is written only when present, and it is retagged to 48 (SEQUENCE).
			if (this.OtherPrimeInfos.o())
			{
				// On encode the tag is 48, the tag the decoder recognises this field by.
				this.OtherPrimeInfos.F(48);
				this.OtherPrimeInfos.ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Version.iA(content);
			this.Modulus.iA(content);
			this.PublicExponent.iA(content);
			this.PrivateExponent.iA(content);
			this.Prime1.iA(content);
			this.Prime2.iA(content);
			this.Exponent1.iA(content);
			this.Exponent2.iA(content);
			this.Coefficient.iA(content);
			// After the coefficient, the optional element is recognised only by uR() being 48. Any
			// other value calls OtherPrimeInfos.u(false), and nothing more is read before
			// content.m().
			if (content.uR() != 48)
			{
				this.OtherPrimeInfos.u(false);
			}
			else
			{
				this.OtherPrimeInfos.u(true);
				this.OtherPrimeInfos.iA(content);
			}
			content.m();
		}
	}
}
