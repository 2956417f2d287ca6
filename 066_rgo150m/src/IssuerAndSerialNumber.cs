/*
 * Identifies a certificate by issuer Name and serial number, inside a SEQUENCE (tag 48).
 * RecipientInfo and SignerInfo each embed one, and the two fields are handled in this fixed order.
 */
namespace rgo150m
{
	internal sealed class IssuerAndSerialNumber : DuI
	{

		internal Name Issuer = new Name();

		internal CertificateSerialNumber SerialNumber = new CertificateSerialNumber();

		public IssuerAndSerialNumber()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Issuer.ih(content);
			this.SerialNumber.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Issuer.iA(content);
			this.SerialNumber.iA(content);
			content.m();
		}
	}
}
