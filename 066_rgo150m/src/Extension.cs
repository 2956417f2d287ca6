/*
 * An X.509 extension: a SEQUENCE (tag 48) of an OID, an optional critical flag and a DuH value.
 * When reading, the flag is taken only if content.uR() is 1, the DER BOOLEAN tag. Otherwise
 * Critical.u(false) is called and the next element is read as the value.
 */
namespace rgo150m
{
	internal sealed class Extension : DuI
	{

		internal Dua ExtensionId = new Dua();

		internal DuI Critical = new DuI();

		internal DuH ExtensionValue = new DuH();

		public Extension()
		{
			this.P = 48;
			this.Critical.F(1);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.ExtensionId.ih(content);
			if (this.Critical.o())
			{
				this.Critical.ih(content);
			}
			this.ExtensionValue.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.ExtensionId.iA(content);
			if (content.uR() == 1)
			{
				this.Critical.u(true);
				this.Critical.iA(content);
			}
			else
			{
				this.Critical.u(false);
			}
			this.ExtensionValue.iA(content);
			content.m();
		}
	}
}
