/*
 * Wraps one inner DuI under a tag given at construction; every use in this document passes 160
 * ([0] constructed). ReadContent lets the caller supply the concrete inner type. The plain iA
 * instead reads into whatever object Content already holds.
 */
namespace rgo150m
{
	internal sealed class ExplicitTag : DuI
	{

		internal DuI Content = new DuI();

		public ExplicitTag()
		{
			this.P = 0;
		}

		public ExplicitTag(int tag)
		{
			this.P = tag;
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Content.ih(content);
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.o();
			this.o(content);
			this.Content.iA(content);
		}

		public void ReadContent(Duz input, DuI target)
		{
			Duz content = input.x();
			this.o(content);
			this.Content = target;
			this.Content.iA(content);
			content.m();
		}
	}
}
