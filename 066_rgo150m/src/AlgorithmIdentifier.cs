/*
 * An algorithm identifier as a SEQUENCE (tag 48) of an OID-valued Dua and an optional DuI
 * Parameters. Several identifier classes below derive from it without changes.
 */
namespace rgo150m
{
	internal class AlgorithmIdentifier : DuI
	{

		internal Dua Algorithm = new Dua();

		public DuI Parameters = new DuI();

		public AlgorithmIdentifier()
		{
			this.P = 48;
			this.Parameters.y(false);
			this.Parameters.u(true);
		}

		public override void ih(Duz output)
		{
			Duz content = new Duz();
			this.Algorithm.ih(content);
			if (this.Parameters.o())
			{
				this.Parameters.ih(content);
			}
			content.j(this.P);
			output.a(content.ui(), content.uo(), content.uy(), content.ux());
		}

		public override void iA(Duz input)
		{
			Duz content = input.x();
			this.o(content);
			this.Algorithm.iA(content);
			// Parameters is read only when content.N() is false after Algorithm, so an identifier
			// holding just the OID decodes without touching Parameters.
			this.Parameters.u(!content.N());
			if (this.Parameters.o())
			{
				this.Parameters.iA(content);
				this.Parameters.m(content);
			}
			content.m();
		}
	}
}
