/*
 * A validity period as a SEQUENCE (tag 48) of two DuO times, not-before then not-after. Both
 * directions handle them in that fixed order, so swapping the fields would swap the dates.
 */
namespace rgo150m
{
	internal sealed class Validity : DuI
	{

		internal DuO NotBefore = new DuO();

		internal DuO NotAfter = new DuO();

		public Validity()
		{
			this.P = 48;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.NotBefore.ih(content);
			this.NotAfter.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.NotBefore.iA(content);
			this.NotAfter.iA(content);
			content.m();
		}
	}
}
