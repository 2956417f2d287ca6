/*
 * A two-way choice between a Certificate and an ExtendedCertificate. Writing prefers Certificate
 * when both are set and throws TwK 226 when neither is. Reading clears both and then picks by
 * input.uR(): 160 builds an ExtendedCertificate, 48 builds a Certificate, and any other value
 * throws TwK 222.
 */
namespace rgo150m
{
	internal sealed class ExtendedCertificateOrCertificate : Dug
	{

		internal Certificate Certificate = null;

		internal ExtendedCertificate ExtendedCertificate = null;

		public ExtendedCertificateOrCertificate()
		{
		}

		public override void ih(Duz output)
		{
			bool hasChoice = this.Certificate != null || this.ExtendedCertificate != null;
			if (!hasChoice)
			{
				throw new TwK(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
			}
			if (this.Certificate != null)
			{
				this.Certificate.ih(output);
				return;
			}
			if (this.ExtendedCertificate != null)
			{
				this.ExtendedCertificate.ih(output);
				return;
			}
		}

		public override void iA(Duz input)
		{
			this.Certificate = null;
			this.ExtendedCertificate = null;
			if (input.uR() == 160)
			{
				this.ExtendedCertificate = new ExtendedCertificate();
				this.ExtendedCertificate.iA(input);
				return;
			}
			if (input.uR() != 48)
			{
				throw new TwK(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
			}
			this.Certificate = new Certificate();
			this.Certificate.iA(input);
		}
	}
}
