/*
 * Represents a COMMIT statement: the parser constructor calls f with COMMIT, reads the next token
 * through B and throws a QueryException when its j check fails. XS copies through vI onto a
 * connectionless instance.
 */
namespace eg220n
{
	internal class EIR : EnZ
	{

		public EIR(cIP connection) : base(connection)
		{
		}

		public override void vn(Enw visitor)
		{
		}

		public EIR(Eqb parser, cIP connection) : base(connection)
		{
			parser.f("COMMIT");
			EqE token = parser.B();
			if (!token.j())
			{
				string category = "QueryException";
				string message = "Unexpected token encountered: [{0}].";
				object[] args = new object[1];
				args[0] = token.p;
				throw EVb.j(category, message, args);
			}

		}

		public override object XS()
		{
			EIR copy = new EIR((cIP)null);
			copy.vI(this);
			object result = copy;
			return result;
		}

		protected override void vI(EnZ source)
		{
			base.vI(source);
		}
	}
}
