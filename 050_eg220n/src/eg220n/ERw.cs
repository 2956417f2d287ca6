/*
 * Holds an expression with an Eny and two flags. O derives a name: the K() text for an EIJ, the
 * evaluated value text (empty by default) for an EqJ, and null for anything else or a null
 * expression. XS makes a new holder that shares the same expression and Eny objects.
 */
namespace eg220n
{

	/// <summary>
	/// It represents a table dependent expression to normalize.
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal class ERw : Enf
	{

		private readonly EID expr;
		private readonly Eny pg;

		private readonly bool fwd;
		private readonly bool swap;

		public ERw(EID expr, Eny pg, bool fwd, bool swap)
		{
			this.expr = expr;
			this.pg = pg;
			this.fwd = fwd;
			this.swap = swap;
		}

		public string O()
		{
			if (null != this.expr)
			{
				if (this.expr is EIJ)
				{
					return ((EIJ)this.expr).K();
				}
				else if (this.expr is EqJ)
				{
					return ((EqJ)this.expr).Pl().i("");
				}
			}

			return null;
		}

		public Eny U()
		{
			return this.pg;
		}

		public EID M()
		{
			return expr;
		}

		public bool c()
		{
			return this.fwd;
		}

		public bool Y()
		{
			return this.swap;
		}

		public object XS()
		{
			return new ERw(this.expr, this.pg, this.fwd, this.swap);
		}
	}

}
